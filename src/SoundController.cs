/*
 * Plays one speech clip with tap-to-toggle play and pause, lowering the global AudioListener
 * volume to 0.1 while it plays. The speech source ignores listener volume, so only other sounds
 * are lowered; StopSpeech, PauseSpeech and Update restore the effect volume from
 * CustomPlayerSettings. isPlayed tracks whether speech is audible.
 */
using UnityEngine;

public class SoundController : Singleton<SoundController> {

	public AudioClip speechSound;
	
	private AudioSource audioSource;
	public GameObject speechButton;

	public bool isPlayed = false;
	private bool isPaused = false;
	
	void Start () {
		audioSource = GetComponent<AudioSource>();
		audioSource.volume = Singleton<CustomPlayerSettings>.Instance.speechVolume;
		audioSource.ignoreListenerVolume = true;

		speechButton.SetActive(false);
		AudioListener.volume = Singleton<CustomPlayerSettings>.Instance.effectVolume;
	}
	
	/// <summary>
	/// Does nothing without a clip; a tap while isPlayed is set pauses instead of playing.
	/// </summary>
	public void PlaySpeech(){
		if(speechSound){
			audioSource.clip = speechSound;
			if(!isPlayed){
				AudioListener.volume = 0.1f;
				if(isPaused){
					audioSource.Play();
					isPaused = false;
				}else{
					audioSource.Play();
				}
				isPlayed = true;
			}else{
				PauseSpeech();
			}
		}
	}

	public void StopSpeech(){
		if(audioSource)
			audioSource.Stop();
		AudioListener.volume = Singleton<CustomPlayerSettings>.Instance.effectVolume;
		isPlayed = false;
		isPaused = false;
	}
	
	public void PauseSpeech(){
		isPaused = true;
		isPlayed = false;
		AudioListener.volume = Singleton<CustomPlayerSettings>.Instance.effectVolume;
		audioSource.Pause();
	}

	void Update(){
		// Restores the effect volume once the clip ends on its own; the next tap plays it again.
		if(!audioSource.isPlaying && isPlayed){
			AudioListener.volume = Singleton<CustomPlayerSettings>.Instance.effectVolume;
			isPlayed = false;
		}
	}

}
