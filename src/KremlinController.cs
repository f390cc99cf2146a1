/*
 * Shows the local time with two clock hands, strikes the hour, and runs a move of objToMove along
 * z that is started on request. CheckTime reads hour and minute into fields, UpdateArrow turns the
 * hands, and at minute zero it starts PlaySound, which plays audioSource once per hour with 12 at
 * midnight. ShowMustGoOn puts objToMove at startPos, shows migObj and starts the particles.
 * UpdateMove then slides it each frame until it passes endPos, stops everything and clears block,
 * so the show can be started again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class KremlinController : BaseSceneController
{
    float hour;
    float hourPrev;
    float min;
    float minPrev;
    public Transform hourArrow;
    public Transform minArrow;
    public AudioSource audioSource;
    public AudioSource audioBack;

    public GameObject objToMove;

    private bool goMove;
    public float speed;
    public float startPos;
    public float endPos;

    public ParticleSystem[] particleArray;
    public GameObject migObj;

    private bool block;

    public void CheckTime()
    {
        hour = DateTime.Now.Hour;
        min = DateTime.Now.Minute;
    }

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();
        CheckTime();

        UpdateArrow();
        minPrev = min;
        hourPrev = hour;

        audioBack.Play();
        if (goMove)
        {
            for (int i = 0; i < particleArray.Length; i++)
            {
                particleArray[i].Play();
            }
        }
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();
        
        audioBack.Pause();
    }

    public override void Update()
    {
        base.Update();

        CheckTime();
        // The hands move only when the minute is exactly one past minPrev, or on the wrap from 59
        // to 0; a jump of two or more minutes is not redrawn here, only on the next tracking
        // found.
        if (min == minPrev + 1 || (min == 0 && minPrev == 59))
        {
            UpdateArrow();
            minPrev = min;
            hourPrev = hour;
        }

        if (goMove)
        {
            UpdateMove();
        }
    }

    public void UpdateMove()
    {
        if (objToMove.transform.localPosition.z > endPos)
        {
            objToMove.transform.Translate(new Vector3(0, 0, -Time.deltaTime * speed), Space.World);
        }
        else
        {
            goMove = false;
            for (int i = 0; i < particleArray.Length; i++)
            {
                particleArray[i].Stop();
            }
            migObj.SetActive(false);
            block = false;
        }
    }

    public void UpdateArrow()
    {
        if (hour > 12)
        {
            hour = hour - 12;
        }
        // Hour hand turns 0.5 degree per minute past twelve, plus 90; at 3:30, (3*60+30)/2+90 =
        // 195. Minute hand turns 6 degrees per minute, plus 90, so 30 gives 270.
        hourArrow.localRotation = Quaternion.Euler(0f, 0f, ((hour * 60) + min) / 2 + 90);
        minArrow.localRotation = Quaternion.Euler(0f, 0f, min * 6 + 90);

        if (min == 0)
        {
            StartCoroutine(PlaySound(hour));
        }
    }


    private IEnumerator PlaySound(float count)
    {
        if (count == 0)
        {
            count = 12;
        }
        for (int i = 0; i < count; i++)
        {
            audioSource.Play();
            yield return new WaitForSeconds(2.5f);
        }
    }

    public void ShowMustGoOn()
    {
        if (!block)
        {
            block = true;
            migObj.SetActive(true);
            objToMove.transform.localPosition = new Vector3(objToMove.transform.localPosition.x, objToMove.transform.localPosition.y, startPos);
            goMove = true;
            for (int i = 0; i < particleArray.Length; i++)
            {
                particleArray[i].Play();
            }
        }
    }
}
