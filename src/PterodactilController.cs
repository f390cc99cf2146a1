/*
 * Sends clouds past the flying creature: each cloud spawns at a random spot, moves along -z each
 * frame, and is replaced once its z reaches endPos. Losing the page hides the cloud, stops the
 * animator and sound, and halts the motion; finding it again spawns a fresh cloud.
 */
using UnityEngine;

public class PterodactilController : BaseSceneController {

	public Animator anim;
	public GameObject cloudPrafab;
	public GameObject cloudObj;
	private Vector3 positionCloud;
	private Quaternion rotationCloud;
	public float startPos = 45f;
	public float endPos = -45f;
	public float speed = 1f;
	private bool isGo;
	public AudioSource audioSrc;

	public override void OnTrackingFoundAction()
	{
		base.OnTrackingFoundAction ();
		this.anim.enabled = true;

		if (cloudObj) {
			cloudObj.SetActive (true);
		}

		Generate();
		audioSrc.UnPause();
	}

	public override void OnTrackingLostAction()
	{
		base.OnTrackingLostAction ();
		this.anim.enabled = false;

		if (cloudObj) {
			cloudObj.SetActive (false);
		}
		// The clouds stop until the page is found again.
		isGo = false;
		audioSrc.Pause();
	}

	public override void Update()
	{
		base.Update ();

		if(this.anim.GetCurrentAnimatorStateInfo(0).IsName("bochka"))
		{
			this.anim.ResetTrigger("bochka");
		}

		if (isGo) {
			if (cloudObj.transform.localPosition.z > endPos) {
				cloudObj.transform.Translate (new Vector3 (0, 0, -Time.deltaTime * speed));
			} else {
				isGo = false;
				Generate();
			}
		}
	}

	public void Bochka()
	{
		if(this.anim.GetCurrentAnimatorStateInfo(0).IsName("fly"))
		{
			this.anim.SetTrigger("bochka");
		}
	}

	public void Generate()
	{
		if (cloudObj) {
			Destroy (cloudObj);
		}

		// x falls from -6 to 6 and height from 8 to 15; at speed 1 with endPos -45 the cloud
		// travels 95 units, about 95 seconds.
		positionCloud = new Vector3 (Random.Range (-6f, 6f), Random.Range (8f, 15f), 50f);
		cloudObj = Instantiate (cloudPrafab, positionCloud, Quaternion.identity);
		isGo = true;
	}
}
