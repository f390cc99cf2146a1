/*
 * Ties karaoke playback and an Animator to marker tracking, pausing both when tracking is lost,
 * and shows or hides a bread object together with its smoke effect.
 */
using UnityEngine;

public class HlebController : BaseSceneController {

	public KaraokeController karokeObj;

	//анимация
	public Animator anim;

	public GameObject obj;
	public ParticleSystem smokeObj;
	/// <summary>
	/// True while the bread is shown, so regaining tracking restarts its smoke.
	/// </summary>
	bool isPlay;

	public override void OnTrackingFoundAction()
	{
		base.OnTrackingFoundAction ();

		karokeObj.OnTrackingFound ();

		anim.enabled = true;

		if (isPlay) 
		{
			smokeObj.Play ();
		}

	}

	public override void OnTrackingLostAction()
	{
		base.OnTrackingLostAction ();

		karokeObj.OnTrackingLost ();

		anim.enabled = false;
	}

	public override void Update()
	{
		base.Update ();
	}

	public void BreadOn()
	{
		obj.SetActive (true);
		smokeObj.Play ();
		isPlay = true;
	}

	public void BreadOff()
	{
		obj.SetActive (false);
		smokeObj.Stop ();
		isPlay = false;
	}
}
