/*
 * Presents a butterfly life cycle either as an animation scene or as a narrated interactive run.
 * Interactive switches to the interactive scene, resets it to the first stage and starts
 * PlayStages. PlayStages plays three narrated stages with a particle burst between them, picking
 * each clip by the current I2 language. Animation and tracking loss stop the coroutine and return
 * to the animation scene. isInteractivePlaying blocks a second run while one is active. Update
 * shows the global speech button again once the last narration ends.
 */
using I2.Loc;
using System.Collections;
using UnityEngine;

public class buterflyController : BaseSceneController
{
    public GameObject boom;
    public GameObject gus;
    public GameObject kokon;
    public GameObject baboch;
    public GameObject intScene;
    public GameObject animScene;

    public AudioClip[] audioClip;
    public AudioClip[] audioClipEn;
    public AudioClip[] audioClipHe;
    public AudioClip[] audioClipCZ;
    public AudioClip[] audioClipTR;
    public AudioClip[] audioClipARM;
    public AudioClip[] audioClipKK;
    public AudioSource audioSource;
    private bool isInteractivePlaying;

    public GameObject btnInteractive;
    public GameObject btnCancel;


    private void Start()
    {
        btnInteractive.SetActive(true);
        btnCancel.SetActive(false);
    }

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();

        isInteractivePlaying = false;
        // Stops PlayStages mid-run, so the next Interactive starts again from the first stage.
        StopAllCoroutines();

        animScene.SetActive(true);
        intScene.SetActive(false);

        btnInteractive.SetActive(true);
        btnCancel.SetActive(false);
    }

    IEnumerator PlayStages()
    {
        // Russian and five other named languages use their own arrays. Any other language uses the
        // English clip when one is assigned, and otherwise falls back to audioClip, the array
        // Russian uses.
        if (LocalizationManager.CurrentLanguage == "Russian")
            audioSource.clip = audioClip[0];
        else if (LocalizationManager.CurrentLanguage == "Hebrew")
            audioSource.clip = audioClipHe[0];
        else if (LocalizationManager.CurrentLanguage == "Czech")
            audioSource.clip = audioClipCZ[0];
        else if (LocalizationManager.CurrentLanguage == "Turkish")
            audioSource.clip = audioClipTR[0];
        else if (LocalizationManager.CurrentLanguage == "Armenian")
            audioSource.clip = audioClipARM[0];
        else if (LocalizationManager.CurrentLanguage == "Kazakh")
            audioSource.clip = audioClipKK[0];
        else if (audioClipEn[0])
            audioSource.clip = audioClipEn[0];
        else
            audioSource.clip = audioClip[0];

        audioSource.Play();
        // Speech volume comes from the shared player settings and is applied again for each stage.
        audioSource.volume = Singleton<CustomPlayerSettings>.Instance.speechVolume;
        // Waits for the clip plus two seconds before the next stage. For example, a 6 s clip gives
        // an 8 s pause.
        yield return new WaitForSeconds(audioSource.clip.length + 2);


        gus.SetActive(false);
        // The burst runs for half a second before the cocoon appears, and it is stopped once the
        // next narration starts.
        boom.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(0.5f);
        kokon.SetActive(true);

        if (LocalizationManager.CurrentLanguage == "Russian")
            audioSource.clip = audioClip[1];
        else if (LocalizationManager.CurrentLanguage == "Hebrew")
            audioSource.clip = audioClipHe[1];
        else if (LocalizationManager.CurrentLanguage == "Czech")
            audioSource.clip = audioClipCZ[1];
        else if (LocalizationManager.CurrentLanguage == "Turkish")
            audioSource.clip = audioClipTR[1];
        else if (LocalizationManager.CurrentLanguage == "Armenian")
            audioSource.clip = audioClipARM[1];
        else if (LocalizationManager.CurrentLanguage == "Kazakh")
            audioSource.clip = audioClipKK[1];
        else if (audioClipEn[1])
            audioSource.clip = audioClipEn[1];
        else
            audioSource.clip = audioClip[1];

        audioSource.volume = Singleton<CustomPlayerSettings>.Instance.speechVolume;
        audioSource.Play();
        boom.GetComponent<ParticleSystem>().Stop();

        yield return new WaitForSeconds(audioSource.clip.length + 2);


        // The second transition repeats the first: the cocoon is hidden, a burst plays, and the
        // butterfly appears after half a second.
        kokon.SetActive(false);
        boom.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(0.5f);
        baboch.SetActive(true);

        if (LocalizationManager.CurrentLanguage == "Russian")
            audioSource.clip = audioClip[2];
        else if (LocalizationManager.CurrentLanguage == "Hebrew")
            audioSource.clip = audioClipHe[2];
        else if (LocalizationManager.CurrentLanguage == "Czech")
            audioSource.clip = audioClipCZ[2];
        else if (LocalizationManager.CurrentLanguage == "Turkish")
            audioSource.clip = audioClipTR[2];
        else if (LocalizationManager.CurrentLanguage == "Armenian")
            audioSource.clip = audioClipARM[2];
        else if (LocalizationManager.CurrentLanguage == "Kazakh")
            audioSource.clip = audioClipKK[2];
        else if (audioClipEn[2])
            audioSource.clip = audioClipEn[2];
        else
            audioSource.clip = audioClip[2];

        audioSource.volume = Singleton<CustomPlayerSettings>.Instance.speechVolume;
        audioSource.Play();

        boom.GetComponent<ParticleSystem>().Stop();

        // The flag is cleared as soon as the last clip starts, not when it ends. Update waits for
        // the audio itself.
        isInteractivePlaying = false;

    }

    public void Interactive()
    {
        if (!isInteractivePlaying)
        {
            intScene.SetActive(true);
            animScene.SetActive(false);

            gus.SetActive(true);
            kokon.SetActive(false);
            baboch.SetActive(false);
            isInteractivePlaying = true;

            // The global narration is stopped and its button hidden so that it does not overlap
            // the stage narration.
            StartCoroutine(PlayStages());

            Singleton<SoundController>.Instance.StopSpeech();
            Singleton<SoundController>.Instance.speechButton.SetActive(false);

            btnInteractive.SetActive(false);
            btnCancel.SetActive(true);
        }
    }

    public void Animation()
    {
        btnInteractive.SetActive(true);
        btnCancel.SetActive(false);

        intScene.SetActive(false);
        animScene.SetActive(true);
        isInteractivePlaying = false;
        // Stops the stage sequence so that no later stage reappears in the animation scene.
        StopAllCoroutines();

        // The global speech button is restored here because Interactive hid it.
        Singleton<SoundController>.Instance.speechButton.SetActive(true);
    }

    public override void Update()
    {
        base.Update();

        // Shows the speech button again once the last stage clip has finished, in any language,
        // while the interactive run is still on screen (a lost page leaves it).
        if(intScene.activeSelf && baboch.activeSelf && !isInteractivePlaying)
        {
            if (!audioSource.isPlaying)
            {
                Singleton<SoundController>.Instance.speechButton.SetActive(true);
            }
        }
    }
}
