using UnityEngine;

/// <summary>
/// One part of a comic: its picture's material and its narration, loaded by name from the speech bundle.
/// </summary>
[System.Serializable]
public class ComixContent {
	public Material imageMaterial;
	public string audioClipName;
	public AudioClip audioContent;
}
