/*
 * Drives a tracked-page panda scene. Speech lines are loaded from a content bundle and played
 * through a voice source that a Salsa3D lip-sync component also reads, while scene effects play
 * through the object's own AudioSource. Public methods set animator parameters, show props and
 * pick clips. PandaHandOn starts a repeating "give five" prompt, which Update launches as the
 * PlayDay coroutine and which GoFive and GoAgain end. Tracking events pause or resume the
 * animators, the shared main theme and the voice. Start and both tracking handlers create the
 * arena copy from ComponentGetter's prefab if none is assigned.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using CrazyMinnow.SALSA;

public class CircusPandaController : BaseSceneController 
{
	/// <summary>
	/// Effect clips assigned in the inspector and played on audioSourceForEffect; wowSound is the
	/// exception, spoken through the voice source by PlayWow.
	/// </summary>
	public AudioClip shortMagicSound;
	public AudioClip bookMagicSound;
	public AudioClip longMagicSound;
	public AudioClip wowSound;

	/// <summary>
	/// Base names of speech clips in the speech bundle; LoadContentFromBundle adds a language
	/// suffix and fills the matching private clip below.
	/// </summary>
	public string hiSoundName;
	public string goodSoundName;
	public string giveFiveSoundName;
	public string bookSoundName;
	public string tellSoundName;
	public string konturSoundName;
	public string helpSoundName;
	public string dontworrySoundName;
	public string nextSoundName;

	/// <summary>
	/// Filled only by LoadContentFromBundle; a clip stays null if its load is skipped.
	/// </summary>
	AudioClip hiSound;
	AudioClip goodSound;
	AudioClip giveFiveSound;
	AudioClip bookSound;
	AudioClip tellSound;
	AudioClip konturSound;
	AudioClip helpSound;
	AudioClip dontworrySound;
	AudioClip nextSound;

	/// <summary>
	/// Lip-sync component; Start points its audioSrc at the panda voice source, so whatever
	/// PlayAudioWithMouth assigns there drives the mouth.
	/// </summary>
	Salsa3D salsaComponent;

	/// <summary>
	/// Effects go to this object's AudioSource and speech to the shared panda voice source, so a
	/// sound effect does not cut off a spoken line.
	/// </summary>
	AudioSource audioSourceForEffect;
	AudioSource audioSourceForPandaVoice;

	public GameObject mgcStick;
	public GameObject book;
	public Animator animatorHero;
	public Animator animatorBook;
	public GameObject btnFive;
	bool first;
	float timeMain;
	float timeBook;
	int nameMain;
	int nameBook;
	Vector3[] startPos;
	bool bookFirstPage;
	bool bookSecondPage;
	/// <summary>
	/// Set by PandaHandOn and cleared by GoFive and GoAgain; while it is true, Update keeps
	/// re-launching the PlayDay prompt.
	/// </summary>
	bool playSound;
	/// <summary>
	/// True when no PlayDay wait is in progress; PlayDay clears it at once, so Update starts only
	/// one copy at a time.
	/// </summary>
	bool playDay = true;
	AudioSource mainThemeSource;

	public Animator animatorArena;
	public GameObject arenaObjects;

	void Start()
	{
		// The theme source comes from the shared ComponentGetter unless one is already set.
		if(!mainThemeSource)
		{
			mainThemeSource = ComponentGetter.Instance.bookMainThemeSource;
		}

		audioSourceForPandaVoice = ComponentGetter.Instance.pandaVoice;
		salsaComponent = GetComponent<Salsa3D>();
		// The lip-sync must read the same source that PlayAudioWithMouth writes to, so the mouth
		// animation follows whatever clip plays there.
		salsaComponent.audioSrc = audioSourceForPandaVoice;
		audioSourceForEffect = GetComponent<AudioSource> ();
		mgcStick.SetActive (false);

		playDay = true;
		animatorHero.SetBool("fiveBool",false);

		// With no arena assigned, a copy of the shared arena prefab is made and parented here at
		// zero local offset and rotation. Its first child becomes arenaObjects, which the tracking
		// handlers show and hide.
		if(animatorArena == null)
		{
			GameObject newUI = Instantiate(ComponentGetter.Instance.arenaAnimator.gameObject);
			animatorArena = newUI.GetComponent<Animator>();
			animatorArena.enabled = true;
			arenaObjects = newUI.transform.GetChild(0).gameObject;

			newUI.transform.parent = transform;
			newUI.transform.localPosition = new Vector3(0f, 0f, 0f);
			animatorArena.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}
	}

	public override IEnumerator LoadContentFromBundle()
	{
		// Base content loads first, before any speech clip.
		yield return StartCoroutine(base.LoadContentFromBundle());

		// Nine clips load one after another in a fixed order. An empty clip name or an empty
		// bundle name ends the whole coroutine at that point, so every later clip also stays null.
		var speechBundleName = DLCContentManager.Instance.currentSpeechBundle;
		var speechObjectName = string.Empty;

		speechObjectName = hiSoundName;

		if (string.IsNullOrEmpty(speechObjectName)
			|| string.IsNullOrEmpty(speechBundleName))
			yield break;

		// Russian uses the bare name; otherwise the postfix is appended, e.g. "intro" with postfix
		// "en" becomes "intro_en". The suffix is skipped if either the current language code or
		// the postfix is "ru".
		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru"
			&& DLCContentManager.Instance.currentLanguagePostfix != "ru")
		{
			speechObjectName = speechObjectName + "_" 
				+ DLCContentManager.Instance.currentLanguagePostfix;
		}

		// The callback stores the loaded clip; the next name is prepared only after this load has
		// finished.
		yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, objectToLoad => {
			hiSound = objectToLoad;
		}));


		speechObjectName = goodSoundName;

		if (string.IsNullOrEmpty(speechObjectName)
			|| string.IsNullOrEmpty(speechBundleName))
			yield break;

		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru"
			&& DLCContentManager.Instance.currentLanguagePostfix != "ru")
		{
			speechObjectName = speechObjectName + "_" 
				+ DLCContentManager.Instance.currentLanguagePostfix;
		}

		yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, objectToLoad => {
			goodSound = objectToLoad;
		}));


		speechObjectName = giveFiveSoundName;

		if (string.IsNullOrEmpty(speechObjectName)
			|| string.IsNullOrEmpty(speechBundleName))
			yield break;

		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru"
			&& DLCContentManager.Instance.currentLanguagePostfix != "ru")
		{
			speechObjectName = speechObjectName + "_" 
				+ DLCContentManager.Instance.currentLanguagePostfix;
		}

		yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, objectToLoad => {
			giveFiveSound = objectToLoad;
		}));


		speechObjectName = bookSoundName;

		if (string.IsNullOrEmpty(speechObjectName)
			|| string.IsNullOrEmpty(speechBundleName))
			yield break;

		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru"
			&& DLCContentManager.Instance.currentLanguagePostfix != "ru")
		{
			speechObjectName = speechObjectName + "_" 
				+ DLCContentManager.Instance.currentLanguagePostfix;
		}

		yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, objectToLoad => {
			bookSound = objectToLoad;
		}));


		speechObjectName = tellSoundName;

		if (string.IsNullOrEmpty(speechObjectName)
			|| string.IsNullOrEmpty(speechBundleName))
			yield break;

		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru"
			&& DLCContentManager.Instance.currentLanguagePostfix != "ru")
		{
			speechObjectName = speechObjectName + "_" 
				+ DLCContentManager.Instance.currentLanguagePostfix;
		}

		yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, objectToLoad => {
			tellSound = objectToLoad;
		}));


		speechObjectName = konturSoundName;

		if (string.IsNullOrEmpty(speechObjectName)
			|| string.IsNullOrEmpty(speechBundleName))
			yield break;

		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru"
			&& DLCContentManager.Instance.currentLanguagePostfix != "ru")
		{
			speechObjectName = speechObjectName + "_" 
				+ DLCContentManager.Instance.currentLanguagePostfix;
		}

		yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, objectToLoad => {
			konturSound = objectToLoad;
		}));


		speechObjectName = helpSoundName;

		if (string.IsNullOrEmpty(speechObjectName)
			|| string.IsNullOrEmpty(speechBundleName))
			yield break;

		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru"
			&& DLCContentManager.Instance.currentLanguagePostfix != "ru")
		{
			speechObjectName = speechObjectName + "_" 
				+ DLCContentManager.Instance.currentLanguagePostfix;
		}

		yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, objectToLoad => {
			helpSound = objectToLoad;
		}));


		speechObjectName = dontworrySoundName;

		if (string.IsNullOrEmpty(speechObjectName)
			|| string.IsNullOrEmpty(speechBundleName))
			yield break;

		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru"
			&& DLCContentManager.Instance.currentLanguagePostfix != "ru")
		{
			speechObjectName = speechObjectName + "_" 
				+ DLCContentManager.Instance.currentLanguagePostfix;
		}

		yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, objectToLoad => {
			dontworrySound = objectToLoad;
		}));


		speechObjectName = nextSoundName;

		if (string.IsNullOrEmpty(speechObjectName)
			|| string.IsNullOrEmpty(speechBundleName))
			yield break;

		if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru"
			&& DLCContentManager.Instance.currentLanguagePostfix != "ru")
		{
			speechObjectName = speechObjectName + "_" 
				+ DLCContentManager.Instance.currentLanguagePostfix;
		}

		yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, objectToLoad => {
			nextSound = objectToLoad;
		}));
	}

	public override void Update()
	{
		base.Update();

		// Clearing the clip once playback ends keeps OnTrackingFoundAction from replaying a
		// finished line when the page comes back into view.
		// While the page is lost (animator off) the clip is only paused.
		if (audioSourceForPandaVoice
			&& !audioSourceForPandaVoice.isPlaying && animatorHero.enabled)
		{
			audioSourceForPandaVoice.clip = null;
		}

		// Starting by name lets StopCoroutine("PlayDay") stop it. PlayDay clears playDay before
		// its first yield, in this same frame, so the next Update does not start a second copy.
		// Because playDay is re-armed after each 8-second wait, the prompt repeats about every 8
		// seconds until playSound is cleared.
		if (playSound && playDay)
		{
			StartCoroutine("PlayDay");
		}   
	}

	public override void OnTrackingFoundAction()
	{
		// Same arena creation as in Start, for the case where no arena exists yet when tracking is
		// found.
		if (animatorArena == null)
		{
			GameObject newUI = Instantiate(ComponentGetter.Instance.arenaAnimator.gameObject);
			animatorArena = newUI.GetComponent<Animator>();
			animatorArena.enabled = true;
			arenaObjects = newUI.transform.GetChild(0).gameObject;

			newUI.transform.parent = transform;
			newUI.transform.localPosition = new Vector3(0f, 0f, 0f);
			animatorArena.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}

		base.OnTrackingFoundAction();

		arenaObjects.SetActive(true);
		animatorHero.enabled = true;
		animatorBook.enabled = true;
		animatorArena.enabled = true;

		if(!mainThemeSource)
		{
			mainThemeSource = ComponentGetter.Instance.bookMainThemeSource;
		}

		if(mainThemeSource)
		{
			mainThemeSource.Play();
		}

		// Only a line left paused by OnTrackingLostAction is played again here.
		if((audioSourceForPandaVoice!=null)&&(audioSourceForPandaVoice.clip!=null))
		{
			audioSourceForPandaVoice.Play();
		} 

		// A StopCoroutine during PlayDay's 8-second wait leaves playDay false; resetting it here
		// lets Update launch the prompt again while playSound is still set.
		playDay = true;
	}



	public override void OnTrackingLostAction()
	{
		if (animatorArena == null)
		{
			GameObject newUI = Instantiate(ComponentGetter.Instance.arenaAnimator.gameObject);
			animatorArena = newUI.GetComponent<Animator>();
			animatorArena.enabled = true;
			arenaObjects = newUI.transform.GetChild(0).gameObject;

			newUI.transform.parent = transform;
			newUI.transform.localPosition = new Vector3(0f, 0f, 0f);
			animatorArena.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}

		base.OnTrackingLostAction();

		// With the animators disabled, the hero, book and arena freeze in place while the page is
		// away.
		arenaObjects.SetActive(false);
		animatorHero.enabled = false;
		animatorBook.enabled = false;
		animatorArena.enabled = false;
		// A pending prompt waits for the page; tracking found re-arms it.
		StopCoroutine("PlayDay");

		if(!mainThemeSource)
		{
			mainThemeSource = ComponentGetter.Instance.bookMainThemeSource;
		}

		if(mainThemeSource)
		{
			mainThemeSource.Pause();
		}

		// Only a clip that is actually playing is paused; a finished or unset line is left alone.
		if ((audioSourceForPandaVoice!=null) && (audioSourceForPandaVoice.clip != null))
		{
			if(audioSourceForPandaVoice.isPlaying)
			{
				audioSourceForPandaVoice.Pause();
			}
		}
	}

	/// <summary>
	/// Replaces whatever line is playing on the voice source. Because the lip-sync reads this
	/// source, the mouth follows the new clip.
	/// </summary>
	void PlayAudioWithMouth(AudioClip audioClipToPlay)
	{  
		audioSourceForPandaVoice.clip = audioClipToPlay;
		audioSourceForPandaVoice.Play();
	}

	/// <summary>
	/// Fires the arena animator's Close trigger; GoAgain fires Open. An arena must exist, which
	/// Start creates if none is assigned.
	/// </summary>
	public void CloseShater()
	{
		animatorArena.SetTrigger("Close");
	}

	public void PlayHi()
	{
		PlayAudioWithMouth(hiSound);
	}
	public void PlayGood()
	{
		PlayAudioWithMouth(goodSound);
	} 
	public void PlayWow()
	{
		PlayAudioWithMouth(wowSound);
	}

	/// <summary>
	/// Waits 8 seconds and then speaks the give-five line, with playDay false for the whole wait.
	/// Stopping the coroutine mid-wait skips both the line and the reset of playDay.
	/// </summary>
	IEnumerator PlayDay()
	{
		playDay = false;
		yield return new WaitForSeconds(8);
		PlayAudioWithMouth(giveFiveSound);
		playDay = true;
	}

	/// <summary>
	/// Shows the stick with the short magic effect; GoAgain hides it again.
	/// </summary>
	public void MagicStickOn()
	{	
		mgcStick.SetActive (true);
		audioSourceForEffect.clip = shortMagicSound;
		audioSourceForEffect.Play();
	}

	/// <summary>
	/// Shows the book with the same short effect; BookOff and GoAgain hide it.
	/// </summary>
	public void BookOn()
	{
		book.SetActive(true);
		audioSourceForEffect.clip = shortMagicSound;	
		audioSourceForEffect.Play();
	}
	public void PlayBook()
	{
		PlayAudioWithMouth(bookSound);
	}
	public void PlayTell()
	{
		PlayAudioWithMouth(tellSound);
	}
	public void PlayKontur()
	{
		PlayAudioWithMouth(konturSound);
	}
	public void PlayHelp()
	{
		PlayAudioWithMouth(helpSound);
	}
	public void PlayWorry()
	{
		PlayAudioWithMouth(dontworrySound);
	}
	public void PlayNext()
	{
		PlayAudioWithMouth(nextSound);
	}
	/// <summary>
	/// Sets openBook1 on the book animator and plays the page effect; bookFirstPage records that
	/// the first page is open.
	/// </summary>
	public void OpenFirst()
	{
		animatorBook.SetBool("openBook1",true);
		audioSourceForEffect.clip = bookMagicSound;	
		audioSourceForEffect.Play();
		bookFirstPage = true;
	}

	/// <summary>
	/// Moves the page flags from the first page to the second.
	/// </summary>
	public void OpenNext()
	{
		animatorBook.SetBool("openBook2",true);
		audioSourceForEffect.clip = bookMagicSound;	
		audioSourceForEffect.Play();
		bookFirstPage = false;
		bookSecondPage = true;
	}
		
	public void PlayMagicLong()
	{
		audioSourceForEffect.clip = longMagicSound;	
		audioSourceForEffect.Play();
	}
	public void BookOff()
	{
		book.SetActive(false);
	}
		
	public void GoRight()
	{
	}

	/// <summary>
	/// Shows the high-five button and sets playSound, so the next Update starts the repeating
	/// give-five prompt.
	/// </summary>
	public void PandaHandOn()
	{
		btnFive.SetActive(true);
		playSound = true;
	}

	/// <summary>
	/// Plays the five animation and holds it with fiveBool until GoAgain clears it. Stopping the
	/// voice and clearing its clip silences a pending or playing prompt. StopAllCoroutines ends the
	/// PlayDay wait and any other coroutine this component started, such as a LoadContentFromBundle
	/// still in progress. playDay may then stay false until GoAgain or a tracking-found event
	/// resets it.
	/// </summary>
	public void GoFive()
	{
		animatorHero.SetTrigger("five");
		animatorHero.SetBool("fiveBool",true);
		btnFive.SetActive(false);



		playSound = false;
		audioSourceForPandaVoice.Stop();
		audioSourceForPandaVoice.clip = null;
		StopAllCoroutines();   
	}
	/// <summary>
	/// Returns the scene to its starting state. It fires the restart triggers on the hero and the
	/// book, reopens the arena, hides the props and the five button, and silences both the voice
	/// source and the lip-sync.
	/// </summary>
	public void GoAgain()
	{
		animatorHero.SetBool("fiveBool",false);
		animatorBook.SetTrigger("start");
		animatorHero.SetTrigger("start");
		animatorHero.SetTrigger("startWalk");

		animatorArena.SetTrigger("Open");

		bookFirstPage = false;
		bookSecondPage = false;
		audioSourceForPandaVoice.Stop();
		salsaComponent.Stop();
		audioSourceForPandaVoice.clip = null;
		mgcStick.SetActive (false);
		book.SetActive(false);
		btnFive.SetActive(false);

		// playDay true with playSound false leaves the prompt armed but idle until PandaHandOn; a
		// prompt still waiting is stopped so it does not speak after the reset.
		StopCoroutine("PlayDay");
		playDay = true;
		playSound = false;
	
	} 
}
