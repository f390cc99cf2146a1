using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu scene's download objects, set in the scene, for DLCInitialization and DLCContentManager.
/// </summary>
public class DLCComponentGetter : Singleton<DLCComponentGetter> {
	public GameObject fileErrorObject;
	public Slider sliderForSceneLoadingProgress;
	public Text labelForSceneLoadingProgress;
}
