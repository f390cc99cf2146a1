/*
 * Draws the parent plane once into a texture the caller supplies, using a camera that stays
 * switched off between draws. Awake caches the Camera and marks the script ready. Render then
 * sizes the camera from the parent's scale, draws one frame, and turns the camera and its object
 * off again.
 */
using UnityEngine;

public class BackgroundPlaneCameraScript : MonoBehaviour
{

    private Camera backgroundPlaneCamera;
    private bool initialized = false;

    private void Awake()
    {
        backgroundPlaneCamera = GetComponent<Camera>();
        if (backgroundPlaneCamera == null)
        {
            Debug.LogError("Camera component not found");
            return;
        }
        initialized = true;
    }

    private void SetUp()
    {
        Vector3 scale = transform.parent.localScale;

        // Aspect is the parent's X scale over its Z scale, and the orthographic size is its Z
        // scale; for example, a scale of (4, 1, 2) gives aspect 2 and size 2.
        backgroundPlaneCamera.aspect = scale.x / scale.z;
        backgroundPlaneCamera.orthographicSize = scale.z;
        // Places the camera 10% beyond its near clip distance along the parent's local Y axis.
        transform.localPosition = new Vector3(0f,  1.1f * backgroundPlaneCamera.nearClipPlane, 0f);
    }

    public float GetAspect()
    {
        Vector3 scale = transform.parent.localScale;
        return scale.x / scale.z;
    }

    public void Render(ref RenderTexture tex)
    {
        // Skipped when Awake found no Camera, because SetUp would otherwise dereference null.
        if (!initialized)
        {
            return;
        }
        SetUp();
        backgroundPlaneCamera.targetTexture = tex;
        gameObject.SetActive(true);
        backgroundPlaneCamera.enabled = true;
        backgroundPlaneCamera.Render();
        backgroundPlaneCamera.enabled = false;
        gameObject.SetActive(false);
        // Clears the target so the camera no longer holds on to the caller's texture.
        backgroundPlaneCamera.targetTexture = null;
    }
}
