/*
 * Runs a rocket launch page with the legacy Animation component. StartRocket plays the launch clip
 * once per launch and swaps the start button for the cancel button. ResetRocket stops and rewinds
 * the clip, resets the spline walker and puts the rocket back to the transform saved in Start.
 * Losing tracking during playback sets animBadExit, so the next tracking found plays the animation
 * again.
 */
using UnityEngine;

public class SpaceController : BaseSceneController 
{
    private Animation animation;

    public SplineWalker splineMovement;
    public GameObject spaceEnv;
    public GameObject rocketObj;
    private Vector3 startPosition;
    private Vector3 startScale;
    private Quaternion startRotation;

    /// <summary>
    /// Guards StartRocket, so a second press does nothing until ResetRocket runs.
    /// </summary>
    private bool spaceRocket = false;
    private bool animBadExit = false;

    public GameObject btnStart;
    public GameObject btnCancel;
    public GameObject shadowObj;
    public GameObject plane;

    // Use this for initialization
    void Start () 
	{
        animation = GetComponent<Animation>();
        // World-space position and rotation, plus local scale, captured once and written back by
        // ResetRocket.
        startPosition = rocketObj.transform.position;
        startScale = rocketObj.transform.localScale;
        startRotation = rocketObj.transform.rotation;
        btnStart.SetActive(true);
        btnCancel.SetActive(false);
        shadowObj.SetActive(true);
        plane.SetActive(true);
    }
	
    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();
        if (animBadExit)
        {
            // Play with no clip name starts the component's default clip.
            animation.Play();
            animBadExit = false;
        }
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();
        if (animation.isPlaying)
        {
            animBadExit = true;
        }
    }

    #region Space methode
    public void StartRocket()
    {
        if (!spaceRocket)
        {
            animation.Play("StartAnimation 1");
            spaceRocket = true;
            btnStart.SetActive(false);
            btnCancel.SetActive(true);
            shadowObj.SetActive(false);
            plane.SetActive(false);
        }        
    }


    public void ResetRocket()
    {
        btnStart.SetActive(true);
        btnCancel.SetActive(false);
        animation.Stop("StartAnimation 1");
        // Rewind sets the animation time back to the start, so the next launch begins from its
        // first frame.
        animation.Rewind();
        splineMovement.enabled = false;
        // Progress 0 and spline index 0 put the walker back at the start of the first spline. It
        // stays disabled until something enables it.
        splineMovement.progress = 0f;
        splineMovement.currentSpline = 0;
        spaceEnv.SetActive(false);
        spaceRocket = false;
        rocketObj.transform.position = startPosition;
        rocketObj.transform.localScale = startScale;
        rocketObj.transform.rotation = startRotation;
        shadowObj.SetActive(true);
        plane.SetActive(true);
    }
    #endregion Space methode
}
