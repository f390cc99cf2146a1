/*
 * Forwards tracking changes to the karaoke controller, runs the Animator only while tracked, shows
 * and hides four carrot objects, and opens a stored link.
 */
using UnityEngine;

public class OgorodController : BaseSceneController
{

	public KaraokeController karokeObj;

	//анимация
	public Animator anim;

	public GameObject carrotMother;
	public GameObject carrotGirl;
	public GameObject carrotCat1;
	public GameObject carrotCat2;

	string url = "https://www.youtube.com/watch?v=jl5uS-L2njc&list=PL1oY_m07zoQ2SYR4jm9mpn5xMoo5hLGZR";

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

	public void MotherOn()
	{
		carrotMother.SetActive (true);
	}

	public void MotherOff()
	{
		carrotMother.SetActive (false);
	}

	public void CatOn()
	{
		// CatOn and CatOff switch carrotGirl, while the Cat1 and Cat2 methods switch carrotCat1
		// and carrotCat2.
		carrotGirl.SetActive (true);
	}

	public void CatOff()
	{
		carrotGirl.SetActive (false);
	}

	public void Cat1On()
	{
		carrotCat1.SetActive (true);
	}

	public void Cat1Off()
	{
		carrotCat1.SetActive (false);
	}

	public void Cat2On()
	{
		carrotCat2.SetActive (true);
	}

	public void Cat2Off()
	{
		carrotCat2.SetActive (false);
	}

	public void GoYoutube()
	{
		// Hands url to the platform through Application.OpenURL.
		Application.OpenURL(url);
	}
}
