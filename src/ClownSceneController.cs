/*
 * Runs a tracked-page clown scene. The hero animator is driven through bool parameters that paired
 * Make and Complete methods set and clear, and buttons are shown and hidden to step the user
 * through a crush action and a juggling action. Effect clips share one AudioSource. Tracking
 * events show or hide the arena copy, enable or disable the animators, and pause or resume the
 * theme and the effects.
 */
using UnityEngine;
using UnityEngine.UI;
public class ClownSceneController : BaseSceneController
{ 
    public Animator heroAnimator;
    public GameObject jugglingButton;
    public GameObject crushButton;
    public GameObject particleStarEmmiter;

    /// <summary>
    /// Both clips go through effectsSource, so starting one cuts off the other.
    /// </summary>
    public AudioClip hitClip;
	public AudioClip wowClip;

    public AudioSource effectsSource;
	public AudioSource mainThemeSource;

    public Animator animatorArena;
	public GameObject arenaObjects;

	bool isHandPose;
    bool isHoopActivated;
	bool isFirst = true;

	public override void OnTrackingFoundAction()
	{
	   // Arena creation as in Start, for the case where none exists yet; the copy's first child
	   // becomes arenaObjects.
	   if (animatorArena == null)
		{
			GameObject newUI = Instantiate(ComponentGetter.Instance.arenaAnimator.gameObject);
			animatorArena = newUI.GetComponent<Animator>();
			animatorArena.enabled = true;
			arenaObjects = newUI.transform.GetChild(0).gameObject;

			newUI.transform.parent = transform;
			newUI.transform.localPosition = new Vector3(0f, 0f, 0f);
			animatorArena.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}

		base.OnTrackingFoundAction();
		arenaObjects.SetActive(true);
	   heroAnimator.enabled = true;
		animatorArena.enabled = true;

		if(!mainThemeSource)
		{
			mainThemeSource = ComponentGetter.Instance.bookMainThemeSource;
		}

		if(mainThemeSource)
		{
			mainThemeSource.Play();
		}
        // Resumes an effect that was paused on tracking loss from the point where it stopped.
        effectsSource.UnPause();
	}

	public override void OnTrackingLostAction()
	{
		if (animatorArena == null)
		{
			GameObject newUI = Instantiate(ComponentGetter.Instance.arenaAnimator.gameObject);
			animatorArena = newUI.GetComponent<Animator>();
			animatorArena.enabled = true;
			arenaObjects = newUI.transform.GetChild(0).gameObject;

			newUI.transform.parent = transform;
			newUI.transform.localPosition = new Vector3(0f, 0f, 0f);
			animatorArena.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}

		// The arena and the hero freeze while the page is away; unlike in the found handler, these
		// changes come before the base call.
		arenaObjects.SetActive(false);
		animatorArena.enabled = false;
		heroAnimator.enabled = false;

		base.OnTrackingLostAction();
        effectsSource.Pause();

		if(!mainThemeSource)
		{
			mainThemeSource = ComponentGetter.Instance.bookMainThemeSource;
		}

		if(mainThemeSource)
		{
			mainThemeSource.Pause();
		}

	}

	public override void OnObjectDestroy()
	{
	   
	    base.OnObjectDestroy();
	}

    void Start()
    {
        // Both action buttons start hidden; ActiveJugglingButton and ActivateCrushButton reveal
        // them later.
        crushButton.SetActive(false);
        jugglingButton.SetActive (false);

		if (animatorArena == null)
		{
			GameObject newUI = Instantiate(ComponentGetter.Instance.arenaAnimator.gameObject);
			animatorArena = newUI.GetComponent<Animator>();
			animatorArena.enabled = true;
			arenaObjects = newUI.transform.GetChild(0).gameObject;

			newUI.transform.parent = transform;
			newUI.transform.localPosition = new Vector3(0f, 0f, 0f);
			animatorArena.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}

		// The theme source is always taken from ComponentGetter here, replacing any inspector
		// value.
		mainThemeSource = ComponentGetter.Instance.bookMainThemeSource;
    }
	public void CloseShater()
	{
		animatorArena.SetTrigger("Close");
	}
    public void ActivateCrushButton()
    { 

        // Shows only the crush button and hides juggling, so the two actions are not offered
        // together.
        crushButton.SetActive (true);
        jugglingButton.SetActive (false);
    }
    public void ActiveJugglingButton()
    {
        jugglingButton.SetActive (true);
    }

    public void MakeCrush()
    {
        // HitHead stays true until MakeCrushComplete clears it; the button is hidden so the action
        // cannot be started again in the meantime.
        heroAnimator.SetBool ("HitHead",true);
        crushButton.SetActive(false);

    }
    public void MakeJuggling()
    {
        // Same pattern with StartJuggling, which MakeJugglingComplete clears.
        heroAnimator.SetBool ("StartJuggling",true);
        jugglingButton.SetActive(false);
    }
    public void MakeJugglingComplete()
    {
        heroAnimator.SetBool ("StartJuggling",false);
    }
    public void MakeCrushComplete()
    {
        heroAnimator.SetBool ("HitHead",false);
    }	 
	public void FirstComplete()
	{
		Debug.Log ("FIRST!");
		isFirst = false;
	}
    public void ActivateParticle()
    {
        particleStarEmmiter.SetActive(true);
    }
    public void DeActivateParticle()
    {
        particleStarEmmiter.SetActive(false);
    }
    public void PlayHit()
    {
        effectsSource.clip = hitClip;
        effectsSource.Play();
    }
    public void PlayWow()
    {
        effectsSource.clip = wowClip;
        effectsSource.Play();
    }
}     
