/*
 * Runs a tracked page where a panda talks, shows a magic stick and a book, pushes a set of stars
 * and asks for a high five. LoadContentFromBundle fills the speech clips from the current speech
 * bundle, and each Play method sends one clip through the panda voice source that Start also hands
 * to the Salsa3D component. Update mirrors the book page flags into the book animator and, while
 * playSound is set, keeps starting the PlayDay prompt again. Tracking found and lost switch the
 * animators on and off and resume or pause the voice, and GoAgain puts the scene back to its Start
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using I2.Loc;
using CrazyMinnow.SALSA;

public class PandaController : BaseSceneController 
{
    #region Serialized fields
    /// <summary>
    /// shortMagicSound, bookMagicSound and longMagicSound play on this object's own AudioSource,
    /// while wowSound goes through the voice source in PlayWow.
    /// </summary>
    public AudioClip shortMagicSound;
    public AudioClip bookMagicSound;
    public AudioClip longMagicSound;
    public AudioClip wowSound;

    /// <summary>
    /// Base object names inside the speech bundle. LoadContentFromBundle adds language and gender
    /// suffixes before loading, and an empty name stops loading at that clip.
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
    #endregion Serialized fields

    #region Private fields
    /// <summary>
    /// Filled only by LoadContentFromBundle. A clip stays null if the load stopped before reaching
    /// it.
    /// </summary>
    private AudioClip hiSound;
    private AudioClip goodSound;
    private AudioClip giveFiveSound;
    private AudioClip bookSound;
    private AudioClip tellSound;
    private AudioClip konturSound;
    private AudioClip helpSound;
    private AudioClip dontworrySound;
    private AudioClip nextSound;

    private Animator anim;
    /// <summary>
    /// Set on the first tracking found, so the entry sparkles play only once.
    /// </summary>
    private bool first = false;
    private float timeMain;
    private float timeBook;
    /// <summary>
    /// False while a PlayDay coroutine is waiting, which keeps Update from starting a second one.
    /// </summary>
    private bool playDay = true;
    private int nameMain;
    private int nameBook;
    /// <summary>
    /// Local start positions of starObj, in the same index order, used by GoAgain.
    /// </summary>
    private Vector3[] startPos;

    /// <summary>
    /// Page flags that Update writes into the book animator every frame the book is shown.
    /// </summary>
    private bool bookFirstPage = false;
    private bool bookSecondPage = false;
    /// <summary>
    /// Set by PandaHandOn and cleared by GoFive and GoAgain. While it is set, Update keeps the
    /// repeating high-five prompt going.
    /// </summary>
    private bool playSound;

    private AudioSource audioSourceForPandaVoice;
    private AudioSource audioSourceForEffect;

    private Salsa3D salsaComponent;
    #endregion Private fields

    #region Public fields    
    public GameObject mgcStick;
    public GameObject book;
    public Animator animBook;
    public GameObject[] starObj;
    public GenderType pageGenderType = GenderType.eUniversal;

    public GameObject btnFive;
    public ParticleSystem sparklesSys;
    #endregion Public fields

    #region MonoBehaviour functions Func
    void Start()
    {
        audioSourceForPandaVoice = ComponentGetter.Instance.pandaVoice;
        audioSourceForEffect = GetComponent<AudioSource>();
        salsaComponent = this.GetComponent<Salsa3D>();
        // Salsa3D must read the same source that PlayAudioWithMouth plays on, or speech would play
        // without mouth movement.
        salsaComponent.audioSrc = this.audioSourceForPandaVoice;

        anim = GetComponent<Animator>();
        anim.SetBool("fiveBool", false);
        mgcStick.SetActive(false);

        book.SetActive(false);
        playDay = true;

        // Captured once here. GoRight moves the stars with physics, and GoAgain restores these
        // positions by index.
        startPos = new Vector3[starObj.Length];
        for (int iterator = 0; iterator < starObj.Length; iterator++)
        {
            startPos[iterator] = new Vector3(starObj[iterator].transform.localPosition.x, starObj[iterator].transform.localPosition.y, starObj[iterator].transform.localPosition.z);
        }
    }

    /// <summary>
    /// Loads each speech clip in turn and waits for each load before building the next name. A name
    /// is the base name, then "_" plus the language postfix unless the current language code or
    /// that postfix is "ru", then a gender suffix that is set only for Hebrew. Example: with
    /// language "he", postfix "he" and eMale, a base name "hi" becomes "hi_he_man"; with eUniversal
    /// it stays "hi_he"; in Russian it is just "hi". If any base name or the bundle name is empty,
    /// the method stops there and every later clip stays null.
    /// </summary>
    public override IEnumerator LoadContentFromBundle()
    {
        yield return StartCoroutine(base.LoadContentFromBundle());

        string speechBundleName = DLCContentManager.Instance.currentSpeechBundle;
        string speechObjectName = string.Empty;
        string genderPostfix = string.Empty;
        // Only Hebrew gets a gender suffix. eUniversal and every other language leave it empty.
        if (LocalizationManager.CurrentLanguageCode == "he")
        {
            switch(pageGenderType)
            {
                case GenderType.eMale:
                    genderPostfix = "_man";
                    break;
                case GenderType.eFemale:
                    genderPostfix = "_women";
                    break;
            }
        }
        speechObjectName = hiSoundName;
        // An empty name or bundle ends the whole load, not just this clip.
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }
        if (LocalizationManager.CurrentLanguageCode != "ru"
         && DLCContentManager.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + DLCContentManager.Instance.currentLanguagePostfix;
        }
        speechObjectName += genderPostfix;

        Debug.LogWarning("Object name: " + speechObjectName + ". Bubdle: " + speechBundleName);
        // The callback stores the loaded clip in its field once the load coroutine finishes.
        yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName,
                                                                objectToLoad => { hiSound = objectToLoad; }));
        // Good
        speechObjectName = goodSoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }
        if (LocalizationManager.CurrentLanguageCode != "ru"
         && DLCContentManager.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + DLCContentManager.Instance.currentLanguagePostfix;
        }
        speechObjectName += genderPostfix;
        yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName,
                                                            objectToLoad => { goodSound = objectToLoad; }));
        // Give five
        speechObjectName = giveFiveSoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }
        if (LocalizationManager.CurrentLanguageCode != "ru"
         && DLCContentManager.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + DLCContentManager.Instance.currentLanguagePostfix;
        }
        speechObjectName += genderPostfix;
        yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName,
                                                            objectToLoad => { giveFiveSound = objectToLoad; }));
        // Book
        speechObjectName = bookSoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }
        if (LocalizationManager.CurrentLanguageCode != "ru"
         && DLCContentManager.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + DLCContentManager.Instance.currentLanguagePostfix;
        }
        speechObjectName += genderPostfix;
        yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName,
                                                            objectToLoad => { bookSound = objectToLoad; }));
        // Tell
        speechObjectName = tellSoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }
        if (LocalizationManager.CurrentLanguageCode != "ru"
         && DLCContentManager.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + DLCContentManager.Instance.currentLanguagePostfix;
        }
        speechObjectName += genderPostfix;
        yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName,
                                                            objectToLoad => { tellSound = objectToLoad; }));
        // Kontur
        speechObjectName = konturSoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }
        if (LocalizationManager.CurrentLanguageCode != "ru"
         && DLCContentManager.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + DLCContentManager.Instance.currentLanguagePostfix;
        }
        speechObjectName += genderPostfix;
        yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName,
                                                            objectToLoad => { konturSound = objectToLoad; }));
        // Help
        speechObjectName = helpSoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }
        if (LocalizationManager.CurrentLanguageCode != "ru"
         && DLCContentManager.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + DLCContentManager.Instance.currentLanguagePostfix;
        }
        speechObjectName += genderPostfix;
        yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName,
                                                            objectToLoad => { helpSound = objectToLoad; }));
        // Dontworry
        speechObjectName = dontworrySoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }

        if (LocalizationManager.CurrentLanguageCode != "ru"
         && DLCContentManager.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + DLCContentManager.Instance.currentLanguagePostfix;
        }
        speechObjectName += genderPostfix;
        yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName,
                                                            objectToLoad => { dontworrySound = objectToLoad; }));
        // Next
        speechObjectName = nextSoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }
        if (LocalizationManager.CurrentLanguageCode != "ru"
         && DLCContentManager.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + DLCContentManager.Instance.currentLanguagePostfix;
        }
        speechObjectName += genderPostfix;
        yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName,
                                                            objectToLoad => { nextSound = objectToLoad; }));

        yield break;
    }

    /// <summary>
    /// Replaces whatever clip the voice source was playing. Mouth motion comes from Salsa3D reading
    /// this source.
    /// </summary>
    private void PlayAudioWithMouth(AudioClip audioClipToPlay)
    {
        audioSourceForPandaVoice.clip = audioClipToPlay;
        audioSourceForPandaVoice.Play();
    }

    public override void Update()
    {
        base.Update();
        // Clearing a finished clip stops OnTrackingFoundAction from replaying it, since that
        // method only resumes a clip that is still set. While the page is lost (animator off) the
        // clip is only paused.
        if (audioSourceForPandaVoice && !audioSourceForPandaVoice.isPlaying && anim.enabled)
        {
            audioSourceForPandaVoice.clip = null;
        }

        // The page flags are applied again each frame while the book is active. This keeps the
        // animator on the page set by OpenFirst, OpenNext or GoAgain, even after it has been
        // switched off and on again.
        if (book.activeSelf)
        {
            animBook.SetBool("openBook1", bookFirstPage);
            animBook.SetBool("openBook2", bookSecondPage);
        }

        // Started by name so that StopCoroutine("PlayDay") can stop it. PlayDay clears playDay at
        // once and sets it back after speaking, so the prompt repeats about every 8 seconds until
        // playSound is cleared.
        if (playSound && playDay)
        {
            StartCoroutine("PlayDay");
        }
    }
    #endregion MonoBehaviour functions Func

    #region Trackable Behaviours
    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();

        if (anim)
        {
            anim.enabled = true;
        }

        if (animBook)
        {
            animBook.enabled = true;
        }

        if (!first)
        {
            // Sparkles play for one second, and only on the first tracking found.
            sparklesSys.Play();
            StartCoroutine(StopSparkles());
            first = true;
        }

        // Resumes a clip paused by OnTrackingLostAction. A clip that had finished was already set
        // to null by Update.
        if(audioSourceForPandaVoice != null && audioSourceForPandaVoice.clip != null)
        {
            audioSourceForPandaVoice.Play();
        }

        // Re-arms the prompt, because a PlayDay stopped on tracking loss left playDay false.
        playDay = true;
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();

        // With the animator off, Update no longer clears the voice clip, so the paused clip
        // survives until tracking returns.
        anim.enabled = false;
        animBook.enabled = false;
        // A pending prompt waits for the page; tracking found re-arms it.
        StopCoroutine("PlayDay");

        if(audioSourceForPandaVoice != null && audioSourceForPandaVoice.clip != null)
        {
            // Pause rather than Stop keeps the playback position for resuming.
            audioSourceForPandaVoice.Pause();
        }
    }
    #endregion Trackable Behaviours

    #region Panda Methods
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

    IEnumerator PlayDay()
    {
        // Waits 8 seconds, then speaks the give-five line. If the coroutine is stopped during the
        // wait, the line is skipped and playDay stays false.
        playDay = false;
        yield return new WaitForSeconds(8f);
        PlayAudioWithMouth(giveFiveSound);
        playDay = true;
    }
    #endregion Panda Methods

    #region Magic Book Methods
    public void MagicStickOn()
    {
        // The short magic effect plays on the effect source, beside any voice line already
        // playing.
        mgcStick.SetActive(true);

        audioSourceForEffect.clip = shortMagicSound;
        audioSourceForEffect.Play();
    }

    public void BookOn()
    {
        book.SetActive(true);

        audioSourceForEffect.clip = shortMagicSound;
        audioSourceForEffect.Play();
    }

    public void BookOff()
    {
        book.SetActive(false);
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

    public void OpenFirst()
    {
        // The bool is also kept in bookFirstPage so that Update holds it on later frames.
        animBook.SetBool("openBook1", true);

        audioSourceForEffect.clip = bookMagicSound;
        audioSourceForEffect.Play();

        bookFirstPage = true;
    }

    public void OpenNext()
    {
        animBook.SetBool("openBook2", true);

        audioSourceForEffect.clip = bookMagicSound;
        audioSourceForEffect.Play();

        // Clearing bookFirstPage leaves only openBook2 true in the animator from the next Update
        // on.
        bookFirstPage = false;
        bookSecondPage = true;
    }

    public void PlayMagicLong()
    {
        audioSourceForEffect.clip = longMagicSound;
        audioSourceForEffect.Play();
    }

    public void GoRight()
    {
        for (int i = 0; i < starObj.Length; i++)
        {
            // Velocity is zeroed first so each push starts from rest. The force is applied at a
            // point offset from each star (+200, +50, -100 in world units), so the star spins as
            // well as moves. Each star needs a Rigidbody.
            starObj[i].GetComponent<Rigidbody>().velocity = Vector3.zero;
            starObj[i].GetComponent<Rigidbody>().AddForceAtPosition(new Vector3(150, 50, 150), new Vector3(starObj[i].transform.position.x + 200, starObj[i].transform.position.y + 50, starObj[i].transform.position.z - 100));
        }        
    }
    #endregion Magic Book Methods

    #region Other Methods
    // Five Methode
    public void PandaHandOn()
    {
        // Shows the high-five button and lets Update start the repeating prompt.
        btnFive.SetActive(true);
        playSound = true;
    }

    public void GoFive()
    {
        // Plays the high-five animation and silences the panda. StopAllCoroutines ends any waiting
        // PlayDay and StopSparkles on this component. playDay keeps its value until GoAgain or a
        // tracking found sets it true.
        anim.SetTrigger("five");
        anim.SetBool("fiveBool", true);
        btnFive.SetActive(false);
        playSound = false;
        audioSourceForPandaVoice.Stop();
        audioSourceForPandaVoice.clip = null;
        StopAllCoroutines();
    }

    IEnumerator StopSparkles()
    {
        // Lets the sparkles run for one second. It is started by the first tracking found and by
        // GoAgain.
        yield return new WaitForSeconds(1);
        sparklesSys.Stop();
    }

    public void GoAgain()
    {
        // Restarts both animations, stops voice and lip sync, puts the stars back, closes the book
        // pages, hides the stick, book and button, and disarms the prompt.
        anim.SetBool("fiveBool", false);
        anim.SetTrigger("start");

        // The book may be hidden at this point, so its trigger is set only when the book animator
        // has been initialized.
        if (animBook.isInitialized)
        {
            animBook.SetTrigger("start");
        }

        audioSourceForPandaVoice.Stop();
        salsaComponent.Stop();
        // The clip is cleared so the next tracking found has nothing to resume.
        audioSourceForPandaVoice.clip = null;
        sparklesSys.Play();
        StartCoroutine(StopSparkles());

        for (int i = 0; i < starObj.Length; i++)
        {
            starObj[i].transform.localPosition = startPos[i];
            // The push from GoRight is taken off too, so the stars stay where they are put.
            starObj[i].GetComponent<Rigidbody>().velocity = Vector3.zero;
            starObj[i].GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        }

        // Cleared so that Update writes closed pages into the book animator once the book is shown
        // again.
        bookFirstPage = false;
        bookSecondPage = false;

        mgcStick.SetActive(false);
        book.SetActive(false);
        btnFive.SetActive(false);
        // A prompt still waiting would otherwise speak after the reset.
        StopCoroutine("PlayDay");
        playDay = true;
        playSound = false;
    }
    #endregion Other Methods
}
