/*
 * Runs an AR panda page in which the panda's public methods play speech, magic effects and book
 * page animations. LoadContentFromBundle loads the speech clips by name from a DLC speech bundle
 * after the base content. PlayAudioWithMouth plays every spoken line on a shared panda voice
 * source, which Salsa3D reads for lip sync. Tracking found parents the shared arena objects under
 * the panda, hides the zoo fence part, enables the animators and resumes the theme and any paused
 * line, and tracking lost reverses this. Once the hand is raised, Update repeats the give-five
 * prompt every eight seconds until GoFive or GoAgain.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using I2.Loc;
using CrazyMinnow.SALSA;

public class ZooPandaController : BaseSceneController
{
	public AudioClip shortMagicSound, bookMagicSound, longMagicSound, wowSound;
	/// <summary>
	/// Base names of the speech assets in the speech bundle; a language postfix is appended to them
	/// outside Russian.
	/// </summary>
	public string hiSoundName, goodSoundName, giveFiveSoundName, bookSoundName, tellSoundName, konturSoundName, helpSoundName, dontworrySoundName, nextSoundName;
	/// <summary>
	/// Filled by LoadContentFromBundle; a clip stays null if loading stops at an earlier empty
	/// name.
	/// </summary>
	private AudioClip hiSound, goodSound, giveFiveSound, bookSound, tellSound, konturSound, helpSound, dontworrySound, nextSound;
	private Salsa3D salsaComponent;
	private AudioSource audioSourceForEffect, audioSourceForPandaVoice;
	public GameObject mgcStick, book;
	public Animator animatorHero, animatorBook;
	public GameObject btnFive;
	/// <summary>
	/// playDay is false while a PlayDay reminder is waiting, so Update never starts a second one.
	/// </summary>
	private bool first = false, playDay = true;
	private float timeMain = 0f, timeBook = 0f;
	private int nameMain, nameBook;
	private Vector3[] startPos;
	private bool bookFirstPage = false, bookSecondPage = false, playSound = false;
	private AudioSource mainThemeSource;

	/// <summary>
	/// Taken from ComponentGetter and parented at the panda's origin while this page is tracked.
	/// </summary>
	public Transform arenaObjects;
	/// <summary>
	/// Hidden while this page is tracked and shown again when tracking is lost.
	/// </summary>
	public GameObject zaborPart;


	// Use this for initialization
	void Start()
	{
		if (!mainThemeSource)
		{
			mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
		}

		audioSourceForPandaVoice = Singleton<ComponentGetter>.Instance.pandaVoice;
		salsaComponent = GetComponent<Salsa3D>();
		// Salsa3D animates the mouth from this source, which is why every spoken line goes through
		// audioSourceForPandaVoice.
		salsaComponent.audioSrc = audioSourceForPandaVoice;
		audioSourceForEffect = GetComponent<AudioSource>();
		// Opening state: magic stick hidden, reminders allowed, five pose off.
		mgcStick.SetActive (false);
		playDay = true;
		animatorHero.SetBool ("fiveBool", false);

		arenaObjects = Singleton<ComponentGetter>.Instance.arenaObjectsToOff.transform;
		if (arenaObjects != null)
		{
			arenaObjects.parent = transform;
			arenaObjects.localPosition = new Vector3(0, 0, 0);
			arenaObjects.localRotation = Quaternion.Euler(0, 0, 0);
			arenaObjects.localScale = new Vector3(1, 1, 1);
		}
	}

	public override IEnumerator LoadContentFromBundle()
	{
		// The base bundle content loads first, and then the speech clips load one at a time in a
		// fixed order.
		yield return StartCoroutine(base.LoadContentFromBundle());

		var speechBundleName = Singleton<DLCContentManager>.Instance.currentSpeechBundle;

		string speechObjectName = string.Empty;

		speechObjectName = hiSoundName;
		// An empty name or a missing speech bundle ends the coroutine, leaving this clip and every
		// clip after it unloaded.
		if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
			yield break;

		// The postfix is added only if both the I2 language code and the postfix differ from "ru";
		// for example, with base name "hi" and postfix "en", the asset is "hi_en".
		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
			speechObjectName += '_' + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;


		// Waits for the load coroutine to finish, and the callback stores the clip, before the
		// next name is handled.
		yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
				speechBundleName,
				speechObjectName,
				(objectToLoad) => { hiSound = objectToLoad; }));


		speechObjectName = goodSoundName;
		if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
			yield break;

		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
			speechObjectName += '_' + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;


		yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
				speechBundleName,
				speechObjectName,
				(objectToLoad) => { goodSound = objectToLoad; }));



		speechObjectName = giveFiveSoundName;
		if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
			yield break;

		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
			speechObjectName += '_' + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;


		yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
				speechBundleName,
				speechObjectName,
				(objectToLoad) => { giveFiveSound = objectToLoad; }));


		speechObjectName = bookSoundName;
		if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
			yield break;

		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
			speechObjectName += '_' + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;


		yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
				speechBundleName,
				speechObjectName,
				(objectToLoad) => { bookSound = objectToLoad; }));


		speechObjectName = tellSoundName;
		if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
			yield break;

		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
			speechObjectName += '_' + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;


		yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
				speechBundleName,
				speechObjectName,
				(objectToLoad) => { tellSound = objectToLoad; }));


		speechObjectName = konturSoundName;
		if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
			yield break;

		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
			speechObjectName += '_' + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;


		yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
				speechBundleName,
				speechObjectName,
				(objectToLoad) => { konturSound = objectToLoad; }));


		speechObjectName = helpSoundName;
		if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
			yield break;

		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
			speechObjectName += '_' + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;


		yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
				speechBundleName,
				speechObjectName,
				(objectToLoad) => { helpSound = objectToLoad; }));


		speechObjectName = dontworrySoundName;
		if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
			yield break;

		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
			speechObjectName += '_' + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;


		yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
				speechBundleName,
				speechObjectName,
				(objectToLoad) => { dontworrySound = objectToLoad; }));


		// nextSound is the last clip, so it loads only if every earlier name was non-empty.
		speechObjectName = nextSoundName;
		if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
			yield break;

		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
			speechObjectName += '_' + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;


		yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
				speechBundleName,
				speechObjectName,
				(objectToLoad) => { nextSound = objectToLoad; }));
	}

	public override void Update()
	{
		base.Update();

		// Clearing the clip once it stops means the tracking-found handler resumes only speech
		// that was paused mid-line (the page lost, animator off), not a finished line.
		if (audioSourceForPandaVoice && !audioSourceForPandaVoice.isPlaying && animatorHero.enabled)
			audioSourceForPandaVoice.clip = null;


		// PlayDay clears playDay before its first yield, so at most one reminder starts here even
		// though this runs every frame.
		if (playSound && playDay)
			StartCoroutine("PlayDay");
	}

	public override void OnTrackingFoundAction()
	{
		if(arenaObjects == null)
		{
			arenaObjects = Singleton<ComponentGetter>.Instance.arenaObjectsToOff.transform;
		}

		if (arenaObjects != null)
		{
			// Places the arena at the panda's origin with identity rotation and unit scale before
			// the base handler runs.
			arenaObjects.parent = transform;
			arenaObjects.localPosition = new Vector3(0, 0, 0);
			arenaObjects.localRotation = Quaternion.Euler(0, 0, 0);
			arenaObjects.localScale = new Vector3(1, 1, 1);

			if (zaborPart == null)
			{
				zaborPart = Singleton<ComponentGetter>.Instance.zooPartOff;
			}
			if (zaborPart)
			{
				zaborPart.SetActive(false);
			}
		}

		base.OnTrackingFoundAction();

		arenaObjects.gameObject.SetActive(true);
		animatorHero.enabled = true;
		animatorBook.enabled = true;
		if (!mainThemeSource)
		{
			mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
		}
		if (mainThemeSource)
		{
			mainThemeSource.Play();
		}

		// Only a line that is still assigned is played again, so speech that finished before
		// tracking was lost stays silent.
		if (audioSourceForPandaVoice != null && audioSourceForPandaVoice.clip != null)
			audioSourceForPandaVoice.Play();

		// Re-arms reminders, since a PlayDay stopped on tracking lost leaves playDay false.
		playDay = true;
	}

	public override void OnTrackingLostAction()
	{
		if (arenaObjects == null)
		{
			arenaObjects = Singleton<ComponentGetter>.Instance.arenaObjectsToOff.transform;
		}

		if (arenaObjects != null)
		{
			// Detaches the arena from the panda, hides it and shows the fence part again.
			arenaObjects.parent = null;
			arenaObjects.localPosition = new Vector3(0, 0, 0);
			arenaObjects.localRotation = Quaternion.Euler(0, 0, 0);
			arenaObjects.localScale = new Vector3(1, 1, 1);
			arenaObjects.gameObject.SetActive(false);
			if (zaborPart == null)
			{
				zaborPart = Singleton<ComponentGetter>.Instance.zooPartOff;
			}
			if (zaborPart)
			{
				zaborPart.SetActive(true);
			}
		}
		base.OnTrackingLostAction();

		// With the animator off, Update no longer clears the voice clip, so a paused line is kept
		// until tracking returns.
		animatorHero.enabled = false;
		animatorBook.enabled = false;
		// A pending prompt waits for the page; tracking found re-arms it.
		StopCoroutine("PlayDay");
		if (!mainThemeSource)
		{
			mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
		}
		if (mainThemeSource)
		{
			mainThemeSource.Pause();
		}

		// Pauses only a line that is actually playing.
		if (audioSourceForPandaVoice != null && audioSourceForPandaVoice.clip != null && audioSourceForPandaVoice.isPlaying)
			audioSourceForPandaVoice.Pause();
	}

	public void OnCarEnterComplete()
	{
		animatorHero.SetTrigger("CarEnterComplete");
	}

	private void PlayAudioWithMouth(AudioClip audioClipToPlay)
	{
		// Assigning the clip replaces whatever line the shared voice source held, so a new line
		// cuts off the current one.
		audioSourceForPandaVoice.clip = audioClipToPlay;
		audioSourceForPandaVoice.Play();
	}


	//Вызов звука 'hi'
	public void PlayHi()
	{
		PlayAudioWithMouth(hiSound);
	}


	//Вызов звука 'good'
	public void PlayGood()
	{
		PlayAudioWithMouth(goodSound);
	}


	public void PlayWow()
	{
		// wowSound is assigned in the inspector, not loaded from the bundle, yet it still goes
		// through the lip-synced voice source.
		PlayAudioWithMouth(wowSound);
	}

	IEnumerator PlayDay()
	{
		// Cleared before the 8 second wait so Update starts no other reminder meanwhile; setting
		// it back after speaking lets the next frame queue the next prompt, giving one prompt
		// every 8 seconds while playSound is true.
		playDay = false;
		yield return new WaitForSeconds(8f);
		PlayAudioWithMouth(giveFiveSound);
		playDay = true;
	}
	public void MagicStickOn()
	{
		mgcStick.SetActive(true);
		// Effects use the panda's own AudioSource, separate from the voice source, so they do not
		// cut off speech.
		audioSourceForEffect .clip = shortMagicSound;
		audioSourceForEffect .Play ();
	}
	public void BookOn()
	{
		book.SetActive(true);
		audioSourceForEffect .clip = shortMagicSound;
		audioSourceForEffect .Play ();
	}
	public void PlayBook()
	{
		PlayAudioWithMouth(bookSound);
	}
	public void PlayTell()
	{
		PlayAudioWithMouth(tellSound);
	}
	public void PlayKontur ()
	{
		PlayAudioWithMouth(konturSound);
	}
	public void PlayHelp ()
	{
		PlayAudioWithMouth(helpSound);
	}
	public void PlayWorry ()
	{
		PlayAudioWithMouth(dontworrySound);
	}
	public void PlayNext ()
	{
		PlayAudioWithMouth(nextSound);
	}
	public void OpenFirst()
	{
		animatorBook.SetBool ("openBook1", true);
		// Every book page opening uses the same book magic sound on the effect source.
		audioSourceForEffect .clip = bookMagicSound;
		audioSourceForEffect .Play ();
		bookFirstPage = true;
	}
	public void OpenNext()
	{
		animatorBook.SetBool ("openBook2", true);
		audioSourceForEffect .clip = bookMagicSound;
		audioSourceForEffect .Play ();
		bookFirstPage = false;
		bookSecondPage = true;
	}
	public void PlayMagicLong()
	{
		audioSourceForEffect .clip = longMagicSound;
		audioSourceForEffect .Play ();
	}
	public void  BookOff()
	{
		book.SetActive(false);
	}
	public void GoRight()
	{
	}
	public void PandaHandOn()
	{
		btnFive.SetActive (true);
		// Turns on the reminder loop in Update; GoFive and GoAgain turn it off.
		playSound = true;
	}
	public void GoFive()
	{
		// Drives the Animator on this object; fiveBool is set back to false in Start and GoAgain.
		GetComponent<Animator> ().SetTrigger ("five");
		GetComponent<Animator> ().SetBool ("fiveBool", true);
		btnFive.SetActive (false);
		playSound = false;
		audioSourceForPandaVoice .Stop();
		audioSourceForPandaVoice.clip = null;
		// Cancels a waiting reminder, but playDay stays false in that case until GoAgain or
		// tracking found sets it back.
		StopAllCoroutines ();
	}
	public void GoAgain()
	{
		// Puts the page back at its start: five pose and page flags cleared, voice and lip sync
		// stopped, props and button hidden, and both animators sent to start.
		GetComponent<Animator> ().SetBool ("fiveBool", false);
		bookFirstPage = false;
		bookSecondPage = false;
		audioSourceForPandaVoice .Stop();
		salsaComponent.Stop();
		audioSourceForPandaVoice.clip = null;
		mgcStick.SetActive (false);
		book.SetActive (false);
		btnFive.SetActive (false);
		animatorBook.SetTrigger ("start");
		animatorHero.SetTrigger ("start");
		// A reminder still waiting would otherwise speak after the reset.
		StopCoroutine("PlayDay");
		// Reminders are allowed again, but playSound false keeps them off until PandaHandOn.
		playDay = true;
		playSound = false;
	}
}
