/*
 * Switches an AR house between an AR preview and a first-person walk-through. When its target is
 * found, it caches the AR camera, the house parent and two joystick objects from the
 * ComponentGetter singleton, then shows the home panel. GoToFPS relies on those cached objects, so
 * it must follow at least one find. It enables the joysticks and VR mode, cancels the target's
 * preview, reparents this object under the house parent and swaps planes and buttons. CancelToFPS
 * reverses the UI and VR changes. While walking, the panel stays visible after tracking is lost.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControllerHome : BaseSceneController
{
    GameObject arCamera;
    Transform parentHome;

    public GameObject fpsMode;
    public GameObject home;
    public GameObject panelHome;
    public GameObject planeAR;
    public GameObject planeFPS;
    public GameObject btnCancel;
    public GameObject btnWalk;

    GameObject joystik;
    GameObject joystikLook;

    bool isFPS;
    bool need;

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();

        // Each lookup runs only while its field is still null, so later finds reuse the cached
        // objects.
        if (arCamera == null)
        {
            arCamera = Singleton<ComponentGetter>.Instance.ARCamera;
        }

        if (parentHome == null)
        {
            parentHome = Singleton<ComponentGetter>.Instance.parentHome;
        }

        if (joystik == null)
        {
            joystik = Singleton<ComponentGetter>.Instance.joystik;
        }

        if (joystikLook == null)
        {
            joystikLook = Singleton<ComponentGetter>.Instance.joystikLook;
        }

        panelHome.SetActive(true);
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();

        if (isFPS)
        {
            panelHome.SetActive(true);
        }
        else
        {
            panelHome.SetActive(false);
        }
    }

    void Update()
    {
        // While walking, the preview is cancelled again on every frame in which the shared cancel
        // button is active and enabled.
        if (isFPS && Singleton<ComponentGetter>.Instance.btnCancel.isActiveAndEnabled)
            Singleton<ComponentGetter>.Instance.targetHome.CancelPreview();
    }

    public void GoToFPS()
    {
        isFPS = true;
        gameObject.SetActive(true);
        Singleton<ComponentGetter>.Instance.targetHome.isPreviewMode = false;

        joystik.GetComponent<Image>().enabled = true;
        joystikLook.GetComponent<Image>().enabled = true;
        Singleton<ARController>.Instance.EnableVRMode(true);
        Singleton<ComponentGetter>.Instance.targetHome.CancelPreview();
        // Moves this object under the cached house parent. CancelToFPS does not move it back.
        transform.SetParent(parentHome);
        fpsMode.SetActive(true);
        home.SetActive(true);
        panelHome.SetActive(true);
        planeAR.SetActive(false);
        planeFPS.SetActive(true);
        btnCancel.SetActive(true);
        btnWalk.SetActive(false);
        Singleton<ComponentGetter>.Instance.btnPhoto.SetActive(false);
    }

    public void CancelToFPS()
    {
        
        joystik.GetComponent<Image>().enabled = false;
        joystikLook.GetComponent<Image>().enabled = false;

        Singleton<ARController>.Instance.EnableVRMode(false);
        fpsMode.SetActive(false);
        home.SetActive(false);
        panelHome.SetActive(false);
        planeAR.SetActive(true);
        planeFPS.SetActive(false);
        btnCancel.SetActive(false);
        btnWalk.SetActive(true);
        Singleton<ComponentGetter>.Instance.btnPhoto.SetActive(true);
        // Hides this object itself, so leaving walk-through also removes the house until the next
        // GoToFPS shows it again.
        gameObject.SetActive(false);
        isFPS = false;

        Singleton<HelpController>.Instance.ShowFirstStep(false);
    }

    public override void OnObjectDestroy()
    {
        base.OnObjectDestroy();
    }
}
