/// <summary>
/// The bundles a book loads: prefabs, scene and speech. Empty names mean the book has no such bundle.
/// </summary>
[System.Serializable]
public class BundlesToLoadParametres {
	public string prefabsBundleName = string.Empty;
	public string sceneBundleName = string.Empty;
	public string speechBundleName = string.Empty;
	public bool isSpeechDifferentBundle = false;
}
