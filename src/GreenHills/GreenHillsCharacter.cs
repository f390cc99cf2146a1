/*
 * Physics side of a character. Each Move call raycasts down to decide whether it stands on ground,
 * in water or in the air. From that it either sets an upward jump velocity or adds extra gravity
 * while airborne. Start caches the Rigidbody and Animator and freezes the body's rotation so
 * collisions cannot tip it over.
 */
using System;
using UnityEngine;

namespace GreenHills
{
    [RequireComponent(typeof (Rigidbody))]
    [RequireComponent(typeof (CapsuleCollider))]
    [RequireComponent(typeof(Animator))]
    public class GreenHillsCharacter : MonoBehaviour
    {
        [SerializeField] private float m_JumpPower = 12f; // The force added to the character when it jumps
        [Range(1f, 4f)] [SerializeField] private float m_GravityMultiplier = 2f; // The gravity when the character is in the air
        [SerializeField] private float m_MoveSpeedMultiplier = 10f;
        [SerializeField] private float m_GroundCheckDistance = 1; // The distance to check whether the character is considered grounded

        [SerializeField] private float m_rotateTreshHold = 0.01f; //the minimum value for rotating

        private Rigidbody m_Rigidbody;
        private Animator m_Animator;
        private bool m_IsGrounded;
        private bool m_IsInWater;
        private float preservedY;
        private float aim_angle;
        private float combinedInputValue;

        public Transform root;

        private Vector3 forward;
        private Vector3 sideways;
        private Vector3 resultVelocity;
        private Vector3 localForward;

        private void Start()
        {
            m_Animator = GetComponent<Animator>();
            m_Rigidbody = GetComponent<Rigidbody>();
            m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotation;

        }

        /// <summary>
        /// Jumps with m_JumpPower when grounded; in the air (not in water) gravity is multiplied.
        /// </summary>
        public void Move(Vector3 move, bool jump)
        {
            CheckGroundStatus();
            // Jumping replaces only the vertical velocity, so horizontal speed carries into the
            // jump.
            if (m_IsGrounded && jump)
            {
                m_Rigidbody.velocity = new Vector3(m_Rigidbody.velocity.x, m_JumpPower, m_Rigidbody.velocity.z);
                m_IsGrounded = false;
            }
            else if (!m_IsGrounded && !m_IsInWater)
            {
                // Adds gravity × (multiplier − 1) on top of Unity's own gravity; with the default
                // multiplier of 2, net gravity is doubled.
                m_Rigidbody.AddForce(Physics.gravity * m_GravityMultiplier - Physics.gravity);
            }
        }

        void CheckGroundStatus()
        {
            RaycastHit hitInfo;

            // The ray starts 0.1 above the pivot so it still hits a surface the pivot rests on; it
            // reaches about 0.9 below the pivot with the default distance of 1.
            if (Physics.Raycast(transform.position+ Vector3.up * 0.1f, Vector3.down, out hitInfo, m_GroundCheckDistance))
            {
                // Standing on water counts as not grounded, which blocks jumping and also skips
                // the extra gravity.
                if(hitInfo.transform.tag == "Water")
                {
                    m_IsGrounded = false;
                    m_IsInWater = true;
                }
                else
                {
                    m_IsGrounded = true;
                    m_IsInWater = false;
                }

            }
            else
            {
                m_IsGrounded = false;
                m_IsInWater = false;
            }

        }
    }
}
