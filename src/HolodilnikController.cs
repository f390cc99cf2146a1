/*
 * Passes tracking found and lost on to the karaoke controller, enables the Animator only while
 * tracked, and can open a stored web link.
 */
using UnityEngine;

public class HolodilnikController : BaseSceneController {

	public KaraokeController karokeObj;

	//анимация
	public Animator anim;

	string url = "https://www.youtube.com/watch?v=NRgd0-jhkEw&list=PL1oY_m07zoQ1Cn0zjkr0OL-OqRcZyzg2h&index=7";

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

	public void GoYoutube()
	{
		// Hands url to the platform through Application.OpenURL.
		Application.OpenURL(url);
	}
}
