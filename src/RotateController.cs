/*
 * Turns and jumps an object from flags. Rotate spins it about y for about 2.5 seconds and then
 * snaps it to a target angle, and Jump moves it forward along its z axis at speedJump per second
 * until its local x reaches the mirrored side.
 */
using UnityEngine;

public class RotateController : MonoBehaviour
{
    public float speedRot = 1;
    public float angle = 90;
    public float speedJump = 100;

    public float curTime = 0;
    public bool isRotate = false;
    public bool isJump = false;

    public float dest;

    // Use this for initialization
    void Start()
    {
        dest = transform.localPosition.x;
    }

    // Update is called once per frame
    void Update()
    {
        if (isRotate)
        {
            if (curTime <= 2.5f)
            {
                curTime += Time.deltaTime;
                transform.Rotate(new Vector3(0, -Time.deltaTime * speedRot, 0));
            }
            else
            {
                isRotate = false;
                transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, angle, transform.localEulerAngles.z);
                // Each turn targets 180 degrees more than the last: 90, then 270, then 450.
                angle += 180;
                curTime = 0;
            }
        }
        if (isJump)
        {
            transform.Translate(new Vector3(0, 0, Time.deltaTime * speedJump));
            if (Mathf.Abs(transform.localPosition.x) >= Mathf.Abs(dest))
            {
                isJump = false;
                // Landing flips dest and snaps x to it, so with dest 5 the first landing is at -5
                // and the next at 5.
                dest = -1 * dest;
                transform.localPosition = new Vector3(dest, transform.localPosition.y, transform.localPosition.z);
            }
        }
    }

    public void Rotate()
    {
        isRotate = true;
    }

    public void Jump()
    {
        isJump = true;
    }
}
