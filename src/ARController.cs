using UnityEngine;

/// <summary>
/// Switches the AR scene's tracking and camera, and the house walk-through's VR mode.
/// </summary>
public class ARController : Singleton<ARController> {
	public TrackingActivator trackingActivator;

	public void EnableTracking(bool enable){
		trackingActivator.Enable(enable);
	}

	public void EnableARCamera(bool enable){
		Singleton<ComponentGetter>.Instance.ARCamera.GetComponent<Camera>().enabled = enable;
	}

	/// <summary>
	/// In VR mode tracking and the camera feed are off, so the house stays where it is.
	/// </summary>
	public void EnableVRMode(bool enable){
		EnableTracking(!enable);
		EnableARCamera(!enable);
	}
}
