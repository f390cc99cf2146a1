
/*
 * Animates a bear on a tracked target and lets SwitchContent swap between bear and Kremlin
 * content. Start shows the bear and launches an endless coroutine. Every couple of seconds, when
 * animator layer 1 is in its Default state, it fires a random jaw or head trigger that differs
 * from the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BearController : BaseSceneController
{
    public Animator bearAnimator;
    public GameObject bearContent;
    public GameObject kremlinContent;

    private bool isNowKremlin = false;
    private int prevAction = -1;

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();
        bearAnimator.enabled = true;
    }

    public override void OnTrackingLostAction()
    {
        bearAnimator.enabled = false;
        base.OnTrackingLostAction();
    }

    void Start()
    {
        StartCoroutine(MakeBearMove(2));
        bearContent.SetActive(true);
        kremlinContent.SetActive(false);
    }

    IEnumerator MakeBearMove(float waitTime)
    {
        while (true)
        {
            yield return new WaitForSeconds(waitTime);
            // A new action is fired only when layer 1 is back in Default, so it waits for the
            // previous one to finish.
            if (bearAnimator.GetCurrentAnimatorStateInfo(1).IsName("Default"))
            {
                int random = -1;
                do
                {
                    // Range with int bounds excludes 3, giving 0, 1 or 2. The loop redraws until
                    // the value differs from prevAction, which starts at -1, so the first draw is
                    // always kept.
                    random = UnityEngine.Random.Range(0, 3);
                } while (prevAction == random);
                prevAction = random;

                Debug.Log("I generate: " + random);

                switch (random)
                {
                    case 0:
                        bearAnimator.SetTrigger("MakeJaw");
                        break;
                    case 1:
                        bearAnimator.SetTrigger("MakeLeftHead");
                        break;
                    case 2:
                        bearAnimator.SetTrigger("MakeRightHead");
                        break;
                }
            }
        }
    }

    public void SwitchContent()
    {
        // isNowKremlin starts false, so the first call shows the Kremlin content and hides the
        // bear.
        isNowKremlin = !isNowKremlin;
        bearContent.SetActive(!isNowKremlin);
        kremlinContent.SetActive(isNowKremlin);
    }
}
