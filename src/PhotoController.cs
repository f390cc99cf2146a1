using System.Collections;
using UnityEngine;

/// <summary>
/// Takes a photo of the screen for sharing (the photo button).
/// </summary>
public class PhotoController : MonoBehaviour {
	public static Texture2D textureScreenShot;

	public void TakePhoto(){
		StartCoroutine(CaptureScreen());
	}

	private IEnumerator CaptureScreen(){
		// The frame is read once it is drawn.
		yield return new WaitForEndOfFrame();
		textureScreenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		textureScreenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		textureScreenShot.Apply();
	}
}
