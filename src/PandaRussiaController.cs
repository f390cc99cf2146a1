/*
 * Runs a talking character scene whose speech clips come from a downloaded bundle and play through
 * a shared voice source that Salsa3D reads to move the mouth. LoadContentFromBundle fills the
 * speech clips in a fixed order. Public methods play lines and magic sounds, show the stick and
 * book, turn pages, push the stars and offer a high five. Update keeps page flags on the book
 * animator, repeats the high-five prompt while it waits, and calls GoAgain when the about clip
 * ends. Tracking loss pauses animators, voice and prompt, and tracking found resumes them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CrazyMinnow.SALSA;

public class PandaRussiaController : BaseSceneController
{
    /// <summary>
    /// Effect and exclamation clips are set on the component; unlike the speech clips they are not
    /// loaded from the bundle.
    /// </summary>
    public AudioClip shortMagicSound;
    public AudioClip bookMagicSound;
    public AudioClip longMagicSound;
    public AudioClip wowSound;

    /// <summary>
    /// Base names of speech clips in the bundle; for languages other than ru, "_" and the language
    /// postfix are appended before loading.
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
    public string aboutName;

    /// <summary>
    /// Filled by LoadContentFromBundle; a clip whose load is skipped stays null, and its Play
    /// method then hands null to the voice source.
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
    /// Lip sync component on this object; Start points it at the shared voice source.
    /// </summary>
    Salsa3D salsaComponent;

    /// <summary>
    /// The effect source is this object's own AudioSource, while the voice source comes from
    /// ComponentGetter and carries all speech, so stopping or clearing it cuts speech and mouth
    /// movement together.
    /// </summary>
    private AudioSource audioSourceForEffect;
    private AudioSource audioSourceForPandaVoice;

    public GameObject mgcStick;
    public GameObject book;
    public Animator animBook;
    public GameObject[] starObj;

    public GameObject btnFive;
    public ParticleSystem sparklesSys;

    private Animator anim;
    private bool first;

    private float timeMain;
    private float timeBook;
    private int nameMain;
    private int nameBook;

    /// <summary>
    /// Star local positions taken in Start and put back by GoAgain, matched to starObj by index.
    /// </summary>
    Vector3[] startPos;
    /// <summary>
    /// False while a PlayDay coroutine is waiting, so Update runs only one at a time.
    /// </summary>
    bool playDay = true;

    AudioClip audioAbout;
    /// <summary>
    /// Set by GoTalk; Update watches it to reset the scene when the about clip finishes.
    /// </summary>
    bool goAbout;

    /// <summary>
    /// Page states written to animBook on each frame the book is active, so the animator holds them
    /// again after the book object is turned back on.
    /// </summary>
    bool bookFirstPage;
    bool bookSecondPage;

    /// <summary>
    /// True while the high-five button is up; together with playDay it makes Update keep the prompt
    /// repeating.
    /// </summary>
    bool playSound;

    /// <summary>
    /// Wires the shared voice source into Salsa3D, hides stick and book and records star positions;
    /// GoAgain reads startPos, so it needs Start to have run first.
    /// </summary>
    void Start()
    {
        audioSourceForPandaVoice = Singleton<ComponentGetter>.Instance.pandaVoice;
        salsaComponent = GetComponent<Salsa3D>();
        salsaComponent.audioSrc = audioSourceForPandaVoice;
        audioSourceForEffect = GetComponent<AudioSource>();

        anim = GetComponent<Animator>();
        mgcStick.SetActive(false);
        book.SetActive(false);
        playDay = true;
        startPos = new Vector3[starObj.Length];
        for (int i = 0; i < starObj.Length; i++)
        {
            startPos[i] = new Vector3(starObj[i].transform.localPosition.x, starObj[i].transform.localPosition.y, starObj[i].transform.localPosition.z);
        }
        anim.SetBool("fiveBool", false);
    }

    /// <summary>
    /// Loads each speech clip in turn, waiting for each load before the next starts. An empty
    /// bundle name or base name ends the coroutine there, so that clip and all later ones stay
    /// unloaded; an empty konturSoundName, for example, leaves konturSound, helpSound,
    /// dontworrySound, nextSound and audioAbout null.
    /// </summary>
    public override IEnumerator LoadContentFromBundle()
    {
        yield return StartCoroutine(base.LoadContentFromBundle());

        string speechBundleName = Singleton<DLCContentManager>.Instance.currentSpeechBundle;
        string speechObjectName = string.Empty;

        speechObjectName = hiSoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
            yield break;

        // The postfix is added only when both the I2 language code and the manager's postfix
        // differ from "ru"; with postfix "en", a base name "hi" becomes "hi_en".
        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
            speechObjectName = speechObjectName + "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;

        // The callback stores the loaded clip; the outer yield waits for the load, so the field is
        // set before the next clip begins.
        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, (objectToLoad) =>
        {
            hiSound = objectToLoad;
        }));

        speechObjectName = goodSoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
            yield break;

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
            speechObjectName = speechObjectName + "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, (objectToLoad) =>
        {
            goodSound = objectToLoad;
        }));

        speechObjectName = giveFiveSoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
            yield break;

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
            speechObjectName = speechObjectName + "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, (objectToLoad) =>
        {
            giveFiveSound = objectToLoad;
        }));

        speechObjectName = bookSoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
            yield break;

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
            speechObjectName = speechObjectName + "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, (objectToLoad) =>
        {
            bookSound = objectToLoad;
        }));

        speechObjectName = tellSoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
            yield break;

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
            speechObjectName = speechObjectName + "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, (objectToLoad) =>
        {
            tellSound = objectToLoad;
        }));

        speechObjectName = konturSoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
            yield break;

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
            speechObjectName = speechObjectName + "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, (objectToLoad) =>
        {
            konturSound = objectToLoad;
        }));

        speechObjectName = helpSoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
            yield break;

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
            speechObjectName = speechObjectName + "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, (objectToLoad) =>
        {
            helpSound = objectToLoad;
        }));

        speechObjectName = dontworrySoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
            yield break;

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
            speechObjectName = speechObjectName + "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, (objectToLoad) =>
        {
            dontworrySound = objectToLoad;
        }));

        speechObjectName = nextSoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
            yield break;

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
            speechObjectName = speechObjectName + "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, (objectToLoad) =>
        {
            nextSound = objectToLoad;
        }));

        speechObjectName = aboutName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
            yield break;

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
            speechObjectName = speechObjectName + "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, (objectToLoad) =>
        {
            audioAbout = objectToLoad;
        }));
    }

    /// <summary>
    /// Every speech line goes through here. Swapping the clip on the shared source is what Salsa3D
    /// follows, and a new line cuts off any line still playing.
    /// </summary>
    private void PlayAudioWithMouth(AudioClip audioClipToPlay)
    {
        audioSourceForPandaVoice.clip = audioClipToPlay;
        audioSourceForPandaVoice.Play();
    }

    public override void Update()
    {
        base.Update();

        // When the about clip ends on its own, the scene resets. A clip paused by tracking loss also
        // reads as not playing, so nothing is checked while the page is lost (animator off).
        if (goAbout && anim.enabled)
        {
            // The clip is checked as well, so the reset comes only from the end of the about clip
            // and not from another line that replaced it.
            if (!audioSourceForPandaVoice.isPlaying && audioSourceForPandaVoice.clip == audioAbout)
            {
                goAbout = false;
                GoAgain();
            }
        }

        // Once speech ends, the clip is cleared so tracking found does not replay a finished line.
        // It is skipped while tracking is lost, because a paused source also reads as not playing.
        if (salsaComponent.audioSrc && !salsaComponent.audioSrc.isPlaying && anim.enabled)
        {
            salsaComponent.audioSrc.clip = null;
        }

        if (book.activeSelf)
        {
            animBook.SetBool("openBook1", bookFirstPage);
            animBook.SetBool("openBook2", bookSecondPage);
        }

        // Starts a new PlayDay as soon as the last one ends, so giveFiveSound repeats about every
        // 8 seconds until playSound is cleared. It is started by name so that
        // StopCoroutine("PlayDay") can end it.
        if (playSound && playDay)
        {
            StartCoroutine("PlayDay");
        }
    }

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();

        // The sparkle burst runs only on the first found; StopSparkles ends it one second later.
        if (!first)
        {
            sparklesSys.Play();
            StartCoroutine(StopSparkles());
            first = true;
        }
        // Update clears finished clips, so this brings back only a line that tracking loss
        // interrupted.
        if (audioSourceForPandaVoice != null && audioSourceForPandaVoice.clip != null)
        {
            audioSourceForPandaVoice.Play();
        }
        if (anim)
        {
            anim.enabled = true;
        }
        if (animBook)
        {
            animBook.enabled = true;
        }
        // A PlayDay stopped during its wait never resets playDay, so without this the prompt would
        // not repeat.
        playDay = true;

        // The about clip is resumed explicitly, though Play on the line above already goes on with
        // a paused clip where it was.
        if (audioSourceForPandaVoice.clip == audioAbout)
        {
            audioSourceForPandaVoice.UnPause();
        }
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();

        anim.enabled = false;
        animBook.enabled = false;
        // A pending prompt waits for the page; tracking found re-arms it.
        StopCoroutine("PlayDay");
        if (audioSourceForPandaVoice != null && audioSourceForPandaVoice.clip != null && audioSourceForPandaVoice.isPlaying)
        {
            audioSourceForPandaVoice.Pause();
        }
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
    /// Waits 8 seconds and then says giveFiveSound; while it waits, playDay stays false.
    /// </summary>
    IEnumerator PlayDay()
    {
        playDay = false;
        yield return new WaitForSeconds(8f);
        PlayAudioWithMouth(giveFiveSound);
        playDay = true;
    }

    public void MagicStickOn()
    {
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
    /// Sets the bool at once and records it in bookFirstPage, so Update keeps holding it.
    /// </summary>
    public void OpenFirst()
    {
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
        // Dropping the first-page flag makes Update set openBook1 false on the next frame, while
        // openBook2 stays true.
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

    /// <summary>
    /// Clears each star's velocity and pushes it with force (150, 50, 150) at a point offset by
    /// (+200, +50, -100) from the star, so it also spins. Each star in starObj needs a Rigidbody.
    /// </summary>
    public void GoRight()
    {
        for (int i = 0; i < starObj.Length; i++)
        {
            starObj[i].GetComponent<Rigidbody>().velocity = Vector3.zero;
            starObj[i].GetComponent<Rigidbody>().AddForceAtPosition(new Vector3(150, 50, 150), new Vector3(starObj[i].transform.position.x + 200, starObj[i].transform.position.y + 50, starObj[i].transform.position.z - 100));
        }
    }

    public void PandaHandOn()
    {
        // Shows the high-five button and starts the repeated prompt through Update.
        btnFive.SetActive(true);
        playSound = true;
    }

    /// <summary>
    /// Sends the five trigger and fiveBool to the animator, hides the button and ends the prompt.
    /// The voice is stopped and emptied so tracking found does not replay it, and StopAllCoroutines
    /// also ends a pending PlayDay.
    /// </summary>
    public void GoFive()
    {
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
        yield return new WaitForSeconds(1f);
        sparklesSys.Stop();
    }

    /// <summary>
    /// Puts the scene back to its start. The animators take the start trigger, speech and lip sync
    /// stop, sparkles burst, stars go back to startPos with no motion, and the page flags, stick,
    /// book, button and prompt flags reset. StopAllCoroutines runs before StopSparkles is started,
    /// so the new sparkle timer survives.
    /// </summary>
    public void GoAgain()
    {
        anim.SetBool("fiveBool", false);
        anim.SetTrigger("start");
        if (animBook.isInitialized)
        {
            animBook.SetTrigger("start");
        }

        audioSourceForPandaVoice.Stop();
        salsaComponent.Stop();
        audioSourceForPandaVoice.clip = null;

        sparklesSys.Play();
        StopAllCoroutines();
        StartCoroutine(StopSparkles());
        for (int i = 0; i < starObj.Length; i++)
        {
            starObj[i].transform.localPosition = startPos[i];
            // The push from GoRight is taken off too, so the stars stay where they are put.
            starObj[i].GetComponent<Rigidbody>().velocity = Vector3.zero;
            starObj[i].GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        }
        bookFirstPage = false;
        bookSecondPage = false;
        mgcStick.SetActive(false);
        book.SetActive(false);
        btnFive.SetActive(false);
        playDay = true;
        playSound = false;

    }

    /// <summary>
    /// Plays the about line instead of the high five. It stops coroutines, clears fiveBool and the
    /// page flags, and sets goAbout, so Update calls GoAgain when audioAbout ends while the page is
    /// tracked. It hides the same objects as GoAgain, but the stars are left where they are.
    /// </summary>
    public void GoTalk()
    {
        anim.SetBool("fiveBool", false);
        StopAllCoroutines();
        StartCoroutine(StopSparkles());
        bookFirstPage = false;
        bookSecondPage = false;

        audioSourceForPandaVoice.clip = audioAbout;
        audioSourceForPandaVoice.Play();
        goAbout = true;
        anim.SetTrigger("talk");
        mgcStick.SetActive(false);
        book.SetActive(false);
        btnFive.SetActive(false);
        playDay = true;
        playSound = false;
    }

}
