/*
 * Runs a panda scene on a tracked target. Speech clips are loaded from a DLC bundle for the
 * current language and played on a shared voice source that the Salsa3D component also reads.
 * Public methods called from outside sequence them. A magic stick, a two-page book and a set of
 * stars appear and move along the way. PandaHandOn shows a high-five button and arms a prompt that
 * repeats every eight seconds until GoFive. GoTalk plays the about clip, and when it ends Update
 * calls GoAgain, which puts every prop back and restarts the animation.
 */
using System.Collections;


using CrazyMinnow.SALSA;

using UnityEngine;

public class SantaPandaController : BaseSceneController
{
    /// <summary>
    /// Effect sounds, played on this object's own AudioSource rather than on the voice source.
    /// </summary>
    public AudioClip shortMagicSound,
                     bookMagicSound,
                     longMagicSound,
                     wowSound;

    /// <summary>
    /// Base object names of the speech clips inside the speech bundle. A language postfix may be
    /// appended when loading.
    /// </summary>
    public string hiSoundName,
                  goodSoundName,
                  giveFiveSoundName,
                  bookSoundName,
                  tellSoundName,
                  konturSoundName,
                  helpSoundName,
                  dontworrySoundName,
                  nextSoundName,
                  aboutName;

    /// <summary>
    /// Speech clips. LoadContentFromBundle replaces each one whose name it reaches; otherwise the
    /// assigned clip stays.
    /// </summary>
    public AudioClip hiSound,
                     goodSound,
                     giveFiveSound,
                     bookSound,
                     tellSound,
                     konturSound,
                     helpSound,
                     dontworrySound,
                     nextSound;

    private Salsa3D salsaComponent;

    private AudioSource audioSourceForEffect;
    /// <summary>
    /// Taken from the ComponentGetter singleton in Start and shared with Salsa3D. Every speech
    /// method writes to it, so Start must run before any of them.
    /// </summary>
    private AudioSource audioSourceForPandaVoice;

    public GameObject mgcStick;
    public GameObject book;
    public Animator animBook;
    public GameObject[] starObj;

    public GameObject btnFive;

    public ParticleSystem sparklesSys;

    private Animator anim;

    /// <summary>
    /// Set on the first tracking, so the sparkle burst plays only once.
    /// </summary>
    private bool first;
    private float timeMain;
    private float timeBook;

    /// <summary>
    /// Guards PlayDay so at most one prompt wait is pending; PlayDay clears it while waiting.
    /// </summary>
    private bool playDay = true;
    private int nameMain;
    private int nameBook;

    /// <summary>
    /// Local positions of starObj captured in Start, at matching indices, and written back by
    /// GoAgain.
    /// </summary>
    private Vector3[] startPos;

    public AudioClip audioAbout;
    /// <summary>
    /// Set by GoTalk, so Update can reset the scene when the about clip finishes.
    /// </summary>
    private bool goAbout;

    /// <summary>
    /// Page state that Update writes into the book animator while the book is shown.
    /// </summary>
    private bool bookFirstPage,
                 bookSecondPage;

    /// <summary>
    /// Set by PandaHandOn. While it is true, Update keeps re-arming the give-five prompt.
    /// </summary>
    private bool playSound;

    void Start()
    {
        // The voice source comes from the singleton, and the Salsa3D component reads the same
        // source that PlayAudioWithMouth plays on.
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
            // Copies each star's local position so GoAgain can undo the pushes from GoRight.
            startPos[i] = new Vector3(starObj[i].transform.localPosition.x, starObj[i].transform.localPosition.y, starObj[i].transform.localPosition.z);
        }

