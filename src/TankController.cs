/*
 * Controls a tank page. PressLeft and PressRight set a turn direction and start the turning clip,
 * and Update turns bash one degree about its local Y axis each frame within a limited arc. Shot
 * fires once, then cannot fire again until the Fire state nears its end. While fireBlock is set
 * the turret does not turn, and each button press clears the opposite direction.
 */
using UnityEngine;
using DG.Tweening;

public class TankController : BaseSceneController 
{
    #region Serialized fields
    public AudioClip[] audioArray;
    #endregion // Serialized fields

    #region Private fields
    private AudioSource audio;
    private bool left;
    private bool right;
    /// <summary>
    /// Set by Shot and cleared past 0.95 of the Fire state or on tracking loss. While set, it
    /// blocks both firing and turning.
    /// </summary>
    private bool fireBlock;
    #endregion // Private fields

    public Animator anim;
    public GameObject bash;

    #region MonoBehaviour functions
    void Start()
    {
        // An Animator assigned in the inspector takes priority. Otherwise the first one found on
        // this object or its children is used.
        if(!anim)
        {
            anim = GetComponentInChildren<Animator>();
        }
        audio = GetComponent<AudioSource>();
        left = false;
        right = false;
        fireBlock = false;
    }    

    public override void Update()
    {
        base.Update();

        if (!fireBlock)
        {
            if (left && !right)
            {
                // eulerAngles.y lies in 0..360, so the allowed arc runs from 290 up through 360
                // and from 0 to 70, about ±70 degrees. Example: at y 0, turning left gives -1,
                // which passes the ≤ 70 test and reads back as 359 on the next frame. At y 70,
                // turning right gives 71, which is refused, so the turret stops. The step is per
                // frame, so turn speed follows the frame rate.
                Vector3 euler = new Vector3(bash.transform.localRotation.eulerAngles.x, bash.transform.localRotation.eulerAngles.y - 1, bash.transform.localRotation.eulerAngles.z);

                if (euler.y >= 290 || euler.y <= 70)
                {
                    bash.transform.localRotation = Quaternion.Euler(euler.x, euler.y, euler.z);
                }
            }
            if (right && !left)
            {
                Vector3 euler = new Vector3(bash.transform.localRotation.eulerAngles.x, bash.transform.localRotation.eulerAngles.y + 1, bash.transform.localRotation.eulerAngles.z);

                if (euler.y >= 290 || euler.y <= 70)
                {
                    bash.transform.localRotation = Quaternion.Euler(euler.x, euler.y, euler.z);
                }
            }
        }

        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Fire"))
        {
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.95f)
            {
                fireBlock = false;
            }
        }
    }
    #endregion // MonoBehaviour functions

    #region Trackable Behaviours
    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();

        // Clears held-button and fire state, and stops the motor sound, since a button release can
        // be missed while the page is not visible.
        fireBlock = false;
        left = false;
        right = false;
        audio.Stop();
    }

    public override void OnObjectDestroy()
    {
        base.OnObjectDestroy();
    }
    #endregion Trackable Behaviours

    #region Public Methods
    public void Shot()
    {
        if (!fireBlock)
        {
            // The trigger and sound are issued only when no shot is running. The direction flags
            // below are cleared either way.
            anim.SetTrigger("fire");

            audio.clip = audioArray[0];
            audio.PlayOneShot(audio.clip);
            fireBlock = true;
        }

        // Firing ends any turn in progress, even when the shot itself was blocked.
        left = false;
        right = false;
    }

    public void PressLeft()
    {
        left = true;
        right = false;

        // Index 1 is the turning sound and index 0 the shot sound, so audioArray needs at least
        // two clips.
        audio.clip = audioArray[1];
        audio.Play();
    }

    public void PressRight()
    {
        left = false;
        right = true;

        audio.clip = audioArray[1];
        audio.Play();
    }

    public void CancelLeft()
    {
        // Both cancel methods clear both directions, so releasing either button stops any turn.
        left = false;
        right = false;

        audio.Stop();
    }

    public void CancelRight()
    {
        left = false;
        right = false;

        audio.Stop();
    }
    #endregion // Public Methods
}
