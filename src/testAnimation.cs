/*
 * Points an Animator's left hand at target through inverse kinematics, with weightPos and
 * heightRot as the position and rotation weights.
 */
using UnityEngine;

public class testAnimation : MonoBehaviour
{
    public Animator anim;
    public float weightPos;
    public float heightRot;
    public Transform target;

    // Use this for initialization
    void Start()
    {
	
    }
	
    // Update is called once per frame
    void Update()
    {
	
    }

    /// <summary>
    /// Unity calls this during the IK pass of any layer that has IK enabled.
    /// </summary>
    public void OnAnimatorIK()
    {
        anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, weightPos);
        anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, heightRot);
        anim.SetIKPosition(AvatarIKGoal.LeftHand, target.position);
        anim.SetIKRotation(AvatarIKGoal.LeftHand, target.rotation);
    }
}
