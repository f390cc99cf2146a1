/*
 * Starts or stops the object tracker obtained from the tracker manager, depending on the flag;
 * when no object tracker exists the call does nothing.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.UI;



using DG.Tweening;
using Vuforia;

public class TrackingActivator : MonoBehaviour {
	public void Enable(bool enable) {
		ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
		if ( objectTracker != null ) {
			if (enable) {
                objectTracker.Start();
            }
            else
            {
                objectTracker.Stop();
            }
		}
	}
}
