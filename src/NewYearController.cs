/*
 * Runs the New Year tree page. StartParty plays the intro clip audioClip[0]; Update waits for it
 * to end, then calls PartyOn. PartyOn starts the particles and timers, loops audioClip[1],
 * switches the garland material on, pulses materialObj's _Intensity with a looping tween and
 * triggers the dance animation. CancelParty undoes all of this and clears the clip. StartGame
 * hides the AR view and opens the bunny minigame through ComponentGetter_NewYear, and
 * ExitFromGame, called back from BunnyGameLogic, restores it. An active btnDay marks night mode,
 * and OnTrackingFoundAction reapplies it.
 */
using DG.Tweening;
using UnityEngine;

public class NewYearController : BaseSceneController
{
	public AudioClip[] audioClip;

	private AudioSource audioControl;

	public TriggerParticlesTimer[] timerScript;

	public ParticleSystem[] particlesArray;

	public GameObject btnAgain;

	public GameObject btnStart;

	private bool GoParty = false;

	public Material materialObj;

	public Animator anim;

	public Animator animKrol;

	private float timeMain;

	private int nameMain;

	public GameObject shadowObj;

	public GameObject btnDay;

	public GameObject btnNight;

	Light sceneLight;

	public GameObject shadowProjector;

	bool isPartyStart;

	Tweener lightTween;

	public Material girlyandaOn, girlyandaOff;

	public SkinnedMeshRenderer treeMeshRenderer;

	private void Start()
	{
		// The audio source and light come from the shared ComponentGetter singleton and are not
		// components of this page.
		audioControl = Singleton<ComponentGetter>.Instance.newyearSource;
		materialObj.SetFloat("_Intensity",0.0f);
		sceneLight = Singleton<ComponentGetter>.Instance.sceneLight;
		// Renderer.materials hands back an array, so it is edited and assigned back to change the
		// garland in slot 2.
		Material[] materials = treeMeshRenderer.materials;
		materials[2] = girlyandaOff;
		treeMeshRenderer.materials = materials;
	}

	public override void Update()
	{
		base.Update ();
		// The party starts once the intro clip, audioClip[0], has finished while the page is seen
		// (a lost page turns the animator off and only pauses it); PartyOn ignores repeat calls
		// while the party is running.
		if(audioControl.clip == audioClip[0] && !audioControl.isPlaying && anim.enabled)
		{
			PartyOn();
		}
	}

	public override void OnTrackingFoundAction()
	{
		base.OnTrackingFoundAction();
		particlesArray = GetComponentsInChildren<ParticleSystem>(true);
		anim.enabled = true;
		animKrol.enabled = true;
		// Resumes whatever clip was paused when tracking was lost; with no clip set, nothing
		// plays.
		if(audioControl && audioControl.clip != null)
		{
			audioControl.Play();
		}
		// An active btnDay means night was chosen, so the light is switched off again.
		if(btnDay.activeSelf && sceneLight)
		{
			sceneLight.enabled = false;
		}
	}

	public override void OnTrackingLostAction()
	{
		base.OnTrackingLostAction();
		anim.enabled = false;
		animKrol.enabled = false;
		if(audioControl && audioControl.clip != null)
		{
			audioControl.Pause();
		}
	}

	public void StartParty()
	{
		audioControl.clip = audioClip[0];
		audioControl.volume = CustomPlayerSettings.Instance.effectVolume;
		audioControl.Play();
		btnStart.SetActive(false);
		btnAgain.SetActive(true);
	}

