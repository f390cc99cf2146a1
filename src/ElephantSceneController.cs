/*
 * Runs a tracked-page elephant scene that switches the hero between a legs pose and a hands pose.
 * It also toggles a hoop that is offered only in the legs pose. Unlike the other scenes, it
 * borrows the single shared arena from ComponentGetter, parenting it to this page when tracking is
 * found and detaching it when tracking is lost.
 */
using UnityEngine;
using UnityEngine.UI; 

public class ElephantSceneController : BaseSceneController
{
    bool isHandPose;
    bool isHoopActivated;
    public GameObject hoopButton;
    public Animator heroAnimator;
    public GameObject hoopObject;
    public Image poseButtonImg;
    public Sprite handImg;
    public Sprite legsImg;    
    public AudioSource mainThemeSource;

    public Animator animatorArena;
	public GameObject arenaObjects;


	public override void OnTrackingFoundAction()
	{
		if (animatorArena == null)
		{   
			animatorArena = ComponentGetter.Instance.arenaAnimator;
			arenaObjects = ComponentGetter.Instance.arenaObjectsToOff;
		}

		arenaObjects.SetActive(true);
		// Resetting to an identity local transform places the shared arena on this page, whichever
		// object held it before.
		animatorArena.transform.parent = transform;
		animatorArena.transform.localPosition = new Vector3(0f, 0f, 0f);
		animatorArena.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		animatorArena.transform.localScale = new Vector3(1f, 1f, 1f);
		base.OnTrackingFoundAction();
		heroAnimator.enabled = true;

		if(!mainThemeSource)
		{
			mainThemeSource = ComponentGetter.Instance.bookMainThemeSource;
		}

		mainThemeSource.Play();   
	}
		
	public override void OnTrackingLostAction()
	{
		if (animatorArena == null)
		{   
			animatorArena = ComponentGetter.Instance.arenaAnimator;
			arenaObjects = ComponentGetter.Instance.arenaObjectsToOff;
		}

		arenaObjects.SetActive(false);
		// Local scale and rotation are reset before detaching; with a null parent, the arena keeps
		// its current world position.
		animatorArena.transform.localScale = new Vector3(1f, 1f, 1f);
		animatorArena.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		animatorArena.transform.parent = null;
		heroAnimator.enabled = false;

		if(!mainThemeSource)
		{
			mainThemeSource = ComponentGetter.Instance.bookMainThemeSource;
		}

		if(mainThemeSource)
		{
			mainThemeSource.Pause();
		}
		base.OnTrackingLostAction();
	}

    void Start()
    {
        poseButtonImg.sprite = handImg;
        hoopButton.SetActive(true);
        hoopObject.SetActive(false);

		// All three references are always taken from ComponentGetter here, replacing any inspector
		// values.
		mainThemeSource = ComponentGetter.Instance.bookMainThemeSource;     
		animatorArena = ComponentGetter.Instance.arenaAnimator;
		arenaObjects = ComponentGetter.Instance.arenaObjectsToOff;
	}

    public void ChangePos()
    {
        // Each call flips the pose, and the button sprite then shows the other pose, the one the
        // next press switches to. The hands pose hides the hoop and its button but keeps
        // isHoopActivated, so returning to legs restores the hoop: with the hoop on, two presses
        // show it again.
        isHandPose = !isHandPose;
        if (isHandPose)
        {
            heroAnimator.SetTrigger("GoToHands");
            hoopObject.SetActive(false);
            hoopButton.SetActive(false);
            poseButtonImg.sprite = legsImg;
        }
        else
        {
            heroAnimator.SetTrigger("GoToLegs");
            hoopButton.SetActive(true);
            poseButtonImg.sprite = handImg;
            if (isHoopActivated)
            {
                hoopObject.SetActive(isHoopActivated);
                heroAnimator.SetBool("EnableHoop", isHoopActivated);
            }
        }
    }

    public void SetLegsPose()
    {
        heroAnimator.SetTrigger("GoToLegs");
    }

    public void ChangeHoopState()
    {
        // Flips the hoop and keeps both the object and the EnableHoop animator bool in step with
        // the flag.
        isHoopActivated = !isHoopActivated;
        hoopObject.SetActive(isHoopActivated);
        heroAnimator.SetBool("EnableHoop", isHoopActivated);
    }
}