        anim.SetBool("fiveBool", false);
    }

    public override IEnumerator LoadContentFromBundle()
    {
        // The base class load finishes first. Then the nine speech clips load one after another in
        // a fixed order.
        yield return StartCoroutine(base.LoadContentFromBundle());

        string speechBundleName = Singleton<DLCContentManager>.Instance.currentSpeechBundle;
        string speechObjectName = string.Empty;

        speechObjectName = hiSoundName;

        // An empty clip name or speech bundle ends the whole load here, so this clip and all later
        // ones keep their assigned values. The same check repeats before each clip.
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }

        // The postfix is appended only when neither the localization language code nor the DLC
        // postfix is "ru". With postfix "en", a name "x" is requested as "x_en"; under "ru" the
        // bare name is used.
        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;
        }

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
            speechBundleName,
            speechObjectName,
            (objectToLoad) =>
            {
                // The callback stores the loaded clip in the matching field. The next name is
                // built only after this load has finished.
                hiSound = objectToLoad;
            }));

        speechObjectName = goodSoundName;

        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;
        }

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
            speechBundleName,
            speechObjectName,
            (objectToLoad) =>
            {
                goodSound = objectToLoad;
            }));

        speechObjectName = giveFiveSoundName;

        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;
        }

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
            speechBundleName,
            speechObjectName,
            (objectToLoad) =>
            {
                giveFiveSound = objectToLoad;
            }));

        speechObjectName = bookSoundName;

        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;
        }

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
            speechBundleName,
            speechObjectName,
            (objectToLoad) =>
            {
                bookSound = objectToLoad;
            }));

        speechObjectName = tellSoundName;

        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;
        }

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
            speechBundleName,
            speechObjectName,
            (objectToLoad) =>
            {
                tellSound = objectToLoad;
            }));

        speechObjectName = konturSoundName;

        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;
        }

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
            speechBundleName,
            speechObjectName,
            (objectToLoad) =>
            {
                konturSound = objectToLoad;
            }));

        speechObjectName = helpSoundName;

        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;
        }

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
            speechBundleName,
            speechObjectName,
            (objectToLoad) =>
            {
                helpSound = objectToLoad;
            }));

        speechObjectName = dontworrySoundName;

        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;
        }

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
            speechBundleName,
            speechObjectName,
            (objectToLoad) =>
            {
                dontworrySound = objectToLoad;
            }));

        speechObjectName = nextSoundName;

        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }

        if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;
        }

        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(
            speechBundleName,
            speechObjectName,
            (objectToLoad) =>
            {
                // wowSound and audioAbout are not loaded here and keep their assigned clips.
                nextSound = objectToLoad;
            }));
    }

    private void PlayAudioWithMouth(AudioClip audioClipToPlay)
    {
        // Setting a new clip and playing it cuts off any line still playing on the voice source.
        audioSourceForPandaVoice.clip = audioClipToPlay;
        audioSourceForPandaVoice.Play();
    }

    public override void Update()
    {
        base.Update();

        // When the "about" clip ends naturally, the scene resets. The clip check keeps the reset
        // from firing after another line has replaced the clip; while the page is lost (animator
        // off) the clip is only paused.
        if (goAbout && anim.enabled)
        {
            if (!audioSourceForPandaVoice.isPlaying && audioSourceForPandaVoice.clip == audioAbout)
            {
                goAbout = false;
                GoAgain();
            }
        }

        // Order matters here. If this ran before the about check, the finished clip would already
        // be null, clip == audioAbout would be false, and the reset would never fire. While the
        // page is tracked, a finished clip is dropped so tracking found does not play it again.
        if (salsaComponent.audioSrc && !salsaComponent.audioSrc.isPlaying && anim.enabled)
        {
            salsaComponent.audioSrc.clip = null;
        }

        if (book.activeSelf)
        {
            // The flags set by OpenFirst and OpenNext are written every frame, so the pages stay
            // as recorded while the book is shown.
            animBook.SetBool("openBook1", bookFirstPage);
            animBook.SetBool("openBook2", bookSecondPage);
        }

        if (playSound)
        {
            // PlayDay clears playDay at once, waits 8 seconds, plays giveFiveSound and sets
            // playDay again, so the prompt repeats about every 8 seconds while playSound holds. It
            // is started by name so that StopCoroutine("PlayDay") can stop it.
            if (playDay)
            {
                StartCoroutine("PlayDay");
            }
        }
    }

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();

        // Sparkles play for one second on the first tracking only.
        if (!first)
        {
            sparklesSys.Play();
            StartCoroutine(StopSparkles());

            first = true;
        }

        // Plays a kept voice clip again. Clips that finished while the page was tracked were
        // already cleared by Update.
        if(audioSourceForPandaVoice != null && audioSourceForPandaVoice.clip != null)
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

        playDay = true;

        // The about clip is unpaused as well, so the GoTalk line can reach its end and trigger
        // GoAgain.
        if(audioAbout && audioSourceForPandaVoice && audioSourceForPandaVoice.clip == audioAbout)
        {
            audioSourceForPandaVoice.UnPause();
        }

        Singleton<ComponentGetter>.Instance.sceneLight.enabled = true;
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();
        anim.enabled = false;
        animBook.enabled = false;
        // A pending prompt waits for the page; tracking found re-arms it.
        StopCoroutine("PlayDay");

        // Only a playing clip is paused. The clip stays on the source so tracking found can play
        // it and the about check still matches.
        if(audioSourceForPandaVoice != null && audioSourceForPandaVoice.clip != null && audioSourceForPandaVoice.isPlaying)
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
    /// Timed high-five prompt; Update re-arms it through playDay.
    /// </summary>
    IEnumerator PlayDay()
    {
        playDay = false;
        yield return new WaitForSeconds(8.0f);
        PlayAudioWithMouth(giveFiveSound);
        playDay = true;
    }
    /// <summary>
    /// Shows the stick and plays the short magic effect on the effect source.
    /// </summary>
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
    /// Opens the first page now and records it, so Update keeps it open.
    /// </summary>
    public void OpenFirst()
    {
        animBook.SetBool("openBook1", true);
        audioSourceForEffect.clip = bookMagicSound;
        audioSourceForEffect.Play();
        bookFirstPage = true;
    }

    /// <summary>
    /// Moves to the second page. The first-page flag is cleared, so Update leaves only openBook2
    /// set.
    /// </summary>
    public void OpenNext()
    {
        animBook.SetBool("openBook2", true);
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

    /// <summary>
    /// Each star's velocity is zeroed first so repeated pushes do not add up. A force of (150, 50,
    /// 150) is then applied at a point offset by (200, 50, -100) from the star, which also sets it
    /// spinning.
    /// </summary>
    public void GoRight()
    {
        for (int i = 0; i < starObj.Length; i++)
        {
            starObj[i].GetComponent<Rigidbody>().velocity = Vector3.zero;
            starObj[i].GetComponent<Rigidbody>().AddForceAtPosition(new Vector3(150f, 50, 150f), new Vector3(starObj[i].transform.position.x + 200f, starObj[i].transform.position.y + 50f, starObj[i].transform.position.z - 100));
        }
    }

    /// <summary>
    /// Shows the high-five button and starts the repeating prompt through Update.
    /// </summary>
    public void PandaHandOn()
    {
        btnFive.SetActive(true);
        playSound = true;
    }

    /// <summary>
    /// Ends the prompt: the button hides and the voice stops with its clip cleared.
    /// StopAllCoroutines also cancels a waiting PlayDay and any StopSparkles.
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
        yield return new WaitForSeconds(1.0f);
        sparklesSys.Stop();
    }

    /// <summary>
    /// Puts the scene back to its start: animator triggers, voice and Salsa3D, sparkles, star
    /// positions, book pages, props and prompt flags.
    /// </summary>
    public void GoAgain()
    {
        anim.SetBool("fiveBool", false);
        anim.SetTrigger("start");
        if (animBook.isInitialized) //если модель книги присутствует на сцене - покажем, что она может повторить анимацию
        {
            animBook.SetTrigger("start");
        }
        audioSourceForPandaVoice.Stop();
        salsaComponent.Stop();
        audioSourceForPandaVoice.clip = null;
        sparklesSys.Play();
        // StopSparkles is started after StopAllCoroutines; started earlier, it would be cancelled
        // and the sparkles would keep playing.
        StopAllCoroutines();
        StartCoroutine(StopSparkles());
        for (int i = 0; i < starObj.Length; i++)
        {
            // startPos is indexed like starObj, so the star array must not change size after
            // Start.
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
    /// Switches to the about talk. Props, pages and prompt are reset much as in GoAgain, the about
    /// clip plays, and goAbout lets Update call GoAgain when it finishes.
    /// </summary>
    public void GoTalk()
    {
        anim.SetBool("fiveBool", false);
        StopAllCoroutines();
        StartCoroutine(StopSparkles());

        bookFirstPage = false;
        bookSecondPage = false;

        PlayAudioWithMouth(audioAbout);
        goAbout = true;
        anim.SetTrigger("talk");
        mgcStick.SetActive(false);
        book.SetActive(false);
        btnFive.SetActive(false);
        playDay = true;
        playSound = false;
    }
}
