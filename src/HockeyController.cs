
/*
 * Lets the user steer a hockey player on a tracked target. A tap on the scene sends the player
 * walking to that point, while a tap on the ball or GoToBall sends it to take the ball into its
 * hand. KickBall starts a strike, and ForceToBall launches the ball along the player's facing.
 * Update moves the player through UpdateMove while goMove holds and shows the Go or Shot button to
 * match whether the ball is held. A goal, flagged through isGoal from outside, plays a sound and
 * puts the ball back after two seconds.
 */
using System.Collections;

using TouchScript.Gestures;

using UnityEngine;

public class HockeyController : BaseSceneController
{
    public TapGesture gesture;

    public Animator anim;

    public float _speed = 1.0f;
    /// <summary>
    /// Distance from the ball at which the walk ends and the ball is taken into the hand.
    /// </summary>
    public float disctanceHand = 1.0f;
    public float forseShot = 1000.0f;

    private bool goMove;
    /// <summary>
    /// True while the ball is parented to the hand bone. It picks walkBall over walk and decides
    /// which button Update shows.
    /// </summary>
    public bool isBallHand;

    private Vector3 _positionMove;

    public GameObject moveObj;

    public bool goToBall;

    public bool ballMove;

    public GameObject ball;

    public Transform boneHand;

    public Vector3 defaultPos;

    public bool isGoal;

    public GameObject btnGo;

    public GameObject btnShot;

    public AudioSource audioSource;
    public AudioClip[] audioArray;

    public AudioSource audioBack;

    void OnEnable()
    {
        gesture.Tapped += tappedHandler;
    }

    void OnDisable()
    {
        gesture.Tapped -= tappedHandler;
    }

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();
        anim.enabled = true;

        audioSource.UnPause();

        audioBack.Play();
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();
        anim.enabled = false;

        if(audioSource.isPlaying)
        {
            audioSource.Pause();
        }

