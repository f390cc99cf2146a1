/*
 * Per-target behaviour that shows a UI panel and picks a localized speech clip when tracking is
 * found, then hides both when tracking is lost. OnTrackingFoundAction moves the UI rect under the
 * shared main panel and hands SoundController a clip chosen by the current I2 language.
 * LoadContentFromBundle fetches a clip from a DLC bundle when none is assigned.
 * OnTrackingLostAction hides the UI and stops speech, and OnObjectDestroy destroys the UI object.
 * Whichever of these methods runs first fills UIObject from UIObjectRect.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BaseSceneController : MonoBehaviour
{
	public GameObject[] sceneObjectsToDisable;
	public RectTransform UIObjectRect;

	protected GameObject UIObject;

	public AudioClip speechClip;
    public AudioClip speechClipEn;
    public AudioClip speechClipHe;
    public AudioClip speechClipCZ;
    public AudioClip speechClipTR;
    public AudioClip speechClipARM;
    public AudioClip speechClipKK;

	public string speechClipName;
    string currentAudioLanguage = string.Empty;

    public virtual void OnTrackingFoundAction()
	{
        if (UIObjectRect)
		{
			// Reparents to the main panel and resets position, rotation, scale and size delta, so
			// the panel's own anchors decide its final size.
			UIObjectRect.SetParent(Singleton<ComponentGetter>.Instance.panelMain);
			UIObjectRect.localScale = new Vector3(1f,1f,1f);
			UIObjectRect.localPosition = new Vector3(0f,0f,0f);
			UIObjectRect.localRotation = Quaternion.identity;
            UIObjectRect.sizeDelta = new Vector2(0f, 0f);
			if(!UIObject)
			{
				UIObject = UIObjectRect.gameObject;
			}
			if(UIObject)
			{
				UIObject.SetActive(true);
			}
		}

		// Nothing here runs without a base clip, even when localized clips are assigned.
		if(speechClip)
		{
            // Russian always uses the base clip. Each other language uses its own clip only when
            // one is assigned; otherwise English is used, then the base clip.
            if (I2.Loc.LocalizationManager.CurrentLanguage == "Russian")
            {
                Singleton<SoundController>.Instance.speechSound = speechClip;
            }
            else if (I2.Loc.LocalizationManager.CurrentLanguage == "Hebrew" && speechClipHe != null)
            {
                Singleton<SoundController>.Instance.speechSound = speechClipHe;
            }
            else if (I2.Loc.LocalizationManager.CurrentLanguage == "Czech" && speechClipCZ != null)
            {
                Singleton<SoundController>.Instance.speechSound = speechClipCZ;
            }
            else if (I2.Loc.LocalizationManager.CurrentLanguage == "Turkish" && speechClipTR != null)
            {
                Singleton<SoundController>.Instance.speechSound = speechClipTR;
            }
            else if (I2.Loc.LocalizationManager.CurrentLanguage == "Armenian" && speechClipARM != null)
            {
                Singleton<SoundController>.Instance.speechSound = speechClipARM;
            }
            else if (I2.Loc.LocalizationManager.CurrentLanguage == "Kazakh" && speechClipKK != null)
            {
                Singleton<SoundController>.Instance.speechSound = speechClipKK;
            }
            else if (speechClipEn != null)
            {
                Singleton<SoundController>.Instance.speechSound = speechClipEn;
            }
            else
            {
                Singleton<SoundController>.Instance.speechSound = speechClip;
            }
		
			Singleton<SoundController>.Instance.speechButton.SetActive(true);
            // Records the language this clip was chosen for.
            currentAudioLanguage = I2.Loc.LocalizationManager.CurrentLanguage;
        }
	}

	public virtual IEnumerator LoadContentFromBundle()
	{
		// Runs only when no clip is assigned and this object is active. It stops early when there
		// is no clip name or no current speech bundle.
		if(!speechClip && gameObject.activeSelf) 
        {
			string speechBundleName = Singleton<DLCContentManager>.Instance.currentSpeechBundle;
			if(string.IsNullOrEmpty(speechClipName) || string.IsNullOrEmpty(speechBundleName)) yield break;

			string speechObjectName = speechClipName;
            					// Appends the DLC language postfix unless either language is
            					// Russian; for example, the name "intro" with postfix "en" becomes
            					// "intro_en".
            					if(I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")
            						speechObjectName = speechObjectName + "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;
            
			                        // The callback stores the loaded clip, so speechClip is
			                        // checked only after the coroutine has finished.
			                        yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip> (speechBundleName, speechObjectName, delegate(AudioClip objectToLoad) 
            {
				speechClip = objectToLoad;
			}));

            if (speechClip)
            {
                Singleton<SoundController>.Instance.speechSound = speechClip;
                Singleton<SoundController>.Instance.speechButton.SetActive(true);
            }
            else
            {
                // Hides the speech button when the bundle produced no clip.
                Singleton<SoundController>.Instance.speechButton.SetActive(false);
            }
        }
	}

	public virtual void OnTrackingLostAction()
	{
		if(!UIObject && UIObjectRect)
		{
			UIObject = UIObjectRect.gameObject;
		}
		if(UIObject)
		{
			UIObject.SetActive(false);
		}

		if(Singleton<SoundController>.Instance != null)
		{
			// Any MissingReferenceException from the controller or its button is logged here
			// rather than propagated.
			try{
				Singleton<SoundController>.Instance.StopSpeech();
				Singleton<SoundController>.Instance.speechButton.SetActive(false);

			}catch(MissingReferenceException){ Debug.Log("Sound Controller - null!"); }
		}
	}

	public virtual void OnObjectDestroy()
	{
		if(!UIObject && UIObjectRect)
		{
			UIObject = UIObjectRect.gameObject;
		}
		if(UIObject)
		{
			// Destroys the UI object even after it has been moved under the main panel.
			Destroy(UIObject);
		}
	}

    public virtual void Update()
    {}

}
