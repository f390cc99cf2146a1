/*
 * Runs a magic page that shares the arena with other pages. When found it parents the arena here;
 * the first time it plays a one-second smoke burst before showing the magic object and firing its
 * first animation, and later finds go straight to idle. Focus1 and Focus2 set animator triggers
 * that Update clears once their states begin. Losing the page hides everything, freezes the
 * animator and pauses the book theme.
 */
using UnityEngine;
using System.Collections;

public class MagicController : BaseSceneController
{
    public Animator anim;
    public GameObject particleSmoke;
    public GameObject objMagic;
    public GameObject shadowProector;
    public AudioSource mainThemeSource;
    public Animator animatorArena;
    public GameObject arenaObjects;

    /// <summary>
    /// Cleared after the first find, so the smoke intro plays once per component.
    /// </summary>
    private bool isFirst = true;

    public override void OnTrackingFoundAction()
    {
        if (animatorArena == null)
        {
            animatorArena = Singleton<ComponentGetter>.Instance.arenaAnimator;
            arenaObjects = Singleton<ComponentGetter>.Instance.arenaObjectsToOff;
        }
        arenaObjects.SetActive(true);
        animatorArena.transform.parent = transform;
        animatorArena.transform.localPosition = new Vector3(0f, 0.17f, 0f);
        animatorArena.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        animatorArena.transform.localScale = new Vector3(1f, 1f, 1f);

        anim.enabled = true;
        Debug.Log(isFirst.ToString());
        if (isFirst)
        {
            // Hidden until Smoke shows it once the smoke is stopped.
            objMagic.SetActive(false);
            isFirst = false;
            StartCoroutine(Smoke());
        }
        else
        {
            anim.SetTrigger("idle");
            objMagic.SetActive(true);
            shadowProector.SetActive(true);
        }

        base.OnTrackingFoundAction();
        if (!mainThemeSource) {
            mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
        }
        mainThemeSource.Play();
    }

    public override void OnTrackingLostAction()
    {
        if (animatorArena == null)
        {
            animatorArena = Singleton<ComponentGetter>.Instance.arenaAnimator;
            arenaObjects = Singleton<ComponentGetter>.Instance.arenaObjectsToOff;
        }
        arenaObjects.SetActive(false);
        // The arena pose is reset before detaching, so the next page starts from a neutral
        // transform.
        animatorArena.transform.localScale = new Vector3(1f, 1f, 1f);
        animatorArena.transform.localPosition = new Vector3(0f, 0f, 0f);
        animatorArena.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        animatorArena.transform.parent = null;
        anim.enabled = false;

        base.OnTrackingLostAction();
        objMagic.SetActive(false);
        shadowProector.SetActive(false);
        if (!mainThemeSource) {
            mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
        }

        if (mainThemeSource) {
            mainThemeSource.Pause();
        }
    }

    public override void OnObjectDestroy()
    {
        base.OnObjectDestroy();
    }


    // Use this for initialization
    void Start()
    {
        // Start also fetches the arena references, and the tracking handlers repeat the lookup if
        // they run with none set.
        animatorArena = Singleton<ComponentGetter>.Instance.arenaAnimator;
        arenaObjects = Singleton<ComponentGetter>.Instance.arenaObjectsToOff;
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
        // Both triggers are cleared in either focus state, so a press made during one focus does
        // not queue the other.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("focus_1"))
        {
            anim.ResetTrigger("focus1");
            anim.ResetTrigger("focus2");
        }
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("focus_2"))
        {
            anim.ResetTrigger("focus1");
            anim.ResetTrigger("focus2");
        }
    }

    public void Focus1()
    {
        anim.SetTrigger("focus1");
    }

    public void Focus2()
    {
        anim.SetTrigger("focus2");
    }

    IEnumerator Smoke()
    {
        particleSmoke.GetComponent<ParticleSystem>().Play();
        // After one second the smoke stops, and the object and its shadow appear together with the
        // first trigger.
        yield return new WaitForSeconds(1);
        particleSmoke.GetComponent<ParticleSystem>().Stop();
        objMagic.SetActive(true);
        shadowProector.SetActive(true);
        anim.SetTrigger("first");
    }
}
