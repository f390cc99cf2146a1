/*
 * Moves a UI scan line down its parent in passes of oneScanTime seconds. On each frame it finds
 * where the line's height crosses the target's four screen corners, projects both ends onto the
 * world plane y = 0 and places pooled particles between them, tinted by whether the target
 * position is good. StartScan loops passes, StopScanOnEnd ends them after the current or next
 * pass, and IsScanEnded reports OFF. SetTargetBounds supplies the corners and the good flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TargetDetector: MonoBehaviour {
    [SerializeField]
    private GameObject scanLine;
    
    [SerializeField]
    private ObjectPool objectPool;
    
    [SerializeField]
    private float oneScanTime = 1.0f;

    [SerializeField]
    private Color badColor = Color.red;

    [SerializeField]
    private Color goodColor = Color.green;

    private RectTransform scanLineRectTransform;
    private RectTransform parentRectTransform;
	/// <summary>
	/// Set only when Awake finds the scan line, the pool and both RectTransforms; Update does
	/// nothing until then.
	/// </summary>
	private bool initialized = false;
    private TargetBehaviour.TargetPosInfo targetPosInfo = TargetBehaviour.TargetPosInfo.Default();

	/// <summary>
	/// NORMAL loops pass after pass; PARTIAL finishes the current pass and runs one more; LAST
	/// finishes the current pass and then turns OFF.
	/// </summary>
	private enum ScanState
    {
        OFF = 0,
        NORMAL = 1,
        PARTIAL = 2,
        LAST = 3
    }

    ScanState scanState = ScanState.OFF;
    /// <summary>
    /// Progress of the current pass, 0 at the top and 1 at the bottom.
    /// </summary>
    float currentPos = 0;

    bool goodTargetPosition = false;

	// Use this for initialization
	void Awake () {
        if (scanLine == null) {
			Debug.LogError ("Scan Line object does not setted up");
			return;
		}

        if (objectPool == null) {
			Debug.LogError ("Object Pool object does not setted up");
			return;
		}

		scanLineRectTransform = scanLine.GetComponent<RectTransform> ();

		if (scanLineRectTransform == null) {
			Debug.LogError ("Can not find RectTransform component of the Scan Line");
			return;
		}

        parentRectTransform = scanLineRectTransform.parent.GetComponent<RectTransform>();

        if (parentRectTransform == null)
        {
            Debug.LogError("Can not find RectTransform component of the parent of the Scan Line");
			return;
		}

		initialized = true;
	}

	void Start () {
	}

    /// <summary>
    /// Finds where the edge from one to two crosses height y, with t measured from one. For one =
    /// (0, 1), two = (0, -1) and y = 0, t is 0.5 and x is 0. t &lt; 1 leaves out the end point, so
    /// a shared corner counts once per pair of edges. Nearly horizontal edges are skipped.
    /// </summary>
    private bool IntersectWithLine(Vector2 one, Vector2 two, float y, ref float xout) {
		float dy = one.y - two.y;
		if (Mathf.Abs(dy) > 0.0001f) {
			float t = (one.y - y) / dy;
			if (t >= 0f && t < 1f)
			{
				xout = one.x - t * (one.x - two.x);
				return true;
			}
		}
		return false;
    }

    /// <summary>
    /// Walks the four corner edges in order and keeps the leftmost and rightmost crossings; fewer
    /// than two crossings means the line misses the quad.
    /// </summary>
    private bool FindIntersection(TargetBehaviour.TargetPosInfo info, float y, ref float xleft, ref float xright) {
        int count = 0;

        float x = 0.0f;
        float xMin = +2.0f;
        float xMax = -2.0f;

        for (int i = 0; i < 4; ++i) {
            if (IntersectWithLine(info.screenSpaceCorners[i], info.screenSpaceCorners[(i+1)%4], y, ref x))
            {
                xMin = Mathf.Min(xMin, x);
                xMax = Mathf.Max(xMax, x);
                count++;
            }
        }

        if (count >= 2) {
            xleft = xMin;
            xright = xMax;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Converts a point from -1..1 to viewport 0..1 and intersects the camera ray with the plane y
    /// = 0; a ray parallel to the plane returns false.
    /// </summary>
    private bool ScreenPointToWorldPointAtZeroY(Vector2 point, ref Vector3 outWorldPoint) {
        Vector3 p = new Vector3((point.x + 1.0f) / 2.0f, (point.y + 1.0f) / 2.0f, 0.0f);

        Ray ray = Camera.main.ViewportPointToRay(p);

        if (Mathf.Abs(ray.direction.y) > 0.0f) {
            float t = (0.0f - ray.origin.y) / ray.direction.y;

            outWorldPoint.x = ray.origin.x + t * ray.direction.x;
            outWorldPoint.y = 0.0f;
            outWorldPoint.z = ray.origin.z + t * ray.direction.z;

            return true;
        }
        
        return false;
    }

    private void DrawParticles(float position) {
        // Pass progress 0 maps to screen y 1 (top) and 1 maps to -1; 0.25 gives 0.5.
        float y = 2.0f * (0.5f - position);

        float xLeft = 0.0f;
        float xRight = 0.0f;

        if (FindIntersection(targetPosInfo, y, ref xLeft, ref xRight)) {
            // Limits the span to the screen, so a quad wider than the view fills it edge to edge.
            xLeft = Mathf.Clamp(xLeft, -1.0f, 1.0f);
            xRight = Mathf.Clamp(xRight, -1.0f, 1.0f);

            float width = xRight - xLeft;

            if (width > 0.0f)
            {
                Vector2 pLeft = new Vector2(xLeft, y);
                Vector2 pRight = new Vector2(xRight, y);

                Vector3 worldPointLeft = new Vector3();
                Vector3 worldPointRight = new Vector3();

                if (ScreenPointToWorldPointAtZeroY(pLeft, ref worldPointLeft) &&
                     ScreenPointToWorldPointAtZeroY(pRight, ref worldPointRight)) {

                    float length = Vector3.Distance(worldPointLeft, worldPointRight);
                    Vector3 cDirection = (worldPointRight - worldPointLeft).normalized;

                    // The first particle lands 0.1 to 1 world units from the left end, the rest at
                    // random gaps of 0.9 to 4. A 5-unit span might get particles at 0.5, 2.5 and
                    // 4.0.
                    float worldPos = UnityEngine.Random.Range(0.1f, 1.0f);

                    while (worldPos < length)
                    {
                        GameObject particle = objectPool.GetPooledObject();
                        SpriteRenderer particleSpriteRenderer = particle.GetComponent<SpriteRenderer>();

                        if (goodTargetPosition)
                        {
                            particleSpriteRenderer.material.color = goodColor;
                        }
                        else
                        {
                            particleSpriteRenderer.material.color = badColor;
                        }

                        particle.transform.position = worldPointLeft + worldPos * cDirection;
                        // The colour is set first; ParticleScript's OnEnable then resets only the
                        // alpha to 0.
                        particle.SetActive(true);

                        worldPos += UnityEngine.Random.Range(0.9f, 4.0f);
                    }
                }
            }
        }
    }

    // Update is called once per frame
    void Update () {
        if (!initialized) {
			return;
		}

        if (scanState != ScanState.OFF) {
            // With oneScanTime 1, each frame at 60 fps moves the line about 0.0167 of a pass.
            currentPos += Time.deltaTime / oneScanTime;

            if (currentPos >= 1.0f) {
                if (scanState == ScanState.PARTIAL)
                {
                    scanState = ScanState.LAST;
                }
                else if (scanState == ScanState.LAST) {
                    scanState = ScanState.OFF;

                    // Clearing the target info after the last pass means a new scan starts with no
                    // corners until SetTargetBounds is called again.
                    targetPosInfo = TargetBehaviour.TargetPosInfo.Default();
                }
                    
                currentPos = 0;
            }

            if (targetPosInfo.diffAngle < 90.0f)
            {
                DrawParticles(currentPos);
            }

            // With parent height 1000 and line height 10, the line moves from 510 at progress 0 to
            // -510 at 1, one line height past the parent's half height at each end.
            float ypos = (parentRectTransform.rect.height + scanLineRectTransform.rect.height * 2.0f) * (0.5f - currentPos);
            scanLineRectTransform.localPosition = new Vector3(scanLineRectTransform.localPosition.x, ypos, scanLineRectTransform.localPosition.z);
        }
    }

    /// <summary>
    /// From OFF, a scan starts at the top; otherwise the current position is kept and any pending
    /// stop is cancelled.
    /// </summary>
    public void StartScan() {
        if (scanState == ScanState.OFF)
        {
            currentPos = 0.0f;
            scanState = ScanState.NORMAL;
        }
        else
        {
            scanState = ScanState.NORMAL;
        }
    }

    /// <summary>
    /// Before 40% of the pass, it stops at the end of this pass. Later, it finishes this pass and
    /// runs one full pass more, so at 0.7 the line runs the last 0.3 plus one full pass.
    /// </summary>
    public void StopScanOnEnd() {
        if (scanState != ScanState.LAST && scanState != ScanState.OFF) {
            if (currentPos < 0.4f)
            {
                scanState = ScanState.LAST;
            }
            else
            {
                scanState = ScanState.PARTIAL;
            }
        }            
    }

    public bool IsScanEnded() {
        return scanState == ScanState.OFF;
    }

    /// <summary>
    /// A good position also hides the help shown by HelpController.
    /// </summary>
    public void SetTargetBounds(TargetBehaviour.TargetPosInfo info, bool good)
    {
        targetPosInfo = info;
        goodTargetPosition = good;

        if (goodTargetPosition)
        {
            HelpController.Instance.HideHelp();
        }
    }
}
