/*
 * Drives the swimming creature's scene: the animator and sound run only while the page is tracked,
 * and Jump starts a jump from idle. The other public methods play or stop splash particles, set
 * the animation speed and play water sounds.
 */
using UnityEngine;

public class PlezeosavrController : BaseSceneController {

	public Animator anim;
	public ParticleSystem splashObj;
	public ParticleSystem splashObjLow;
	public ParticleSystem splashObjToUp;
	public ParticleSystem splashIdle;
	public GameObject jumpButton;

	private AudioSource audioSrc;
	public AudioClip downWaterClip;
	public AudioClip upWaterClip;

	public override void OnTrackingFoundAction()
	{
		base.OnTrackingFoundAction ();
		this.anim.enabled = true;

		// The source is looked up on first use, so either tracking callback may come first.
		if(!audioSrc)
		{
			audioSrc = GetComponent<AudioSource>();
		}
		audioSrc.Play();
	}

	public override void OnTrackingLostAction()
	{
		base.OnTrackingLostAction ();

		this.anim.enabled = false;

		if(!audioSrc)
		{
			audioSrc = GetComponent<AudioSource>();
		}
		audioSrc.Pause();
	}

	public override void Update()
	{
		base.Update ();

		// Once the jump state is reached, the trigger is cleared so no leftover trigger starts
		// another jump, and the jump button is shown again.
		if(this.anim.GetCurrentAnimatorStateInfo(0).IsName("jump"))
		{
			jumpButton.SetActive(true);
			this.anim.ResetTrigger("jump");
		}
	}

	public void Jump()
	{
		// Only acts from idle; the idle sparkles stop here and EnableIdleSparkles starts them
		// again.
		if(this.anim.GetCurrentAnimatorStateInfo(0).IsName("idle"))
		{
			splashIdle.Stop ();
			this.anim.SetTrigger("jump");
		}
	}

	public void SlowMo()
	{
		this.anim.SetFloat ("speed", 0.3f);
	}

	public void NormalSpeed()
	{
		this.anim.SetFloat ("speed", 1f);
	}

	public void SplashOn()
	{
		splashObj.Play ();
	}
	public void SplashDownOn()
	{
		splashObjLow.Play();
	}
	public void SplashDownOff()
	{
		splashObjLow.Stop ();
	}

	public void SplashUpOn()
	{
		splashObjToUp.Play ();
	}
	public void PlayWaterDownSound()
	{
		this.audioSrc.PlayOneShot (downWaterClip);
	}

	public void PlayWaterUpSound()
	{
		this.audioSrc.PlayOneShot (upWaterClip);
	}

	public void EnableIdleSparkles()
	{
		splashIdle.Play ();
	}

}
