/*
 * Renders a texture for a tracked target from the camera background image. Each call builds one
 * matrix that carries a point of a unit square laid over the target through model, view and
 * projection into 0..1 coordinates of that image. It then hands the image, the matrix and a colour
 * gain to the RTTSetUp on this object and renders this object's camera into a render texture.
 * Awake must find both the Camera and the RTTSetUp, or both public methods return null. The object
 * stays inactive between calls and is switched on only around each Render call. GetTargetTexture
 * copies through CPU textures and can add a white-balance pass, while
 * GetTargetTextureSecondSolution stays on render textures.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.UI;



using DG.Tweening;

using Vuforia;
using Image = Vuforia.Image;

public class CameraImageAccess : MonoBehaviour
{

    [SerializeField]
    private BackgroundPlaneCameraScript backgroundCameraScript;
    /// <summary>
    /// When true, GetTargetTexture measures channel gains on its first result and renders a second
    /// time with them applied.
    /// </summary>
    public bool enableWhiteBalance;

    private Camera rttCamera;
    private RTTSetUp rttSetUp;
    private Texture2D tmpTexture;
    private Texture2D returnTexture;
    /// <summary>
    /// Set only when Awake finds both the Camera and the RTTSetUp; both public methods return null
    /// while it is false.
    /// </summary>
    private bool initialized = false;
    public Material debugMaterial;
    public RenderTexture outputTexture;
    /// <summary>
    /// Maps a point (u, v) of the unit square to (u - 0.5, 0, v - 0.5), centring the square in the
    /// target's local XZ plane; rows 0 and 2 are rewritten on each call to match the target's
    /// aspect.
    /// </summary>
    private Matrix4x4 alphaMatrix = new Matrix4x4();
    private Matrix4x4 omegaMatrix = new Matrix4x4();
    /// <summary>
    /// Fallback width of the background render texture in GetTargetTextureSecondSolution when no
    /// camera image size is available.
    /// </summary>
    private int renderTexWidth = 1536;
    /// <summary>
    /// Width of the texture GetTargetTextureSecondSolution returns; its height comes from an aspect
    /// ratio.
    /// </summary>
    private int outputTexWidth = 640;
    private int outputTexHeight = 905;
    public bool isNeedSaveTextures = false;

    void Awake()
    {
        // Both components must sit on this same GameObject; an early return here leaves
        // initialized false.
        rttCamera = GetComponent<Camera>();
        if (rttCamera == null)
        {
            Debug.LogError("RTTCamera not found");
            return;
        }

        rttSetUp = GetComponent<RTTSetUp>();
        if (rttSetUp == null)
        {
            Debug.LogError("RTTCamera setup component not found");
            return;
        }

        alphaMatrix.SetRow(0, new Vector4(1f, 0f, 0f, -0.5f));
        alphaMatrix.SetRow(1, new Vector4(0f, 0f, 1f, 0f));
        alphaMatrix.SetRow(2, new Vector4(0f, 1f, 0f, -0.5f));
        alphaMatrix.SetRow(3, new Vector4(0f, 0f, 0f, 1f));

        // The product below gives x' = 0.5x + 0.5w and y' = 0.5y + 0.5w, because this row cancels
        // the y flip in omegaMatrix row 1. So clip (-1, -1) ends at (0, 0) and (1, 1) at (1, 1).
        // The constants multiply w, so the mapping still holds after the divide by w.
        Matrix4x4 reverseZ = Matrix4x4.identity;
        reverseZ.SetRow(1, new Vector4(0.0f, -1.0f, 0f, 1.0f));
        omegaMatrix.SetRow(0, new Vector4(0.5f, 0f, 0f, 0.5f));
        omegaMatrix.SetRow(1, new Vector4(0f, -0.5f, 0f, 0.5f));
        omegaMatrix.SetRow(2, new Vector4(0f, 0f, 1f, 0f));
        omegaMatrix.SetRow(3, new Vector4(0f, 0f, 0f, 1f));
        omegaMatrix = reverseZ * omegaMatrix;

        // 1x1 placeholders that are resized before each read-back and reused on every call.
        tmpTexture = new Texture2D(1, 1);
        returnTexture = new Texture2D(1, 1);
        initialized = true;
    }

    // Use this for initialization
    void Start()
    {
        // Keeps the render camera off until one of the methods activates it for a single Render
        // call.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Stretches red, green and blue away from the image's mean luma by 1 + contrast / 100 through
    /// a 256-entry lookup table. It edits pixels in place and returns the same array, leaving alpha
    /// untouched. For contrast 50 and mean 100, the value 200 becomes 100 + 1.5 * 100 = 250 and 20
    /// becomes 100 - 120, clamped to 0; contrast -100 flattens every channel to the mean. pixels
    /// must hold width * height entries.
    /// </summary>
    public Color32[] contrastFilter(Color32[] pixels, int width, int height, int contrast)
    {
        int[] remapping = new int[256];

        //дефолтная яркость
        int posCurrent = 0;
        float avg = 0;
        for (var i = 0; i < height; i++)
        {
            for (var j = 0; j < width; j++)
            {
                Color32 p = pixels[posCurrent];

                byte r = p.r; // red
                byte g = p.g; // green
                byte b = p.b; // blue

                // Luma with the Rec. 601 weights, summed over every pixel and divided by the pixel
                // count below.
                avg += 0.299f * r + 0.587f * g + 0.114f * b;

                posCurrent++;
            }

            
        }

        avg = avg / (width * height);

        double contrastFactor = (1.0 + contrast / 100.0);
    
        // The table is built once, so the pixel pass below costs one lookup per channel instead of
        // the arithmetic.
        for (int i = 0; i <= 255; i++)
        {
            int diff = i - (int)avg;
            int nvalue = (int)(avg + contrastFactor * diff);
            if (nvalue < 0)
            {
                nvalue = 0;
            }

            if (nvalue >= 255)
            {
                nvalue = 255;
            }
            remapping[i] = nvalue;
        }

        posCurrent = 0;
        for (var i = 0; i < height; i++)
        {
            for (var j = 0; j < width; j++)
            {
                Color32 p = pixels[posCurrent];

                pixels[posCurrent].r = (byte)remapping[p.r];
                pixels[posCurrent].g = (byte)remapping[p.g];
                pixels[posCurrent].b = (byte)remapping[p.b];

                posCurrent++;
            }
        }

        return pixels;
    }

    /// <summary>
    /// Finds the brightest sampled pixel by luma and returns per-channel gains that would push it
    /// to 255. For a brightest pixel of (200, 220, 180) the gains are (1.275, 1.159, 1.417) with w
    /// = 1. If no sampled pixel is brighter than 0, the channels stay at 1 and each gain is 255.
    /// </summary>
    private Vector4 WhiteBalanceGains(Color32[] pixels, int width, int height)
    {
        // Samples every fourth pixel of every fourth row, so a 1524 x 1078 image gives 381 x 269
        // samples.
        int sampleStep = 4;

        int regularWidth = width / sampleStep;
        int regularHeight = height / sampleStep;

        byte r_max = 1;
        byte g_max = 1;
        byte b_max = 1;

        float maxBrightness = 0;

        //дефолтная яркость
        int posCurrent = 0;
        for (var i = 0; i < regularHeight; i++)
        {
            for (var j = 0; j < regularWidth; j++)
            {
                Color32 p = pixels[posCurrent];

                byte r = p.r; // red
                byte g = p.g; // green
                byte b = p.b; // blue

                float brighness = 0.299f * r + 0.587f * g + 0.114f * b;

                if (brighness > maxBrightness)
                {
                    maxBrightness = brighness;
                    r_max = r;
                    g_max = g;
                    b_max = b;
                }

                posCurrent += sampleStep;
            }

            // After a row, posCurrent has moved regularWidth * 4 pixels, a whole row when width is
            // a multiple of 4 (1524 = 381 * 4); three more rows put it at the start of the next
            // sampled row.
            posCurrent += width * (sampleStep - 1);
        }
        return new Vector4(255f / r_max, 255f / g_max, 255f / b_max, 1); 
    }

    /// <summary>
    /// Renders the target through two 1524 x 1078 temporaries and returns a CPU Texture2D with
    /// mipmaps. When enableWhiteBalance is set, it renders a second time with gains measured on the
    /// first result.
    /// </summary>
    public Texture GetTargetTexture(Transform targetTransform, Vector2 targetSize)
    {
        if (!initialized)
            return null;

        // Gain of 1.5 per channel for the first pass; the white-balance pass multiplies it by its gains.
        Vector4 colorMod = new Vector4(1.5f, 1.5f, 1.5f, 1f);

        // Scales the square so its longer side spans one unit: size (0.5, 1) gives ratio 0.5 and u
        // maps to 0.5u - 0.25, while size (2, 1) gives z = 0.5v - 0.25.
        float ratio = targetSize.x / targetSize.y;
        if ( ratio <= 1.0f)
        {
            alphaMatrix.SetRow(0, new Vector4(ratio, 0f, 0f, -0.5f * ratio)); // width
            alphaMatrix.SetRow(2, new Vector4(0f, 1f, 0f, -0.5f)); // height
        }
        else
        {
            alphaMatrix.SetRow(0, new Vector4(1f, 0f, 0f, -0.5f)); // width
            alphaMatrix.SetRow(2, new Vector4(0f, 1f / ratio, 0f, -0.5f / ratio)); // height
        }

        Matrix4x4 projMatrix = Camera.main.projectionMatrix;
        // When AR app goes into pause mode and the app resumes, the screen resolution gets changed but the projection matrix do not.
        // The following is a quick fix to update projection aspect ratio.
        float currentAspect = (1.0f * Screen.width) / Screen.height;
        // The background aspect is width over height; in portrait it is inverted to compare with
        // the screen's aspect.
        float sampleTextureAspect = backgroundCameraScript.GetAspect();
        if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        {
            sampleTextureAspect = 1 / sampleTextureAspect;
        }

        // With texture aspect 1.333 and m00 = 1.5, a wider screen sets m11 = 2.0, otherwise m11 =
        // 1.5 sets m00 = 1.125.
        if (currentAspect > sampleTextureAspect)
        { // Matherd vertically : need correction horisontally  
            projMatrix.m11 = projMatrix.m00 * sampleTextureAspect;
        }
        else
        {// Matherd horisontally : need correction vertically
            projMatrix.m00 = projMatrix.m11 / sampleTextureAspect;
        }

        // LandscapeRight rotates by 180 degrees, Portrait and PortraitUpsideDown by a quarter turn
        // each way; any other orientation keeps the identity.
        Matrix4x4 deviceScreenMatrix = Matrix4x4.identity;
        if (Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            deviceScreenMatrix.SetRow(0, new Vector4(-1.0f, 0f, 0f, 0f));
            deviceScreenMatrix.SetRow(1, new Vector4(0f, -1.0f, 0f, 0f));
            deviceScreenMatrix.SetRow(2, new Vector4(0f, 0f, 1f, 0f));
            deviceScreenMatrix.SetRow(3, new Vector4(0f, 0f, 0f, 1f));
        }
        else if (Screen.orientation == ScreenOrientation.Portrait)
        {
            deviceScreenMatrix.SetRow(0, new Vector4(0f, -1.0f, 0f, 0f));
            deviceScreenMatrix.SetRow(1, new Vector4(1.0f, 0f, 0f, 0f));
            deviceScreenMatrix.SetRow(2, new Vector4(0f, 0f, 1f, 0f));
            deviceScreenMatrix.SetRow(3, new Vector4(0f, 0f, 0f, 1f));
        }
        else if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        {
            deviceScreenMatrix.SetRow(0, new Vector4(0f, 1.0f, 0f, 0f));
            deviceScreenMatrix.SetRow(1, new Vector4(-1.0f, 0f, 0f, 0f));
            deviceScreenMatrix.SetRow(2, new Vector4(0f, 0f, 1f, 0f));
            deviceScreenMatrix.SetRow(3, new Vector4(0f, 0f, 0f, 1f));
        }

        Matrix4x4 modelMatrix = targetTransform.localToWorldMatrix;
        Matrix4x4 cameraMatrix = Camera.main.worldToCameraMatrix;       

        // Rightmost applies first: square point, target local space, world, camera, clip, device
        // rotation, then 0..1 image coordinates.
        var combined = omegaMatrix * deviceScreenMatrix * projMatrix * cameraMatrix * modelMatrix * alphaMatrix;
        // The background goes into a temporary texture and is copied to tmpTexture, because
        // ReadPixels reads from the active render texture. active is cleared before the temporary
        // returns to the pool.
        RenderTexture rtCameraTex = RenderTexture.GetTemporary(1524, 1078, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
        backgroundCameraScript.Render(ref rtCameraTex);

        RenderTexture.active = rtCameraTex;
        tmpTexture.Resize(rtCameraTex.width, rtCameraTex.height, TextureFormat.RGB24, false);
        tmpTexture.ReadPixels(new Rect(0, 0, rtCameraTex.width, rtCameraTex.height), 0, 0, false);
        tmpTexture.Apply();
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rtCameraTex);

        // All three must be set before the render below, which draws with them.
        rttSetUp.SetTexture(tmpTexture);
        rttSetUp.SetMatrix(combined);
        rttSetUp.SetColorsMod(colorMod);

        RenderTexture tmpRt = RenderTexture.GetTemporary(1524, 1078, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);

        rttCamera.targetTexture = tmpRt;

        // Active only for this one Render call, then switched off again as Start left it.
        gameObject.SetActive(true);
        rttCamera.enabled = true;

        rttCamera.Render();

        rttCamera.enabled = false;
        gameObject.SetActive(false);

        rttCamera.targetTexture = null;


        RenderTexture.active = tmpRt;
        // Read back with mipmaps. returnTexture is the same instance on every call, so a later
        // call overwrites what an earlier caller received.
        returnTexture.Resize(tmpRt.width, tmpRt.height, TextureFormat.RGB24, true);
        returnTexture.ReadPixels(new Rect(0, 0, tmpRt.width, tmpRt.height), 0, 0, true);
        returnTexture.Apply();
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(tmpRt);


        if (enableWhiteBalance)
        {
            //меняем цветовой баланс
            // The gains are measured on the boosted capture, so they apply on top of the boost.
            colorMod = Vector4.Scale(colorMod, WhiteBalanceGains(returnTexture.GetPixels32(), returnTexture.width, returnTexture.height));
            rttSetUp.SetColorsMod(colorMod);

            // Same 1524 x 1078 size as the first pass, so returnTexture needs no resize before
            // this read-back.
            tmpRt = RenderTexture.GetTemporary(1524, 1078, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
            rttCamera.targetTexture = tmpRt;

            gameObject.SetActive(true);
            rttCamera.enabled = true;

            rttCamera.Render();

            rttCamera.enabled = false;
            gameObject.SetActive(false);

            rttCamera.targetTexture = null;


            RenderTexture.active = tmpRt;
            returnTexture.ReadPixels(new Rect(0, 0, tmpRt.width, tmpRt.height), 0, 0, true);
            returnTexture.Apply();
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(tmpRt);
        }

        returnTexture.anisoLevel = 6;
        return returnTexture;
    }


    /// <summary>
    /// Renders the background straight into outputTexture, draws from it without a CPU copy and
    /// returns a new RenderTexture 640 pixels wide. No colour gain is applied.
    /// </summary>
    public Texture GetTargetTextureSecondSolution(Transform targetTransform, Vector2 targetSize, float textureAspect)
    {
        if (!initialized)
            return null;

        Vector4 colorMod = new Vector4(1f, 1f, 1f, 1f);

        float ratio = targetSize.x / targetSize.y;
        if (ratio <= 1.0f)
        {
            alphaMatrix.SetRow(0, new Vector4(ratio, 0f, 0f, -0.5f * ratio)); // width
            alphaMatrix.SetRow(2, new Vector4(0f, 1f, 0f, -0.5f)); // height
        }
        else
        {
            alphaMatrix.SetRow(0, new Vector4(1f, 0f, 0f, -0.5f)); // width
            alphaMatrix.SetRow(2, new Vector4(0f, 1f / ratio, 0f, -0.5f / ratio)); // height
        }

        Matrix4x4 projMatrix = Camera.main.projectionMatrix;
        // When AR app goes into pause mode and the app resumes, the screen resolution gets changed but the projection matrix do not.
        // The following is a quick fix to update projection aspect ratio.
        float currentAspect = (1.0f * Screen.width) / Screen.height;
        float sampleTextureAspect = backgroundCameraScript.GetAspect();
        if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        {
            sampleTextureAspect = 1 / sampleTextureAspect;
        }

        if (currentAspect > sampleTextureAspect)
        { // Mataherd vertically : need correction horisontally  
            projMatrix.m11 = projMatrix.m00 * sampleTextureAspect;
        }
        else
        {// Mataherd horisontally : need correction vertically
            projMatrix.m00 = projMatrix.m11 / sampleTextureAspect;
        }

        Matrix4x4 deviceScreenMatrix = Matrix4x4.identity;
        if (Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            deviceScreenMatrix.SetRow(0, new Vector4(-1.0f, 0f, 0f, 0f));
            deviceScreenMatrix.SetRow(1, new Vector4(0f, -1.0f, 0f, 0f));
            deviceScreenMatrix.SetRow(2, new Vector4(0f, 0f, 1f, 0f));
            deviceScreenMatrix.SetRow(3, new Vector4(0f, 0f, 0f, 1f));
        }
        else if (Screen.orientation == ScreenOrientation.Portrait)
        {
            deviceScreenMatrix.SetRow(0, new Vector4(0f, -1.0f, 0f, 0f));
            deviceScreenMatrix.SetRow(1, new Vector4(1.0f, 0f, 0f, 0f));
            deviceScreenMatrix.SetRow(2, new Vector4(0f, 0f, 1f, 0f));
            deviceScreenMatrix.SetRow(3, new Vector4(0f, 0f, 0f, 1f));
        }
        else if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        {
            deviceScreenMatrix.SetRow(0, new Vector4(0f, 1.0f, 0f, 0f));
            deviceScreenMatrix.SetRow(1, new Vector4(-1.0f, 0f, 0f, 0f));
            deviceScreenMatrix.SetRow(2, new Vector4(0f, 0f, 1f, 0f));
            deviceScreenMatrix.SetRow(3, new Vector4(0f, 0f, 0f, 1f));
        }

        Matrix4x4 modelMatrix = targetTransform.localToWorldMatrix;
        Matrix4x4 cameraMatrix = Camera.main.worldToCameraMatrix;
        var combined = omegaMatrix * deviceScreenMatrix * projMatrix * cameraMatrix * modelMatrix * alphaMatrix;
        // The camera image is used here only to size outputTexture.
        Image tempImage = CameraDevice.Instance.GetCameraImage(Image.PIXEL_FORMAT.RGBA8888);
        // The previous call's camera texture is no longer drawn from, so it is freed first.
        if (outputTexture)
        {
            outputTexture.Release();
            Destroy(outputTexture);
        }
        if (tempImage != null && tempImage.Width > 0)
        {
            outputTexture = new RenderTexture(tempImage.Width, tempImage.Height, 0);
        }
        else
        {
            // Without a camera image, the height follows the background aspect: 1536 / 1.333 gives
            // 1152.
            outputTexture = new RenderTexture(renderTexWidth, Mathf.RoundToInt((int)(renderTexWidth / sampleTextureAspect)), 0);
        }
        outputTexture.Create();
        backgroundCameraScript.Render(ref outputTexture);

        rttSetUp.SetTextureFromRender(outputTexture);
        rttSetUp.SetMatrix(combined);
        rttSetUp.SetColorsMod(colorMod);


        Debug.Log("Aspect: " + (targetSize.x / targetSize.y));
        RenderTexture rtexture;
        // textureAspect 1.5 gives 640 x 426; otherwise the target's own ratio is used, so size (1,
        // 2) gives 640 x 1280.
        if (textureAspect > 1)
        {
            rtexture = new RenderTexture(outputTexWidth, (int)Mathf.Floor(outputTexWidth / textureAspect), 0);
        }
        else
        {
            rtexture = new RenderTexture(outputTexWidth, (int)Mathf.Floor(outputTexWidth / (targetSize.x / targetSize.y)), 0);
        }
        
        // This method keeps no reference to rtexture, so releasing it falls to the caller.
        rtexture.Create();
        rttCamera.targetTexture = rtexture;

        gameObject.SetActive(true);
        rttCamera.enabled = true;

        rttCamera.Render();

        rttCamera.enabled = false;
        gameObject.SetActive(false);

        // Runs only after the render has drawn from outputTexture, pairing with
        // SetTextureFromRender above.
        rttSetUp.ResetTextureFromRender();

        rtexture.anisoLevel = 6;

        return rtexture;
    }
}
