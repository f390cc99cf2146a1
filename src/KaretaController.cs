/*
 * Runs a horse-and-carriage scene with day/night lighting and two speeds. After the base bundle
 * load, LoadContentFromBundle fetches the slow and fast narration clips from the current speech
 * bundle. GoSlow and GoFast later play those clips on this object's AudioSource. GoFast doubles
 * both animators' speed and raises the pitch of the separately assigned audioSource, and GoSlow
 * restores them. Day and night modes toggle night-only objects, the shadow, the scene light colour
 * and an _Intensity value on the first two materialObj renderers. Losing tracking always returns
 * to day.
 */
using System.Collections;
using UnityEngine;

public class KaretaController : BaseSceneController
{
    public Animator animHorse;
    public Animator animKareta;
    public AudioSource audioSource;

    public GameObject[] objectsForNight;

    public GameObject[] materialObj;

    private Color color;

    private AudioClip fastClip;
    private AudioClip slowClip;

    public string fastClipName;
    public string slowClipName;

    private Light dirLight;


    public GameObject btnDay;
    public GameObject btnNight;
    public GameObject btnFast;
    public GameObject btnSlow;
    public GameObject shadowObj;

    void Start()
    {
        dirLight = Singleton<ComponentGetter>.Instance.sceneLight;
        // A dim grey at 92 of 255 per channel, applied to the scene light in SetNightMode.
        color = new Color32(92, 92, 92, 0);
        btnDay.SetActive(false);
        btnNight.SetActive(true);
        btnFast.SetActive(true);
        btnSlow.SetActive(false);

        shadowObj.SetActive(true);
    }

    public override IEnumerator LoadContentFromBundle()
    {
        // Waits for the base content to finish loading before adding the speech clips.
        yield return StartCoroutine(base.LoadContentFromBundle());

        string speechBundleName = Singleton<DLCContentManager>.Instance.currentSpeechBundle;
        string speechObjectName = string.Empty;

        speechObjectName = slowClipName;
        // A missing clip name or no current speech bundle ends the coroutine here, which also
        // skips loading the fast clip.
        if ((string.IsNullOrEmpty(speechObjectName)) || (string.IsNullOrEmpty(speechBundleName)))
            yield break;

        // The postfix is added only when neither the localization code nor the postfix is ru. For
        // example, name clipA with postfix en loads clipA_en, while a ru code or postfix keeps
        // clipA.
        if ((I2.Loc.LocalizationManager.CurrentLanguageCode != "ru") && (Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru"))
            speechObjectName += "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;

        // The loader hands back its result through the callback, which stores the clip for GoSlow.
        yield return
            StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName,
                speechObjectName, objectToLoad => { slowClip = objectToLoad; }));

        speechObjectName = fastClipName;
        if ((string.IsNullOrEmpty(speechObjectName)) || (string.IsNullOrEmpty(speechBundleName)))
            yield break;

        if ((I2.Loc.LocalizationManager.CurrentLanguageCode != "ru") && (Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru"))
            speechObjectName += "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;

        yield return
            StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName,
                speechObjectName, objectToLoad => { fastClip = objectToLoad; }));
    }

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();
        SetDayMode();
    }

    public override void OnObjectDestroy()
    {
        base.OnObjectDestroy();
    }

    public void GoFast()
    {
        // Both animators run at double speed, and the separate audioSource's pitch rises by a
        // fifth. GoSlow sets all three back to 1.
        animHorse.speed = 2;
        animKareta.speed = 2;
        audioSource.pitch = 1.2f;
        btnFast.SetActive(false);
        btnSlow.SetActive(true);

        // Playback goes through this object's own AudioSource, which may differ from the
        // audioSource field. The clip is null if loading ended before reaching it.
        GetComponent<AudioSource>().clip = fastClip;
        GetComponent<AudioSource>().Play();
    }

    public void GoSlow()
    {
        animHorse.speed = 1;
        animKareta.speed = 1;
        audioSource.pitch = 1f;
        btnFast.SetActive(true);
        btnSlow.SetActive(false);

        GetComponent<AudioSource>().clip = slowClip;
        GetComponent<AudioSource>().Play();

    }

    /// <summary>
    /// SetDayMode is called on tracking loss as well as by the button, so the scene always
    /// reappears in daylight.
    /// </summary>
    public void SetDayMode()
    {
        foreach (var obj in objectsForNight)
        {
            obj.SetActive(false);
        }
        btnDay.SetActive(false);
        btnNight.SetActive(true);
        shadowObj.SetActive(true);

        if (dirLight)
        {
            dirLight.color = Color.white;
        }
        // _Intensity is 0 for day and 0.6 for night on materialObj entries 0 and 1, so the array
        // needs at least two renderers.
        materialObj[0].GetComponent<MeshRenderer>().material.SetFloat("_Intensity", 0);
        materialObj[1].GetComponent<MeshRenderer>().material.SetFloat("_Intensity", 0);
    }

    public void SetNightMode()
    {
        foreach (var obj in objectsForNight)
        {
            obj.SetActive(true);
        }
        shadowObj.SetActive(false);
        btnDay.SetActive(true);
        btnNight.SetActive(false);

        if (dirLight)
        {
            dirLight.color = color;
        }

        materialObj[0].GetComponent<MeshRenderer>().material.SetFloat("_Intensity", 0.6f);
        materialObj[1].GetComponent<MeshRenderer>().material.SetFloat("_Intensity", 0.6f);
    }
}
