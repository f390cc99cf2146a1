/*
 * Runs a lane-dodging runner game: the creature stays put while an obstacle slides along -x from
 * startPos to endPos, and the player shifts the creature between lanes at z -7, 0 and 7. Each time
 * the obstacle leaves, Generate picks a random lane for it after a 0.1 second pause. Touching a
 * collider named "Push" plays the hit, stops the scrolling textures and restarts the obstacle two
 * seconds later. Lane changes run over many frames through flags read in Update: a side slide,
 * plus a turn out to 75 or 105 degrees and back to 90.
 */
using UnityEngine;
using System.Collections;

public class TriceratopsController : BaseSceneController {

	public GameObject[] animatedObj;
	public Animator anim;
	public Animator animRock;
	public GameObject objJump;
	public GameObject obj;
	/// <summary>
	/// True while the obstacle slides toward endPos.
	/// </summary>
	private bool isRun;
	public float speed = 1f;
	public float speedSide = 1f;
	public float speedRotate = 1f;
	public float startPos = 16f;
	public float endPos = -16f;
	/// <summary>
	/// isLeft and isRight slide the creature, isLeftRot and isRightRot turn it out, and the two
	/// Down flags turn it back to 90 degrees.
	/// </summary>
	private bool isLeft;
	private bool isRight;
	private bool isLeftRot;
	private bool isRightRot;
	private bool isLeftRotDown;
	private bool isRightRotDown;
	private bool isGame;
	public GameObject btnStart;
	public GameObject[] btnColor;
	public GameObject btnStop;
	public BoxCollider colObj;
	public GameObject btnRight;
	public GameObject btnLeft;
	private int genId;
	private float speedCache;
	/// <summary>
	/// True while Generate is waiting, so finding the page again can restart a spawn cut off by the
	/// loss.
	/// </summary>
	private bool generate;
	/// <summary>
	/// Target lane z for the slide in progress: 0 or 7 to the left, 0 or -7 to the right.
	/// </summary>
	private float destLeft;
	private float destRight;

	public AudioClip stepClip;
	public AudioClip hitClip;
	private AudioSource audioSrc;

	void Start () 
	{
		objJump.SetActive (false);
		audioSrc = GetComponent<AudioSource> ();
	}

	public override void OnTrackingFoundAction()
	{
		base.OnTrackingFoundAction ();
		this.anim.enabled = true;
		this.animRock.enabled = true;

		if (!isGame) 
		{
			objJump.SetActive (false);
		}

		// Coroutines were stopped on loss, so a spawn still pending is started over here.
		if (generate) 
		{
			StartCoroutine (Generate ());
		}

		// A hit recovery cut off by the loss is restarted if the hit state is still playing.
		if (isGame) 
		{
			if (anim.GetCurrentAnimatorStateInfo(0).IsName("hit"))
			{
				StartCoroutine ("GoAgain");
			}
		}
		if(Singleton<ComponentGetter>.Instance.bookMainThemeSource)
		{
			Singleton<ComponentGetter>.Instance.bookMainThemeSource.Play();
		}

		// While a game runs the speech button stays hidden, as in StartGame.
		if (isGame) 
		{
			if (speechClip) 
			{
				Singleton<SoundController>.Instance.speechButton.SetActive (false);
			}
		}
	}

	public override void OnTrackingLostAction()
	{
		base.OnTrackingLostAction ();
		this.anim.enabled = false;
		this.animRock.enabled = false;

		// Stops Generate and GoAgain mid-wait; generate remembers a pending spawn.
		StopAllCoroutines ();

		if(Singleton<ComponentGetter>.Instance.bookMainThemeSource)
		{
			Singleton<ComponentGetter>.Instance.bookMainThemeSource.Pause();
		}
	}
	
