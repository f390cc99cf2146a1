/*
 * Forwards tracking found and lost to the karaoke controller and runs the Animator only while the
 * marker is tracked.
 */
using UnityEngine;

public class MasterController : BaseSceneController
{

	public KaraokeController karokeObj;

	//Анимация
	public Animator anim;

	public override void OnTrackingFoundAction()
	{
		base.OnTrackingFoundAction ();

		karokeObj.OnTrackingFound ();

		anim.enabled = true;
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

}
