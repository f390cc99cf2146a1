/*
 * Runs a second panda page with a colour cube. Start shows either the Hebrew cube set or the
 * default one, LoadContentFromBundle loads one greeting clip, and each tracking found puts a
 * language-specific texture on the shared cube material. Vzmah and Hi start their animations only
 * while block is false. Update clears block near the end of those states, so neither animation can
 * be restarted while it plays.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using I2.Loc;
using CrazyMinnow.SALSA;

public class PandaControllerSecond : BaseSceneController 
{
    #region Serialized fields
    private Salsa3D salsaComponent;

    /// <summary>
    /// A shared material asset, so a texture set here shows on every renderer that uses it.
    /// </summary>
    public Material cubeMat;

    public Texture texWhite;
    public Texture texWhite_En;
    public Texture texWhite_He;
    public Texture texWhite_CZ;
    public Texture texWhite_TUR;

    public AudioClip shortMagicSound;

    private AudioClip hiSound;
    public string hiSoundName;
    #endregion Serialized fields

    #region Private fields
    private Animator anim;
    private AudioSource audioSource;
    /// <summary>
    /// Set when Vzmah or Hi fires a trigger. Cleared by Update near the end of a state, and on
    /// tracking found.
    /// </summary>
    private bool block;
    #endregion Private fields

    public GameObject cubes;
    public GameObject cubes_Hebrew;

    #region MonoBehaviour functions
    void Start()
    {
        anim = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
        if (LocalizationManager.CurrentLanguageCode == "he")
        {
            cubes_Hebrew.SetActive(true);
            cubes.SetActive(false);
        }
        else
        {
            cubes.SetActive(true);
            cubes_Hebrew.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the same name rule as PandaController but with no gender suffix. The base name gets "_"
    /// and the language postfix unless the language code or the postfix is "ru". With an empty name
    /// or bundle, hiSound stays null.
    /// </summary>
    public override IEnumerator LoadContentFromBundle()
    {
        yield return StartCoroutine(base.LoadContentFromBundle());

        string speechBundleName = DLCContentManager.Instance.currentSpeechBundle;
        string speechObjectName = string.Empty;

        speechObjectName = hiSoundName;
        if (string.IsNullOrEmpty(speechObjectName) || string.IsNullOrEmpty(speechBundleName))
        {
            yield break;
        }
        if (LocalizationManager.CurrentLanguageCode != "ru"
         && DLCContentManager.Instance.currentLanguagePostfix != "ru")
        {
            speechObjectName += "_" + DLCContentManager.Instance.currentLanguagePostfix;
        }


        Debug.LogWarning("[LoadContentFromBundle] Speech bundle: " + speechBundleName + ". AudioClip: " + speechObjectName);
        yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, 
                                                                objectToLoad => { hiSound = objectToLoad; }));
        yield break;
    }
    #endregion MonoBehaviour functions

    #region Trackable Behaviours
    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();

        // "cs" and "tr" use their textures only when they are assigned, and otherwise fall through
        // to texWhite_En. "hy" also uses texWhite_TUR when that texture is assigned.
        if (LocalizationManager.CurrentLanguageCode == "ru")
        {
            cubeMat.SetTexture("_MainTex", texWhite);
        }
        else if (LocalizationManager.CurrentLanguageCode == "he")
        {
            cubeMat.SetTexture("_MainTex", texWhite_He);
        }
        else if (LocalizationManager.CurrentLanguageCode == "cs" && texWhite_CZ)
        {
            cubeMat.SetTexture("_MainTex", texWhite_CZ);
        }
        else if (LocalizationManager.CurrentLanguageCode == "tr" && texWhite_TUR)
        {
            cubeMat.SetTexture("_MainTex", texWhite_TUR);
        }
        else if (LocalizationManager.CurrentLanguageCode == "hy" && texWhite_TUR)
        {
            cubeMat.SetTexture("_MainTex", texWhite_TUR);
        }
        else
        {
            cubeMat.SetTexture("_MainTex", texWhite_En);
        }
        block = false;    
    }
    #endregion Trackable Behaviours

    public override void Update()
    {
        base.Update();

        // normalizedTime counts passes through the state, so a value above 0.95 means the last 5%
        // of the first pass. block is therefore cleared a little before the state ends.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Vzmah"))
        {
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.95f)
            {
                block = false;
            }
        }
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Privet"))
        {
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.95f)
            {
                block = false;
            }
        }
    }

    #region Panda Methods
    public void Vzmah()
    {
        if (!block)
        {
            anim.SetTrigger("vzmah");
            block = true;
        }
    }

    public void Magic()
    {
        // Copies the texture of the first colour-block material on RalsaroTargetScene, which must
        // sit on this same object.
        cubeMat.SetTexture("_MainTex", GetComponent<RalsaroTargetScene>().colBockMaterials[0].GetTexture("_MainTex"));
    }

    public void MagicSound()
    {        
        // PlayOneShot lets the effect overlap anything already playing on this source.
        audioSource.PlayOneShot(shortMagicSound);
    }

    public void Hi()
    {
        if (!block)
        {
            anim.SetTrigger("privet");
            block = true;
        }
    }

    public void SoundHi()
    {
        // Plays the greeting loaded from the bundle. hiSound is null if that load was skipped.
        audioSource.PlayOneShot(hiSound);
    }
    #endregion Panda Methods
}