        audioBack.Pause();
    }

    void tappedHandler(object sender, System.EventArgs e)
    {
        // Taps are ignored during the strike state or any layer 0 transition, so a new walk cannot
        // interrupt a kick.
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("strike") && !anim.IsInTransition(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, 10000))
            {
                // A hit on the ball starts a pickup unless a goal is pending. Any other hit
                // becomes a walk target, even while a goal is pending.
                if (hit.collider.gameObject.name == "ball" )
                {
                    if (!isGoal)
                    {
                        // Stopping coroutines cancels a waiting Goal reset. The ball is made
                        // kinematic with gravity off, so it stays put while the player walks to
                        // it.
                        StopAllCoroutines();
                        Debug.Log("sphere");
                        ball.GetComponent<Rigidbody>().useGravity = false;
                        ball.GetComponent<Rigidbody>().isKinematic = true;
                        _positionMove = ball.transform.position;
                        goToBall = true;
                        ballMove = true;
                        goMove = true;
                        if (isBallHand)
                        {
                            anim.SetBool("walkBall", true);
                        }
                        else
                        {
                            anim.SetBool("walk", true);
                        }
                        anim.SetBool("idle", false);
                    }
                }
                else
                {
                    _positionMove = hit.point;
                    goToBall = false;
                    ballMove = false;
                    goMove = true;
                    if (isBallHand)
                    {
                        anim.SetBool("walkBall", true);
                    }
                    else
                    {
                        anim.SetBool("walk", true);
                    }
                    anim.SetBool("idle", false);
                }
                // The target is flattened to height 0, so the player moves only in the horizontal
                // plane: a ball at (2, 0.3, 5) gives the target (2, 0, 5).
                _positionMove = new Vector3(_positionMove.x, 0 , _positionMove.z);
            }
        }
    }

    public override void Update()
    {
        base.Update();

        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("strike") && !anim.IsInTransition(0) && goMove)
        {
            UpdateMove();
        }

        if (isGoal && !isBallHand)
        {
            StartCoroutine(Goal());
        }

        // The Shot button shows only with the ball in hand and no strike playing. The Go button
        // shows only with an empty hand and no strike playing.
        if(isBallHand)
        {
            if(!anim.GetCurrentAnimatorStateInfo(0).IsName("strike"))
            {
                btnShot.SetActive(true);
            }
            else
            {
                btnShot.SetActive(false);
            }
        }
        else
        {
            btnShot.SetActive(false);
        }

        if(!anim.GetCurrentAnimatorStateInfo(0).IsName("strike") && !isBallHand)
        {
            btnGo.SetActive(true);
        }
        else
        {
            btnGo.SetActive(false);
        }
    }

    void UpdateMove()
    {
        float distance = (_positionMove - moveObj.transform.position).magnitude;

        // On a pickup within disctanceHand, the player turns to face the ball and the ball is
        // parented to the hand bone at defaultPos. The walk ends, isBallHand is set, and return
        // skips the normal step for this frame.
        if (distance <= disctanceHand && goToBall)
        {
            Vector3 forwBall = _positionMove - moveObj.transform.position;
            forwBall.Normalize();
            Quaternion rotForwBall = Quaternion.LookRotation(forwBall);
            if (moveObj.transform.rotation != rotForwBall)
            {
                moveObj.transform.rotation = rotForwBall;
            }
            ball.transform.parent = boneHand;
            ball.transform.localPosition = defaultPos;

            Debug.Log(ball.transform.localPosition);

            anim.SetBool("idle", true);
            anim.SetBool("walk", false);
            anim.SetBool("walkBall", false);
            goMove = false;
            goToBall = false;
            isBallHand = true;
            return;
        }

        // If the remaining distance fits in one frame's step, the player snaps to the target
        // instead of overshooting. With _speed 1 and a 0.02 s frame the step is 0.02, so a
        // distance of 0.015 snaps while 0.5 keeps walking.
        if (distance <= _speed * Time.deltaTime)
        {
            moveObj.transform.position = _positionMove;
            anim.SetBool("idle", true);
            anim.SetBool("walk", false);
            anim.SetBool("walkBall", false);
            goMove = false;
        }
        else
        {
            Vector3 forw = _positionMove - moveObj.transform.position;
            forw.Normalize();
            Quaternion rotForw = Quaternion.LookRotation(forw);
            moveObj.transform.rotation = rotForw;
            moveObj.transform.position += forw * _speed * Time.deltaTime;
        }
    }

    /// <summary>
    /// This only acts with the ball in hand. The kick trigger leads to the strike state, which
    /// holds back taps, moves and the Go button until it ends.
    /// </summary>
    public void KickBall()
    {
        if (isBallHand)
        {
            anim.SetTrigger("kick");
            anim.SetBool("idle", false);
            anim.SetBool("walk", false);
            anim.SetBool("walkBall", false);
            isBallHand = false;
            goMove = false;
        }
    }

    /// <summary>
    /// The ball is reparented to this object keeping its world position, and its physics is
    /// restored. A force of forseShot along the player's forward direction then launches it.
    /// </summary>
    public void ForceToBall()
    {
        ball.transform.SetParent(transform, true);
        ball.GetComponent<Rigidbody>().useGravity = true;
        ball.GetComponent<Rigidbody>().isKinematic = false;
        ball.GetComponent<Rigidbody>().AddForce(moveObj.transform.forward * forseShot);
        isBallHand = false;
    }

    /// <summary>
    /// Plays the first clip of audioArray unless the source is already playing. After two seconds
    /// it moves the ball to local (-7, 0, 0) under its current parent and clears isGoal. Update
    /// starts it while a goal is flagged and the ball is not in hand.
    /// </summary>
    IEnumerator Goal()
    {
        if(!audioSource.isPlaying)
        {
            audioSource.clip = audioArray[0];
            audioSource.Play();
        }
        yield return new WaitForSeconds(2.0f);
        ball.transform.localPosition = new Vector3(-7, 0, 0);
        isGoal = false;
    }
 
    /// <summary>
    /// Button route to the same pickup as a tap on the ball, with the strike, transition and
    /// pending-goal checks in one condition.
    /// </summary>
    public void GoToBall()
    {
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("strike") && !anim.IsInTransition(0) && !isGoal)
        {
            StopAllCoroutines();
            Debug.Log("sphere");
            ball.GetComponent<Rigidbody>().useGravity = false;
            ball.GetComponent<Rigidbody>().isKinematic = true;
            _positionMove = ball.transform.position;
            goToBall = true;
            ballMove = true;
            goMove = true;
            if (isBallHand)
            {
                anim.SetBool("walkBall", true);
            }
            else
            {
                anim.SetBool("walk", true);
            }
            anim.SetBool("idle", false);

            _positionMove = new Vector3(_positionMove.x, 0, _positionMove.z);
        }
    }

    /// <summary>
    /// Uses the same source as Goal, replacing whatever clip it held with the second clip of
    /// audioArray.
    /// </summary>
    public void SoundOn()
    {
        audioSource.clip = audioArray[1];
        audioSource.Play();
    }
}