	public override void Update () 
	{
		base.Update ();

		// Each trigger is cleared once its state is reached, so it cannot fire that state again
		// later.
		if (animRock.GetCurrentAnimatorStateInfo (0).IsName ("idle")) 
		{
			animRock.ResetTrigger ("idle");
		}

		if (animRock.GetCurrentAnimatorStateInfo (0).IsName ("boom")) 
		{
			animRock.ResetTrigger ("boom");
		}

		if (anim.GetCurrentAnimatorStateInfo (0).IsName ("hit")) 
		{
			anim.ResetTrigger ("hit");
		}

		if (isRun) 
		{
			// Translate moves along the obstacle's own -x; with the defaults 16, -16 and speed 1,
			// one pass takes about 32 seconds if its axes match its parent's.
			if (objJump.transform.localPosition.x > endPos) 
			{
				objJump.transform.Translate (new Vector3 (-Time.deltaTime * speed, 0, 0));
			} 
			else 
			{
				// Back at startPos, the obstacle waits for Generate to pick its next lane.
				objJump.transform.localPosition = new Vector3 (startPos, objJump.transform.localPosition.y, objJump.transform.localPosition.z);

				isRun = false;

				StartCoroutine (Generate ());
			}
		}

		if (isLeft) 
		{
			if (obj.transform.localPosition.z < destLeft) 
			{
				obj.transform.localPosition += new Vector3 (0, 0, Time.deltaTime * speedSide);
			} 
			else 
			{
				// At the lane, z is snapped to the target and the turn back to 90 begins; the snap
				// keeps the exact lane checks in the button handlers true.
				isLeft = false;
				isRightRotDown = true;
				obj.transform.localPosition = new Vector3 (obj.transform.localPosition.x, obj.transform.localPosition.y, destLeft);
			}
		}

		if (isRight) 
		{
			if (obj.transform.localPosition.z > destRight) 
			{
				obj.transform.localPosition += new Vector3 (0, 0, -Time.deltaTime * speedSide);
			} 
			else 
			{
				isRight = false;
				isLeftRotDown = true;
				obj.transform.localPosition = new Vector3 (obj.transform.localPosition.x, obj.transform.localPosition.y, destRight);
			}
		}

		if (isRightRot) 
		{
			// Turns toward 105 at speedRotate degrees per second and snaps to 105 once there; the
			// other three turns work the same way with 75 and 90.
			if (obj.transform.localEulerAngles.y < 105) 
			{
				obj.transform.Rotate (0, Time.deltaTime * speedRotate, 0);
			} 
			else 
			{
				isRightRot = false;
				obj.transform.localEulerAngles = new Vector3 (obj.transform.localEulerAngles.x, 105, obj.transform.localEulerAngles.z);
			}
		}

		if (isLeftRot) 
		{
			if (obj.transform.localEulerAngles.y > 75) 
			{
				obj.transform.Rotate (0, -Time.deltaTime * speedRotate, 0);
			} 
			else 
			{
				isLeftRot = false;
				obj.transform.localEulerAngles = new Vector3 (obj.transform.localEulerAngles.x, 75, obj.transform.localEulerAngles.z);
			}
		}

		if (isRightRotDown) 
		{
			if (obj.transform.localEulerAngles.y < 90) 
			{
				obj.transform.Rotate (0, Time.deltaTime * speedRotate, 0);
			} 
			else 
			{
				isRightRotDown = false;
				obj.transform.localEulerAngles = new Vector3 (obj.transform.localEulerAngles.x, 90, obj.transform.localEulerAngles.z);
			}
		}

		if (isLeftRotDown) 
		{
			if (obj.transform.localEulerAngles.y > 90) 
			{
				obj.transform.Rotate (0, -Time.deltaTime * speedRotate, 0);
			} 
			else 
			{
				isLeftRotDown = false;
				obj.transform.localEulerAngles = new Vector3 (obj.transform.localEulerAngles.x, 90, obj.transform.localEulerAngles.z);
			}
		}
	}

	public void StartGame()
	{
		// Obstacle and collider centre start from their reset values, and the creature starts in
		// lane 0 at x -10, scaled to 0.8.
		objJump.transform.localPosition = new Vector3 (startPos, objJump.transform.localPosition.y, objJump.transform.localPosition.z);
		colObj.center = new Vector3 (colObj.center.x, colObj.center.y, 0f);
		StartCoroutine (Generate ());

		obj.transform.localPosition = new Vector3 (-10f, 0f, 0f);
		obj.transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);

		btnStart.SetActive (false);
		btnRight.SetActive (true);
		btnLeft.SetActive (true);
		btnStop.SetActive (true);

		isRun = true;
		anim.SetTrigger ("run");
		AnimatedGo ();

		isGame = true;

