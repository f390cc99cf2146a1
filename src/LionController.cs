/*
 * Runs a lion jump page. While the page is tracked it borrows the shared arena animator and
 * objects, parents them under this page and restores the lion's cached pose. Update shows the
 * aiming arrow and jump button as idle begins, and Jump picks a successful or failed jump from the
 * arrow's tilt. When tracking is lost the arena is released and rotScript's turn and jump state is
 * reset.
 */
using UnityEngine;

public class LionController : BaseSceneController
{
    public GameObject lion;
    public GameObject animArr;
    public GameObject arrowObj;
    Animator anim;
    bool isPovorot = false;

    public RotateController rotScript;

    public float speedJump = 100;
    public float speedRot = 1;
    public float speed = 1;

    public GameObject btnJump;

    /// <summary>
    /// Lion local position and world rotation, applied each time the page is found.
    /// </summary>
    public Vector3 cashePos = new Vector3(0, 0, 0);
    public Vector3 casheRot = new Vector3(0, 0, 0);
    float curTime = 0f;

    public AudioSource mainThemeSource;
    public Animator animatorArena;
    public GameObject arenaObjects;

    public override void OnTrackingFoundAction()
    {
        // Arena references are fetched from ComponentGetter when none are set.
        if (animatorArena == null)
        {
            animatorArena = Singleton<ComponentGetter>.Instance.arenaAnimator;
            arenaObjects = Singleton<ComponentGetter>.Instance.arenaObjectsToOff;
        }
        arenaObjects.SetActive(true);
        // The arena is also reparented by other pages, so it is placed here with this page's own
        // pose and scale.
        animatorArena.transform.parent = transform;
        animatorArena.transform.localPosition = new Vector3(0f, -2.81f, 0.4583206f);
        animatorArena.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        animatorArena.transform.localScale = new Vector3(1.277f, 1.277f, 1.277f);

        base.OnTrackingFoundAction();
        lion.transform.localPosition = cashePos;
        lion.transform.eulerAngles = casheRot;
        if (!mainThemeSource) {
            mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
        }

        if (mainThemeSource) {
            mainThemeSource.Play();
        }
    }

    public override void OnTrackingLostAction()
    {
        if (animatorArena == null)
        {
            animatorArena = Singleton<ComponentGetter>.Instance.arenaAnimator;
            arenaObjects = Singleton<ComponentGetter>.Instance.arenaObjectsToOff;
        }
        arenaObjects.SetActive(false);
        animatorArena.transform.localScale = new Vector3(1, 1, 1);
        animatorArena.transform.localRotation = Quaternion.Euler(0, 0, 0);
        // Detaching returns the arena to the scene root for whichever page is found next.
        animatorArena.transform.parent = null;

        base.OnTrackingLostAction();
        rotScript.isJump = false;
        rotScript.isRotate = false;
        rotScript.curTime = 0;
        rotScript.angle = 90;
        // RotateController flips dest on each landing; forcing it positive means the next landing
        // always snaps to -|dest|, whatever jumps came before.
        if (rotScript.dest < 0)
        {
            rotScript.dest = -rotScript.dest;
        }

        if (!mainThemeSource) {
            mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
        }

        if (mainThemeSource) {
            mainThemeSource.Pause();
        }
    }

    // Use this for initialization
    void Start()
    {
        anim = lion.GetComponent<Animator>();
        animatorArena = Singleton<ComponentGetter>.Instance.arenaAnimator;
        arenaObjects = Singleton<ComponentGetter>.Instance.arenaObjectsToOff;
    }

    // Update is called once per frame
    new void Update()
    {
        base.Update();
        // Each trigger is reset once its state is entered, so one press plays one jump.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("jump"))
        {
            anim.ResetTrigger("jump");
        }
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("jump_fail"))
        {
            anim.ResetTrigger("jumpf");
        }
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("idle"))
        {
            // Only the first 10% of the idle clip counts, so the arrow and button appear as idle
            // begins.
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.1f)
            {
                arrowObj.SetActive(true);
                btnJump.SetActive(true);
            }
        }
    }

    public void Jump()
    {
        // eulerAngles.z lies in 0–360, so this accepts tilts within 30 degrees of upright: 25 or
        // 340 (that is, -20) succeed and 45 fails.
        if ((animArr.GetComponent<RectTransform>().transform.eulerAngles.z < 30) || (animArr.GetComponent<RectTransform>().transform.eulerAngles.z > 330))
        {
            anim.SetTrigger("jump");
        }
        else
        {
            anim.SetTrigger("jumpf");
        }
        arrowObj.SetActive(false);
        btnJump.SetActive(false);
    }
}
