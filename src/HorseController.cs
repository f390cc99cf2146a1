/*
 * Runs a horse jumping game. Go enables the scrolling UV textures and the run trigger while
 * objJump moves along a looping track, and Jump together with the trigger zones named "jump" and
 * "stop" decides between jumping and stopping. A stop halts the scrolling, then GoToStart plays
 * the scene backward until objJump is back at startPos, and GoAgain resumes running. Most state is
 * held in boolean flags that Update clears as the animator enters its run, jump and stop states,
 * and StopGame resets everything when the page is lost.
 */
using UnityEngine;
using System.Collections;

public class HorseController : BaseSceneController
{
    /// <summary>
    /// Objects whose AnimatedUVs scroll; their uvAnimationRate is negated during the backward run
    /// and negated back by whichever path ends it.
    /// </summary>
    public GameObject[] animatedObj;

    public float speed = 1f;
    /// <summary>
    /// Bounds for objJump's local x: running moves it from startPos toward endPos and wraps back,
    /// and the backward run brings it up to startPos.
    /// </summary>
    public float startPos = 16f;
    public float endPos = -16f;

    public Animator anim;
    public GameObject objJump;

    /// <summary>
    /// isRun moves the track, isJumpOn marks the horse inside a jump zone, isJump records a press
    /// made there, isStop marks a jump zone reached mid-jump, and block marks a stop already
    /// started from a stop zone.
    /// </summary>
    private bool isRun = false;
    private bool isJumpOn = false;
    private bool isJump = false;
    private bool isStop = false;
    private bool block = false;

    private bool isGoStart = false;
    private bool isGameStart = false;

    public float jumpPos;

    //buttons
    public GameObject btnStart;
    public GameObject btnJump;
    public GameObject btnStop;

    private void Start()
    {
    }

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();
        // The shared book theme is looked up lazily when no source is assigned.
        if (!mainThemeSource) {
            mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
        }
        mainThemeSource.Play();
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();

        if (!mainThemeSource) {
            mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
        }

        if (mainThemeSource)
            mainThemeSource.Pause();

