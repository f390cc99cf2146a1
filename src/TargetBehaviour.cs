using System.Collections;
using UnityEngine;
using Vuforia;

/// <summary>
/// The handler on each page marker: hands the camera's found and lost events on to the page's
/// controller and scene, the scan line, the help and the other markers.
/// </summary>
public class TargetBehaviour : MonoBehaviour, ITrackableEventHandler
{
	/// <summary>
	/// Where the page is on screen: its four corners in normalized screen space (-1..1) and the
	/// angle between the page and the camera's view.
	/// </summary>
	public struct TargetPosInfo
	{
		public Vector2[] screenSpaceCorners;
		public float diffAngle;

		public static TargetPosInfo Default()
		{
			TargetPosInfo info = new TargetPosInfo();
			info.screenSpaceCorners = new Vector2[] { new Vector2(-2f, -2f), new Vector2(-2f, -2f), new Vector2(-2f, -2f), new Vector2(-2f, -2f) };
			info.diffAngle = 90f;
			return info;
		}
	}

	public CameraImageAccess cameraImageAccess;
	public TargetDetector targetDetector;
	/// <summary>
	/// A page is well placed when all its corners are on screen and its angle is under this.
	/// </summary>
	public float goodAngle = 45f;
	public bool isPreviewMode = false;
	[HideInInspector]
	public float prevLostTime = 0f;

	private TrackableBehaviour trackable;
	private BaseSceneController controller;
	private AbstractTargetScene targetScene;
	private bool isTracked = false;
	private bool isWaitingForScan = false;
	private bool isContentShown = false;
	private bool isContentLoaded = false;

