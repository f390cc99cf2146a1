/*
 * Controls a page's tracking markers, taken from the children that are active at Start.
 * SetLostTime reactivates every marker and gives it the same prevLostTime. PageWasFound switches
 * off every marker except foundedMarker, which callers set beforehand. Start must have run before
 * either method.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.UI;



using DG.Tweening;
using Vuforia;

public class PageMarkersLostTimeHolder : MonoBehaviour {

    TargetBehaviour[] pageMarkers;
    public bool isPageNowFound = false;
    public TargetBehaviour foundedMarker;

	void Start () {
        // Inactive children are skipped here, so a marker that is inactive at Start is never
        // handled by this class.
        pageMarkers = GetComponentsInChildren<TargetBehaviour>(false);
	}

    public void SetLostTime(float aLostTime)
    {
        for (int i = 0; i < pageMarkers.Length; i++)
        {
            if (pageMarkers[i])
            {
                if (!pageMarkers[i].gameObject.activeSelf)
                {
                    pageMarkers[i].gameObject.SetActive(true);
                }
                pageMarkers[i].prevLostTime = aLostTime;
            }   
        }
    }

    public void PageWasFound()
    {
        for (int i = 0; i < pageMarkers.Length; i++)
        {
            // Any marker other than foundedMarker is deactivated; when foundedMarker is null all
            // of them are. A destroyed marker is skipped.
            if (pageMarkers[i] && pageMarkers[i] != foundedMarker)
            {
                pageMarkers[i].gameObject.SetActive(false);
            }
        }
    }
}