        // Losing the page also ends the game and resets the scene.
        StopGame();
    }

    public AudioSource mainThemeSource;

    public override void Update()
    {
        base.Update();

        // Entering run clears the jump bools and the stop flags so the next zone starts fresh.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("run") && !anim.IsInTransition(0))
        {
            anim.ResetTrigger("run");
            anim.SetBool("jumpStop", false);
            anim.SetBool("jumpRun", false);
            isStop = false;
            block = false;
        }
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("runMiror") && !anim.IsInTransition(0))
        {
            anim.ResetTrigger("runMiror");
        }
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("jump") && !anim.IsInTransition(0))
        {
            anim.ResetTrigger("jump");

            // Past 70% of the jump the horse either goes on into run or, if a jump zone was
            // reached mid-jump, lands into stop; block skips this when a stop zone has already
            // started the stop.
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.7f)
            {
                if (!isStop)
                {
                    anim.SetBool("jumpStop", false);
                    anim.SetBool("jumpRun", true);
                }
                else
                {
                    if (!block)
                    {
                        anim.SetBool("jumpStop", true);
                        anim.SetBool("jumpRun", false);
                        isRun = false;
                        isJumpOn = false;
                        isJump = false;
                        Stop();
                    }
                }
            }
        }
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("stop") && !anim.IsInTransition(0))
        {
            anim.ResetTrigger("stop");
            anim.SetBool("jumpStop", false);
            anim.SetBool("jumpRun", false);
            isStop = false;
            block = false;
        }

        if (isRun)
        {
            // objJump is moved on its own y axis while the bound is tested on local x, and past
            // endPos it wraps to startPos, which makes the track endless.
            if (objJump.transform.localPosition.x > endPos)
            {
                objJump.transform.Translate(new Vector3(0, -Time.deltaTime * speed, 0));
            }
            else
            {
                objJump.transform.localPosition = new Vector3(startPos, objJump.transform.localPosition.y, objJump.transform.localPosition.z);
            }
        }

        if (isGoStart)
        {
            // This is the backward run. When objJump reaches startPos the UV rates are negated
            // back to forward, scrolling pauses, and GoAgain restarts the run 2 seconds later.
            if (objJump.transform.localPosition.x < startPos)
            {
                objJump.transform.Translate(new Vector3(0, Time.deltaTime * speed, 0));
                btnJump.SetActive(false);
            }
            else
            {
                for (int i = 0; i < animatedObj.Length; i++)
                {
                    animatedObj[i].GetComponent<AnimatedUVs>().uvAnimationRate.x = animatedObj[i].GetComponent<AnimatedUVs>().uvAnimationRate.x * -1;
                    animatedObj[i].GetComponent<AnimatedUVs>().uvAnimationRate.y = animatedObj[i].GetComponent<AnimatedUVs>().uvAnimationRate.y * -1;
                    animatedObj[i].GetComponent<AnimatedUVs>().enabled = false;
                }
                isGoStart = false;
                btnJump.SetActive(true);
                anim.SetTrigger("idle");
                StartCoroutine(GoAgain());
            }
        }
    }

    public void GameStart()
    {
        // Moves the horse to its play position at scale 1; StopGame puts it back at the origin at
        // scale 1.5.
        anim.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        anim.gameObject.transform.localPosition = new Vector3(-7.73f, 0f, 0f);
        btnStop.SetActive(true);
        btnJump.SetActive(true);
        btnStart.SetActive(false);
        StartCoroutine(GoAgain());
    }

    public void StopGame()
    {
        anim.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
        anim.gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        if (btnStop) {
            btnStop.SetActive(false);
        }
        btnJump.SetActive(false);
        btnStart.SetActive(true);

        for (int i = 0; i < animatedObj.Length; i++)
        {
            animatedObj[i].GetComponent<AnimatedUVs>().enabled = false;
        }
        isRun = false;
        isJumpOn = false;
        isJump = false;

        // GoToStart negated the UV rates when it set isGoStart, so they are negated back before
        // the flag is cleared.
        if (isGoStart)
        {
            for (int i = 0; i < animatedObj.Length; i++)
            {
                animatedObj[i].GetComponent<AnimatedUVs>().uvAnimationRate.x = animatedObj[i].GetComponent<AnimatedUVs>().uvAnimationRate.x * -1;
                animatedObj[i].GetComponent<AnimatedUVs>().uvAnimationRate.y = animatedObj[i].GetComponent<AnimatedUVs>().uvAnimationRate.y * -1;
            }
        }
        isGoStart = false;

        objJump.transform.localPosition = new Vector3(startPos, objJump.transform.localPosition.y, objJump.transform.localPosition.z);

        // Cancels a pending GoAgain or GoToStart so it cannot restart the run after the reset.
        StopAllCoroutines();
        anim.SetTrigger("idle");
    }

    IEnumerator GoAgain()
    {
        yield return new WaitForSeconds(2);
        Go();
        anim.ResetTrigger("jump");
        isJumpOn = false;
        isJump = false;
    }

    public void Go()
    {
        for (int i = 0; i < animatedObj.Length; i++)
        {
            animatedObj[i].GetComponent<AnimatedUVs>().enabled = true;
        }
        anim.SetTrigger("run");
        isRun = true;
    }

    public void Stop()
    {
        for (int i = 0; i < animatedObj.Length; i++)
        {
            animatedObj[i].GetComponent<AnimatedUVs>().enabled = false;
        }
        // Scrolling halts at once; GoToStart runs the scene backward 2 seconds later.
        StartCoroutine(GoToStart());
    }

    IEnumerator GoToStart()
    {
        yield return new WaitForSeconds(2);
        for (int i = 0; i < animatedObj.Length; i++)
        {
            // Negating both rates makes the textures scroll the opposite way while the horse plays
            // runMiror.
            animatedObj[i].GetComponent<AnimatedUVs>().uvAnimationRate.x = animatedObj[i].GetComponent<AnimatedUVs>().uvAnimationRate.x * -1;
            animatedObj[i].GetComponent<AnimatedUVs>().uvAnimationRate.y = animatedObj[i].GetComponent<AnimatedUVs>().uvAnimationRate.y * -1;
            animatedObj[i].GetComponent<AnimatedUVs>().enabled = true;
        }
        isGoStart = true;
        anim.SetTrigger("runMiror");
    }

    public void Jump()
    {

        // Inside a jump zone the press is stored in isJump and handled when the stop zone is hit;
        // anywhere else the jump fires at once.
        if (isJumpOn)
        {
            isJump = true;
        }
        else
        {
            anim.SetTrigger("jump");
            Debug.Log("jump");
        }
    }

    public void OnTriggerEnter(Collider col)
    {
        // A jump zone reached while already jumping sets isStop, so Update lands the horse into
        // stop after 70% of the jump; otherwise it opens the window for a stored press.
        if (col.gameObject.name == "jump")
        {
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("jump") && !anim.IsInTransition(0))
            {
                isStop = true;
            }
            else
            {
                isJumpOn = true;
            }
        }
        if (col.gameObject.name == "stop")
        {
            // With a stored press, a horse still in jump stops here with block set; otherwise the
            // stored jump is triggered now.
            if (isJump)
            {
                if (anim.GetCurrentAnimatorStateInfo(0).IsName("jump"))
                {
                    block = true;
                    anim.SetBool("jumpStop", true);
                    anim.SetBool("jumpRun", false);
                    isRun = false;
                    isJumpOn = false;
                    isJump = false;
                    Stop();
                }
                else
                {
                    anim.SetTrigger("jump");
                    isJumpOn = false;
                    isJump = false;
                }

            }
            else
            {
                // Without a stored press, a jump less than 70% done stops the horse and returns
                // early; in every other case the stop trigger plays and the run ends.
                if (anim.GetCurrentAnimatorStateInfo(0).IsName("jump"))
                {
                    if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.7f)
                    {
                        block = true;
                        anim.SetBool("jumpStop", true);
                        anim.SetBool("jumpRun", false);
                        isRun = false;
                        isJumpOn = false;
                        isJump = false;
                        Stop();
                        return;
                    }
                }
                anim.SetTrigger("stop");
                isRun = false;
                isJumpOn = false;
                isJump = false;
                Stop();
            }

        }
    }
}