	void Start()
	{
		trackable = GetComponent<TrackableBehaviour>();
		if (trackable)
			trackable.RegisterTrackableEventHandler(this);
		controller = GetComponentInChildren<BaseSceneController>(true);
		targetScene = GetComponentInChildren<AbstractTargetScene>(true);
		SetContentVisible(false);
	}

	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
	{
		if (newStatus == TrackableBehaviour.Status.DETECTED ||
			newStatus == TrackableBehaviour.Status.TRACKED ||
			newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
		{
			OnTrackingFound();
		}
		else if (isTracked)
		{
			OnTrackingLost();
		}
	}

	private void OnTrackingFound()
	{
		isTracked = true;
		// The page's content is loaded the first time the page is found.
		if (controller && !isContentLoaded)
		{
			isContentLoaded = true;
			MonoBehaviour runner = controller.isActiveAndEnabled ? (MonoBehaviour)controller : this;
			runner.StartCoroutine(controller.LoadContentFromBundle());
		}
		PageMarkersLostTimeHolder holder = GetComponentInParent<PageMarkersLostTimeHolder>();
		if (holder)
		{
			holder.foundedMarker = this;
			holder.isPageNowFound = true;
			holder.PageWasFound();
		}
		if (isContentShown)
		{
			// Still shown from preview mode: the page goes on where it was.
			SetCancelButton(false);
			return;
		}
		if (targetDetector)
			targetDetector.StopScanOnEnd();
		isWaitingForScan = true;
	}

	private void ShowContent()
	{
		isWaitingForScan = false;
		if (targetScene)
		{
			Vector2 pageSize = trackable is ImageTargetBehaviour ? ((ImageTargetBehaviour)trackable).GetSize() : Vector2.one;
			if (cameraImageAccess)
				targetScene.SetMainTexture(cameraImageAccess.GetTargetTexture(transform, pageSize));
			targetScene.Begin();
		}
		SetContentVisible(true);
		isContentShown = true;
		if (controller)
			controller.OnTrackingFoundAction();
	}

	private void OnTrackingLost()
	{
		isTracked = false;
		isWaitingForScan = false;
		if (isPreviewMode && isContentShown)
		{
			SetCancelButton(true);
			return;
		}
		HideContent();
	}

	private void HideContent()
	{
		if (isContentShown)
		{
			if (controller)
				controller.OnTrackingLostAction();
			if (targetScene)
				targetScene.Stop();
		}
		SetContentVisible(false);
		isContentShown = false;

		PageMarkersLostTimeHolder holder = GetComponentInParent<PageMarkersLostTimeHolder>();
		if (holder)
		{
			holder.isPageNowFound = false;
			holder.foundedMarker = null;
			holder.SetLostTime(Time.time);
		}
		if (targetDetector)
		{
			// The lost page's bounds are dropped, so the new scan puts no particles on its outline.
			targetDetector.SetTargetBounds(TargetPosInfo.Default(), false);
			targetDetector.StartScan();
		}
		if (HelpController.Instance)
			HelpController.Instance.ShowFirstStep();
	}

	/// <summary>
	/// Ends the preview: a page that is no longer seen is now hidden as a lost page is.
	/// </summary>
	public void CancelPreview()
	{
		isPreviewMode = false;
		SetCancelButton(false);
		if (!isTracked && isContentShown)
			HideContent();
	}

	private void SetCancelButton(bool isActive)
	{
		if (ComponentGetter.Instance && ComponentGetter.Instance.btnCancel)
			ComponentGetter.Instance.btnCancel.gameObject.SetActive(isActive);
	}

	void Update()
	{
		if (!isTracked)
			return;
		if (isWaitingForScan && (!targetDetector || targetDetector.IsScanEnded()))
			ShowContent();

		TargetPosInfo info = GetPosInfo();
		bool isGood = info.diffAngle < goodAngle;
		foreach (Vector2 corner in info.screenSpaceCorners)
			isGood &= Mathf.Abs(corner.x) <= 1f && Mathf.Abs(corner.y) <= 1f;
		if (targetDetector)
			targetDetector.SetTargetBounds(info, isGood);
		if (!isGood && HelpController.Instance)
			HelpController.Instance.ShowSecondStep();
	}

	/// <summary>
	/// The page lies in the marker's XZ plane, its longer side one unit long, as CameraImageAccess
	/// reads it.
	/// </summary>
	private TargetPosInfo GetPosInfo()
	{
		Camera cam = Camera.main;
		if (!cam)
			return TargetPosInfo.Default();
		Vector2 pageSize = trackable is ImageTargetBehaviour ? ((ImageTargetBehaviour)trackable).GetSize() : Vector2.one;
		float ratio = pageSize.x / pageSize.y;
		float halfX = 0.5f * Mathf.Min(1f, ratio);
		float halfZ = 0.5f * Mathf.Min(1f, 1f / ratio);
		Vector3[] localCorners = {
			new Vector3(-halfX, 0f, -halfZ), new Vector3(halfX, 0f, -halfZ),
			new Vector3(halfX, 0f, halfZ), new Vector3(-halfX, 0f, halfZ) };

		TargetPosInfo info = new TargetPosInfo();
		info.screenSpaceCorners = new Vector2[4];
		for (int i = 0; i < 4; i++)
		{
			Vector3 viewport = cam.WorldToViewportPoint(transform.TransformPoint(localCorners[i]));
			info.screenSpaceCorners[i] = new Vector2(viewport.x * 2f - 1f, viewport.y * 2f - 1f);
		}
		info.diffAngle = Vector3.Angle(transform.up, cam.transform.position - transform.position);
		return info;
	}

	/// <summary>
	/// Shows or hides the page's content as Vuforia's default handler does; the objects stay
	/// active.
	/// </summary>
	private void SetContentVisible(bool isVisible)
	{
		foreach (Renderer component in GetComponentsInChildren<Renderer>(true))
			component.enabled = isVisible;
		foreach (Collider component in GetComponentsInChildren<Collider>(true))
			component.enabled = isVisible;
		foreach (Canvas component in GetComponentsInChildren<Canvas>(true))
			component.enabled = isVisible;
	}

	void OnDestroy()
	{
		if (controller)
			controller.OnObjectDestroy();
		if (targetScene)
			targetScene.ClearMainTexture();
	}
}
