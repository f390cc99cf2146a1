using UnityEngine;

/// <summary>
/// While enabled, walks its object along its splines one after another, each in duration seconds.
/// A spline is a Transform whose children are its points, walked in order.
/// </summary>
public class SplineWalker : MonoBehaviour {
	public Transform[] splines;
	public float duration = 5f;
	public bool lookForward = true;
	public float progress = 0f;
	public int currentSpline = 0;

	void Update () {
		if(splines == null || splines.Length == 0){
			return;
		}
		progress += Time.deltaTime / duration;
		if(progress >= 1f){
			progress -= 1f;
			currentSpline = (currentSpline + 1) % splines.Length;
		}
		Vector3 position = GetPoint(splines[currentSpline], progress);
		if(lookForward && position != transform.position){
			transform.LookAt(position);
		}
		transform.position = position;
	}

	private static Vector3 GetPoint(Transform spline, float t){
		int last = spline.childCount - 1;
		if(last <= 0){
			return last == 0 ? spline.GetChild(0).position : spline.position;
		}
		float scaled = Mathf.Clamp01(t) * last;
		int i = Mathf.Min(Mathf.FloorToInt(scaled), last - 1);
		return Vector3.Lerp(spline.GetChild(i).position, spline.GetChild(i + 1).position, scaled - i);
	}
}
