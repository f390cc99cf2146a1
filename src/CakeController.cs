/*
 * Runs the cake page. Candles, the particle systems named "flame", burn while the page is tracked.
 * StartParty plays the first clip and, after two seconds, swaps the flames for the other particle
 * systems and sets every TriggerParticlesTimer to shoot. CancelParty and a newly found target both
 * restore the flame-only state. The block flag keeps repeated StartParty calls from queuing extra
 * coroutines. LoadContentFromBundle loads a localized speech clip from the current DLC bundle and
 * shows the speech button only if a clip arrives.
 */
using System.Collections;
using UnityEngine;

public class CakeController : BaseSceneController
{
	public ParticleSystem[] particlesArray;
	public ParticleSystem.Particle[] particle;
	public TriggerParticlesTimer[] timerScript;
	public AudioClip[] audioSource;
	public GameObject btnStart;
	public GameObject btnCancel;
	private bool block;
	private AudioSource audioControl;
	public GenderType pageGenderType = GenderType.eUniversal;

	public override IEnumerator LoadContentFromBundle()
	{
		// Loads only while no clip is held and the object is active, so a clip loaded once is
		// reused.
		if (!speechClip && gameObject.activeSelf)
		{
			string speechBundleName = DLCContentManager.Instance.currentSpeechBundle;
			if (string.IsNullOrEmpty(speechClipName) || string.IsNullOrEmpty(speechBundleName))
			{
				yield break;
			}
			string speechObjectName = speechClipName;
			// The language postfix is added unless either the language code or the postfix is
			// "ru"; for example, "cake" with postfix "en" becomes "cake_en".
			if (I2.Loc.LocalizationManager.CurrentLanguageCode != "ru" && DLCContentManager.Instance.currentLanguagePostfix != "ru")
			{
				speechObjectName = speechObjectName + "_" + DLCContentManager.Instance.currentLanguagePostfix;
			}
			// Hebrew adds a gender suffix; eUniversal and any other value leave the name
			// unchanged.
			if (I2.Loc.LocalizationManager.CurrentLanguageCode == "he")
			{
				switch (pageGenderType)
				{
				case GenderType.eMale:
					speechObjectName += "_man";
					break;
				case GenderType.eFemale:
					speechObjectName += "_women";
					break;
				}
			}
			Debug.LogWarning("[LoadContentFromBundle] Speech bundle: " + speechBundleName + ". AudioClip: " + speechObjectName);
			// Waits for the load to finish; if the callback never assigns a clip, speechClip stays
			// null and the button is hidden below.
			yield return StartCoroutine(DLCContentManager.Instance.LoadObjectFromBundle(speechBundleName, speechObjectName, delegate(AudioClip objectToLoad)
			{
				speechClip = objectToLoad;
			}));
			Debug.Log("Loading complete");
			if (speechClip)
			{
				SoundController.Instance.speechSound = speechClip;
				SoundController.Instance.speechButton.SetActive(true);
			}
			else
			{
				SoundController.Instance.speechButton.SetActive(false);
			}
		}
	}

	public override void OnTrackingFoundAction()
	{
		base.OnTrackingFoundAction();
		// The particle systems are collected again, inactive ones included, each time the target
		// is found.
		particlesArray = GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < particlesArray.Length; i++)
		{
			if (particlesArray[i].name == "flame")
			{
				particlesArray[i].Play();
			}
			else
			{
				particlesArray[i].Stop();
			}
		}
		for (int j = 0; j < timerScript.Length; j++)
		{
			// Clearing the timers undoes any shooting left over from an earlier party.
			timerScript[j].shot = false;
		}
		block = false;
		btnStart.SetActive(true);
		btnCancel.SetActive(false);
	}

	public override void OnTrackingLostAction()
	{
		base.OnTrackingLostAction();
		for (int i = 0; i < particlesArray.Length; i++)
		{
			particlesArray[i].Stop();
		}
		// Stops a pending PartyOn so the fireworks cannot start while the target is out of view,
		// and the song with it.
		StopAllCoroutines();
		audioControl.Stop();
	}

	private void Start()
	{
		audioControl = GetComponent<AudioSource>();
	}

	public void StartParty()
	{
		btnStart.SetActive(false);
		btnCancel.SetActive(true);
		// The buttons switch on every call, but the coroutine and song start only once until
		// CancelParty or a found target clears block.
		if (!block)
		{
			StartCoroutine(PartyOn());
			block = true;
			audioControl.clip = audioSource[0];
			// The song plays at the user's effect volume.
			audioControl.volume = CustomPlayerSettings.Instance.effectVolume;
			audioControl.Play();
		}
	}

	public void CancelParty()
	{
		btnStart.SetActive(true);
		btnCancel.SetActive(false);
		StopAllCoroutines();
		for (int i = 0; i < particlesArray.Length; i++)
		{
			if (particlesArray[i].name == "flame")
			{
				particlesArray[i].Play();
			}
			else
			{
				particlesArray[i].Stop();
			}
		}
		for (int j = 0; j < timerScript.Length; j++)
		{
			timerScript[j].shot = false;
		}
		block = false;
		audioControl.Stop();
	}

	private IEnumerator PartyOn()
	{
		// The two-second delay lets the song start before the candles go out and the fireworks
		// begin.
		yield return new WaitForSeconds(2f);
		for (int i = 0; i < particlesArray.Length; i++)
		{
			if (particlesArray[i].name == "flame")
			{
				particlesArray[i].Stop();
			}
			else
			{
				particlesArray[i].Play();
			}
		}
		for (int j = 0; j < timerScript.Length; j++)
		{
			timerScript[j].shot = true;
		}
	}
}
