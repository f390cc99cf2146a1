/*
 * Runs the unicorn page. Kick triggers one of two kick animations at random. Run triggers the run
 * animation once; runBlock then blocks it until Update sees the Run state past 95% of its length,
 * or until tracking is found again, and Update also stops the audio at that point. The remaining
 * methods play or stop particle systems or play a one-shot sound.
 */
using UnityEngine;
public class UnicornController : BaseSceneController
{
	private Animator anim;

	private int kickSide;

	public GameObject[] particleStar;

	public GameObject[] particleRainbow;

	private bool runBlock;

	public AudioClip[] audioClip;

	public AudioSource audioSource;

	public override void OnTrackingFoundAction()
	{
		base.OnTrackingFoundAction();
		// Clearing the block here lets Run work again even if tracking was lost mid-run.
		runBlock = false;
	}

	public override void OnTrackingLostAction()
	{
		base.OnTrackingLostAction();
	}

	public override void OnObjectDestroy()
	{
		base.OnObjectDestroy();
	}

	private void Start()
	{
		anim = GetComponent<Animator>();
	}

	public override void Update()
	{
		base.Update();
		if (anim.GetCurrentAnimatorStateInfo(0).IsName("Run"))
		{
			// normalizedTime 0.95 means 95% through the state, so a new Run is accepted just
			// before it ends.
			if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.95f)
			{
				runBlock = false;
				audioSource.Stop();
			}
		}
	}

	public void Kick()
	{
		// The upper bound is exclusive for ints, so kickSide is 0 or 1, an even choice between the two
		// kicks.
		kickSide = Random.Range(0, 2);
		audioSource.clip = audioClip[0];

		if (kickSide == 0)
		{
			anim.SetTrigger("leftKop");
		}
		else
		{
			anim.SetTrigger("rightKop");
		}
	}

	public void Run()
	{
		if (!runBlock)
		{
			anim.SetTrigger("run");
			audioSource.clip = audioClip[0];
			runBlock = true;
		}
	}

	public void StarLeft()
	{
		// Index 0 is the left star and index 1 the right, so the array needs at least two entries.
		particleStar[0].GetComponent<ParticleSystem>().Play();
	}

	public void StarRight()
	{
		particleStar[1].GetComponent<ParticleSystem>().Play();
	}

	public void RainbowOn()
	{
		for (int i = 0; i < particleRainbow.Length; i++)
		{
			particleRainbow[i].GetComponent<ParticleSystem>().Play();
		}
	}

	public void RainbowOff()
	{
		for (int i = 0; i < particleRainbow.Length; i++)
		{
			particleRainbow[i].GetComponent<ParticleSystem>().Stop();
		}
	}

	public void OneRun()
	{
		audioSource.PlayOneShot(audioClip[0]);
	}
}
