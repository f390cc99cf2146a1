/*
 * Plays an illustrated comic in sequence. After the base bundle load, LoadContentFromBundle
 * fetches one speech clip for each ComixContent entry, and Update then plays the clips one after
 * another, fading in each entry's image as its clip starts. Playback starts by itself once loading
 * is done and the first clip exists, and restartButton appears after the last part. Losing
 * tracking pauses the audio and sets isPaused, which stops Update from treating the paused source
 * as a finished clip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class ComixBehaviour : BaseSceneController
{

    [SerializeField]
    public ComixContent[] comixContentContainer;
    /// <summary>
    /// Index of the part now playing; -1 means none, so the first increment in Update selects entry
    /// 0.
    /// </summary>
    private int currentComixPart = -1;

    public GameObject restartButton;

    private AudioSource audioSrc;
    private bool isComixPlaying = false;

    private float timeToWaitClip;
    private float currentWaitTime;

    private bool isPaused = false;

    private bool isAudioContentLoaded = false;
    private bool isWasStartedByDefault = false;

    void Start()
    {
        audioSrc = GetComponent<AudioSource>();
        for (int i = 0; i < comixContentContainer.Length; i++)
        {
            // Alpha 0 hides every image until its part plays.
            comixContentContainer[i].imageMaterial.SetColor("_Color", new Color(1, 1, 1, 0));
        }
        restartButton.SetActive(false);
    }

    public override IEnumerator LoadContentFromBundle()
    {
        yield return StartCoroutine(base.LoadContentFromBundle());

        string speechBundleName = Singleton<DLCContentManager>.Instance.currentSpeechBundle;
        string speechObjectName = string.Empty;
        for (int i = 0; i < comixContentContainer.Length; i++)
        {
            speechObjectName = comixContentContainer[i].audioClipName;
            if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
            {
                continue;
            }
            else
            {
                // Russian uses the bare clip name, and other languages add the postfix, so clip
                // "page1" with postfix "de" becomes "page1_de".
                if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
                {
                    speechObjectName = speechObjectName + "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;
                }
            }

            // Each load finishes before the loop moves to the next entry, and the callback stores
            // the clip on the entry at the current index.
            yield return StartCoroutine(
                Singleton<DLCContentManager>.Instance.LoadObjectFromBundle
                <AudioClip>(
                    speechBundleName,
                    speechObjectName,
                    (objectToLoad) =>
                    {
                        comixContentContainer[i].audioContent = objectToLoad;
                    }
                )
            );
        }

        isAudioContentLoaded = true;
    }

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();
        if (audioSrc)
        {
            audioSrc.UnPause();
        }
        isPaused = false;
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();
        if (audioSrc)
        {
            audioSrc.Pause();
        }
        isPaused = true;
    }

    public void RestartComix()
    {
        currentComixPart = -1;
        for (int i = 0; i < comixContentContainer.Length; i++)
        {
            comixContentContainer[i].imageMaterial.SetColor("_Color", new Color(1, 1, 1, 0));
        }
        isComixPlaying = true;
        restartButton.SetActive(false);
    }

    public override void Update()
    {
        // A stopped source while the comic runs unpaused means the previous clip ended, so the
        // next part starts.
        if (!audioSrc.isPlaying && isComixPlaying && !isPaused)
        {
            currentComixPart++;
            if (currentComixPart < comixContentContainer.Length)
            {
                audioSrc.clip = comixContentContainer[currentComixPart].audioContent;
                audioSrc.Play();
                timeToWaitClip = audioSrc.clip.length;
                // DOTween fades the material's alpha to 1 over 2 seconds.
                comixContentContainer[currentComixPart].imageMaterial.DOFade(1, 2);
            }
            else
            {
                isComixPlaying = false;
                restartButton.SetActive(true);
            }
        }

        // This one-time automatic start waits until entry 0 actually has a loaded clip.
        if (isAudioContentLoaded && !isComixPlaying && !isWasStartedByDefault && comixContentContainer[0].audioContent)
        {
            isWasStartedByDefault = true;
            RestartComix();
        }
    }
}
