/*
 * Drives an AR car scene: when its target is found it starts the car's own looping audio and
 * applies the summer road and daylight if no season has been set yet, otherwise it restarts the
 * ride animation for the stored season. SetIceMode/SetNormalMode and SetDayMode/SetNightMode are
 * button handlers. Each one swaps a pair of toggle buttons and switches the road texture,
 * backgrounds, night-only objects, the shadow projector and the scene light's colour. Losing
 * tracking returns to summer and day, as Start does.
 */
using UnityEngine;

public class CarSceneController : BaseSceneController
{
    //клакс
    public AudioSource claksonSource;

    //эмбиент машины
    private AudioSource audioSource;

    public Renderer roadRenderer;
    public GameObject iceBackground, summerBackground;
    public Texture roadTexture, iceTexture;

    public Animator carAnimator;

    public GameObject[] objectsForNight;

    // 0 Normal / 1 Ice
    public int isIceMode = -1;

    public GameObject btnDay;
    public GameObject btnNight;
    public GameObject btnWinter;
    public GameObject btnSummer;

    private Light dirLight;

    public GameObject shadowProj;

    public override void OnTrackingFoundAction()
    {
        Debug.Log("OnTrackingFoundAction");
        base.OnTrackingFoundAction();

        if (!audioSource)
        {
            audioSource = GetComponent<AudioSource>();
        }
        audioSource.Play();
        
        // A negative value means no season has been applied. Start sets it to 0 through
        // SetNormalMode, so this branch runs only if tracking is found before Start.
        if(isIceMode < 0)
        {
            SetNormalMode();
            SetDayMode();
        }
        else
        {
            // Restarts the clip that matches the stored season: 0 plays Ride, and any other value
            // plays RideOnIce.
            if (isIceMode == 0)
            {
                carAnimator.Play("Ride");
            }
            else
            {
                carAnimator.Play("RideOnIce");
            }
        }

        // The light is fetched after the mode calls above. On the first find, those calls skip the
        // light colour because dirLight is still unset.
        dirLight = Singleton<ComponentGetter>.Instance.sceneLight;
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();
        audioSource.Pause();

        SetNormalMode();
        SetDayMode();
    }

    private void Start()
    {
        SetNormalMode();
        SetDayMode();
    }

    /// <summary>
    /// Shows or hides two objects in one call. It swaps each mode's pair of toggle buttons so that
    /// only the button for the other mode is visible.
    /// </summary>
    private void FuncActivate(GameObject a, bool aActive, GameObject b, bool bActive)
    {
        a.SetActive(aActive);
        b.SetActive(bActive);
    }

    public void SetIceMode()
    {
        FuncActivate(btnWinter, false, btnSummer, true);
        roadRenderer.material.mainTexture = iceTexture;
        carAnimator.Play("RideOnIce");
        iceBackground.SetActive(true);
        summerBackground.SetActive(false);
        isIceMode = 1;
    }

    public void SetNormalMode()
    {
        FuncActivate(btnWinter, true, btnSummer, false);
        roadRenderer.material.mainTexture = roadTexture;
        carAnimator.Play("Ride");
        iceBackground.SetActive(false);
        summerBackground.SetActive(true);
        isIceMode = 0;
    }

    public void SetDayMode()
    {
        FuncActivate(btnNight, true, btnDay, false);
        foreach (var obj in objectsForNight)
        {
            obj.SetActive(false);
        }
        shadowProj.SetActive(true);
        // Skipped until OnTrackingFoundAction has fetched the scene light.
        if (dirLight)
        {
            dirLight.color = Color.white;
        }
    }

    public void SetNightMode()
    {
        FuncActivate(btnNight, false, btnDay, true);
        foreach (var obj in objectsForNight)
        {
            obj.SetActive(true);
        }

        shadowProj.SetActive(false);
        if (dirLight)
        {
            dirLight.color = Color.black;
        }
    }

    /// <summary>
    /// Ignores presses while the horn is still sounding, so repeated taps do not restart it.
    /// Nothing happens if no horn source is assigned.
    /// </summary>
    public void MakeClakson()
    {
        if(claksonSource && !claksonSource.isPlaying)
        {
            claksonSource.Play();
        }
    }
}
