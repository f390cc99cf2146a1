/*
 * Plays the ball's sound once, on its first hit on an object whose name contains "wood"; clearing
 * isFirstTouch rearms it.
 */
using UnityEngine;

public class BallAudio : MonoBehaviour
{
	private AudioSource audioSrc;
	public bool isFirstTouch;

	private void Start ()
	{
		audioSrc = GetComponent<AudioSource> ();
	}

	private void OnCollisionEnter (Collision collision)
	{
		if (collision.gameObject.name.Contains ("wood") && !isFirstTouch) 
		{
			audioSrc.Play ();
			isFirstTouch = true;
		}
	}
}