	public void PartyOn()
	{
		if(!isPartyStart)
		{
			isPartyStart = true;
			for(int i = 0; i < particlesArray.Length; i++)
			{
				particlesArray[i].Play();
			}
			for (int i = 0; i < timerScript.Length; i++)
			{
				timerScript[i].shot = true;
			}
			audioControl.clip = audioClip[1];
			audioControl.Play();
			// Looping makes the party song repeat until CancelParty turns looping off.
			audioControl.loop = true;
			materialObj.SetFloat("_Intensity",0.0f);
			Material[] materials = treeMeshRenderer.materials;
			materials[2] = girlyandaOn;
			treeMeshRenderer.materials = materials;
			// With Yoyo and -1 loops, the intensity rises from 0 to 0.7 over one second and falls
			// back, repeating until CancelParty kills the tween.
			lightTween = materialObj.DOFloat(0.7f, "_Intensity", 1.0f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
			lightTween.PlayForward();
			// The idle trigger is cleared first so a pending idle cannot pull the animator back
			// out of the dance.
			anim.ResetTrigger("idle");
			anim.SetTrigger("dance");
		}
	}

	public void CancelParty()
	{
		if(isPartyStart)
		{
			for(int i = 0; i < particlesArray.Length; i++)
			{
				particlesArray[i].Stop();
			}
			for (int i = 0; i < timerScript.Length; i++)
			{
				timerScript[i].shot = false;
			}
			audioControl.Stop();
			// A cancelled party stays silent when the page comes back.
			audioControl.clip = null;
			anim.ResetTrigger("dance");
			anim.SetTrigger("idle");
			isPartyStart = false;
			// The tween is killed before the intensity is reset so it cannot overwrite the reset
			// value.
			lightTween.Kill();
			materialObj.SetFloat("_Intensity",0.0f);
			audioControl.loop = false;
		}
		else
		{
			// During the intro, clearing the clip stops Update from starting the party.
			audioControl.clip = null;
			audioControl.Stop();
		}
		btnStart.SetActive(true);
		btnAgain.SetActive(false);
		Material[] materials = treeMeshRenderer.materials;
		materials[2] = girlyandaOff;
		treeMeshRenderer.materials = materials;
	}

	public void GoAgain()
	{
		btnAgain.SetActive(false);
		btnStart.SetActive(true);
		materialObj.SetFloat("_Intensity",0.0f);
		audioControl.loop = false;
		// Cancelling first, then replaying the intro, lets Update start the party again when the
		// intro ends.
		CancelParty();
		StartParty();
		treeMeshRenderer.materials[2] = girlyandaOff;
	}

	public void StartGame()
	{
		// Any party or intro is stopped before the minigame takes over.
		CancelParty();

		Singleton<ComponentGetter>.Instance.mainCanvas.enabled = false;
		// Tracking and the AR camera stay off while the minigame runs; ExitFromGame switches them
		// back on.
		Singleton<ARController>.Instance.EnableTracking(false);
		Singleton<ARController>.Instance.EnableARCamera(false);

		Singleton<ComponentGetter_NewYear>.Instance.gameObjects.SetActive(true);
		Singleton<ComponentGetter_NewYear>.Instance.gameCanvas.SetActive(true);
		Singleton<ComponentGetter_NewYear>.Instance.gameLogic.PrepareGame();
		// Gives the game logic this controller so its ExitFromGame can return here.
		Singleton<ComponentGetter_NewYear>.Instance.gameLogic.nyController = this;

		shadowProjector.SetActive(false);
	}

	public void ExitFromGame()
	{
		Singleton<ComponentGetter>.Instance.mainCanvas.enabled = true;
		Singleton<ARController>.Instance.EnableTracking(true);
		Singleton<ARController>.Instance.EnableARCamera(true);

		Singleton<ComponentGetter_NewYear>.Instance.gameObjects.SetActive(false);
		Singleton<ComponentGetter_NewYear>.Instance.gameCanvas.SetActive(false);

		shadowProjector.SetActive(true);
	}

	public void SetNight()
	{
		btnDay.SetActive(true);
		btnNight.SetActive(false);
		sceneLight.enabled = false;
		shadowObj.SetActive(false);
	}

	public void SetDay()
	{
		btnDay.SetActive(false);
		btnNight.SetActive(true);
		sceneLight.enabled = true;
		shadowObj.SetActive(true);
	}
}
