/*
 * Runs a tracked peacock page: while its target is tracked, the shared arena object is parented
 * under the peacock and shown, and when tracking is lost it is hidden and unparented. Dance plays
 * a dance animation with its own audio and pauses the shared book main theme, which
 * ResumeMainTheme brings back. Each method looks up the main theme from ComponentGetter if it has
 * no reference yet.
 */
using UnityEngine;

public class PeacockController : BaseSceneController
{
	public Animator anim;
	public AudioSource audioSource;
	public GameObject landObject;
	public AudioSource mainThemeSource;
	void Start()
	{
		landObject = Singleton<ComponentGetter>.Instance.arenaObjectsToOff;
		if (!mainThemeSource)
		{
			mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
		}
	}

	public void Dance()
	{
		anim.SetTrigger("dance");
		if (!audioSource.isPlaying)
		{
			audioSource.Play();
		}
		if (!mainThemeSource)
		{
			mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
		}
		if (mainThemeSource)
		{
			mainThemeSource.Pause();
		}
	}


	public void ResumeMainTheme()
	{
		if (!mainThemeSource)
		{
			mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
		}

		if (mainThemeSource)
		{
			mainThemeSource.UnPause();
		}
	}


	private new void Update()
	{
		base.Update();
		// Reset once the dance state is active, so a trigger left set does not start a second
		// dance after this one.
		if (anim.GetCurrentAnimatorStateInfo(0).IsName("dance"))
		{
			anim.ResetTrigger("dance");
		}
	}

	public override void OnTrackingFoundAction()
	{
		if(landObject == null)
		{
			landObject = Singleton<ComponentGetter>.Instance.arenaObjectsToOff;
		}
		landObject.SetActive(true);
		landObject.transform.parent = transform;
		landObject.transform.localPosition = new Vector3(0, 0, 0);
		landObject.transform.localRotation = Quaternion.Euler(0, 90, 0);
		landObject.transform.localScale = new Vector3(1, 1, 1);
		anim.enabled = true;
		// The dance audio restarts only if the animator is still in the dance state when tracking
		// returns.
		if (anim.GetCurrentAnimatorStateInfo(0).IsName("dance"))
		{
			audioSource.Play();
		}
		base.OnTrackingFoundAction();
		if (!mainThemeSource)
		{
			mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
		}
		// The theme plays only while the dance audio is silent, matching Dance, which pauses the
		// theme.
		if (!audioSource.isPlaying && mainThemeSource)
		{
			mainThemeSource.Play();
		}
	}
	public override void OnTrackingLostAction()
	{
		if (landObject == null)
		{
			landObject = Singleton<ComponentGetter>.Instance.arenaObjectsToOff;
		}
		landObject.SetActive(false);
		landObject.transform.localScale = new Vector3(1, 1, 1);
		landObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
		// Unparented last, so the reset scale and rotation are applied relative to the peacock
		// before it is detached.
		landObject.transform.parent = null;
		anim.enabled = false;
		if (audioSource.isPlaying)
		{
			audioSource.Pause();
		}
		base.OnTrackingLostAction();
		if (!mainThemeSource)
		{
			mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
		}
		if (mainThemeSource)
		{
			mainThemeSource.Pause();
		}
	}
}
