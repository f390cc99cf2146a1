/*
 * Lifts the balloon with an upward force that grows every physics step while Up is in effect,
 * loops a sound meanwhile, and swaps the ground plane's main texture on request.
 */
using UnityEngine;

public class ControlBaloon : BaseSceneController {
	public GameObject baloon;

	public GameObject planeEarth;

	public Texture2D[] textureArr;

	public AudioClip[] audioSource;

	private Vector3 forceUp;
	private bool upFlag;

	private AudioSource audioControl;

	void Start () {
		audioControl = GetComponent<AudioSource> ();
	}
	public void Up()
	{
		upFlag = true;
		audioControl.clip = audioSource [0];
		audioControl.Play ();
		audioControl.loop = true;
	}

	public void Down()
	{
		upFlag = false;
		audioControl.clip = audioSource [0];
		audioControl.Stop ();
		audioControl.loop = false;
	}

	public override void OnTrackingFoundAction()
	{
		base.OnTrackingFoundAction ();
		// Each time the page is found the climb starts again from no force.
		forceUp = new Vector3 (0,0,0);
	}

	public override void OnTrackingLostAction()
	{
		base.OnTrackingLostAction ();
	}

	void FixedUpdate()
	{
		if (upFlag) {
			// The force grows by 1 per fixed step, so after 50 steps the push is 50 upward; once
			// upFlag clears, the next step sets it back to 0.
			forceUp.y += 1f;
			baloon.GetComponent<Rigidbody> ().AddForce (forceUp);
		} else {
			forceUp.y = 0;
		}
	}

	public void ChangeTex1()
	{
		planeEarth.GetComponent<Renderer> ().material.SetTexture ("_MainTex", textureArr [0]);
		Debug.Log ("0");
	}

	public void ChangeTex2()
	{
		planeEarth.GetComponent<Renderer> ().material.SetTexture ("_MainTex", textureArr [1]);
	}

	public void ChangeTex3()
	{
		planeEarth.GetComponent<Renderer> ().material.SetTexture ("_MainTex", textureArr [2]);
	}
}