		if (speechClip) 
		{
			Singleton<SoundController>.Instance.speechButton.SetActive (false);
		}
	}

	public void StopGame()
	{
		anim.SetTrigger ("idle");
		isGame = false;
		isRun = false;
		isLeft = false;
		isRight = false;
		isLeftRot = false;
		isRightRot = false;
		isLeftRotDown = false;
		isRightRotDown = false;
		objJump.SetActive (false);
		// Puts the creature back at the origin, full size, facing 90 degrees.
		obj.transform.localPosition = new Vector3 (0f, 0f, 0f);
		obj.transform.localScale = new Vector3 (1f, 1f, 1f);
		obj.transform.localEulerAngles = new Vector3 (0, 90, 0);

		btnStart.SetActive (true);
		btnStop.SetActive (false);
		btnRight.SetActive (false);
		btnLeft.SetActive (false);

		AnimatedStop ();

		StopAllCoroutines ();
		// A spawn pause cut off here must not restart when the page is found again.
		generate = false;

		if (speechClip) 
		{
			Singleton<SoundController>.Instance.speechButton.SetActive (true);
		}
	}

	public void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.name == "Push") 
		{
			// A contact during the hit state is ignored, so one push gives one hit; the obstacle
			// stops where it is.
			if (!anim.GetCurrentAnimatorStateInfo (0).IsName ("hit")) 
			{
				Debug.Log ("pushka");

				anim.SetTrigger ("hit");
				animRock.SetTrigger ("boom");
				AnimatedStop ();
				isRun = false;
				StartCoroutine (GoAgain ());
			}
		}
	}

	IEnumerator GoAgain ()
	{
		// After a 2 second pause the run resumes from startPos with a new lane and moving
		// textures.
		yield return new WaitForSeconds (2f);
		anim.SetTrigger ("run");
		objJump.transform.localPosition = new Vector3 (startPos, objJump.transform.localPosition.y, objJump.transform.localPosition.z);
		StartCoroutine (Generate ());
		AnimatedGo ();
	}

	IEnumerator Generate ()
	{
		generate = true;
		// The obstacle is hidden while its lane is chosen.
		objJump.SetActive (false);
		animRock.SetTrigger ("idle");


		// Random.Range with ints excludes the top, so genId is 0, 1 or 2, for z 7, 0 or -7.
		genId = Random.Range (0, 3);

		switch (genId)
		{
		case 0:
			objJump.transform.localPosition = new Vector3 (objJump.transform.localPosition.x, objJump.transform.localPosition.y, 7f);
			break;

		case 1:
			objJump.transform.localPosition = new Vector3 (objJump.transform.localPosition.x, objJump.transform.localPosition.y, 0f);
			break;

		case 2:
			objJump.transform.localPosition = new Vector3 (objJump.transform.localPosition.x, objJump.transform.localPosition.y, -7f);
			break;
		}

		// After 0.1 seconds the obstacle shows and moves again.
		yield return new WaitForSeconds (0.1f);
		isRun = true;
		objJump.SetActive (true);
		generate = false;
	}

	public void PressButtonLeft()
	{
		// Left means +z: allowed below lane 7, only during a game, outside the hit state and with
		// no slide or turn running.
		if (obj.transform.localPosition.z < 7f) 
		{
			if (!anim.GetCurrentAnimatorStateInfo (0).IsName ("hit") && !isRightRot && !isLeftRotDown && !isRight && !isLeftRot && !isRightRotDown && !isLeft && isGame) 
			{
				Debug.Log ("left");

				// The exact compares hold because each slide ends by snapping z to its target;
				// from 0, destLeft is 7, and at speedSide 1 the slide takes 7 seconds.
				if (obj.transform.localPosition.z == -7f) 
				{
					destLeft = 0f;
				}

				if (obj.transform.localPosition.z == 0f) 
				{
					destLeft = 7f;
				}

				isLeft = true;
				isLeftRot = true;
				// The collider centre moves 7 to the new lane at once, ahead of the body's slide.
				colObj.center = new Vector3 (colObj.center.x, colObj.center.y, colObj.center.z + 7f);
			}
		}
	}

	public void PressButtonRight()
	{
		// Mirror of PressButtonLeft toward -z, allowed above lane -7.
		if (obj.transform.localPosition.z > -7f) 
		{
			if (!anim.GetCurrentAnimatorStateInfo (0).IsName ("hit") && !isLeftRot && !isRightRotDown && !isLeft && !isRightRot && !isLeftRotDown && !isRight && isGame) 
			{
				Debug.Log ("right");

				if (obj.transform.localPosition.z == 7f) 
				{
					destRight = 0f;
				}

				if (obj.transform.localPosition.z == 0f) 
				{
					destRight = -7f;
				}

				isRight = true;
				isRightRot = true;
				colObj.center = new Vector3 (colObj.center.x, colObj.center.y, colObj.center.z - 7f);
			}
		}
	}

	public void AnimatedGo()
	{
		// The scrolling textures start only when the base layer is not mid-transition; otherwise
		// this call does nothing, and each object needs an AnimatedUVs.
		if (!anim.IsInTransition (0)) 
		{
			for (int i = 0; i < animatedObj.Length; i++) 
			{
				animatedObj [i].GetComponent<AnimatedUVs> ().enabled = true;
			}
		}
	}

	public void AnimatedStop()
	{
		for (int i = 0; i < animatedObj.Length; i++) 
		{
			animatedObj [i].GetComponent<AnimatedUVs> ().enabled = false;
		}
	}

	public void PlayStepSound()
	{
		// Step and hit sounds play through the source taken in Start.
		this.audioSrc.PlayOneShot (stepClip);
	}

	public void PlayHitSound()
	{
		this.audioSrc.PlayOneShot (hitClip);
	}
}
