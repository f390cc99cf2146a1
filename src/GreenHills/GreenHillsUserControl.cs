using GreenHills;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Utility;
using Random = UnityEngine.Random;

namespace GreenHills
{
    /// <summary>
    /// Reads joystick input every frame, moves and turns objectToMoveTransform, and forwards jump
    /// requests to the character in FixedUpdate.
    /// </summary>
    [RequireComponent(typeof(GreenHillsCharacter))]
    public class GreenHillsUserControl : MonoBehaviour
    {
        private GreenHillsCharacter m_Character; // A reference to the GreenHillsCharacter on the object
        private Transform m_Cam;                  // A reference to the main camera in the scenes transform
        private Vector3 m_CamForward;             // The current forward direction of the camera
        private Vector3 m_Move;
        private bool m_Jump;
        private Vector2 m_Input;
        private Vector3 m_MoveDir;
        
        private LerpControlledBob m_JumpBob = new LerpControlledBob();
        private Vector3 m_GroundNormal = Vector3.zero;
        
        public Transform objectToMoveTransform;
        public Animator rabbit_Animator;
        public float speed = 5f;
        public float lookSpeed = 5f;
        
        // Use this for initialization
        private void Start()
        {
           

            if (Camera.main != null)
            {
                m_Cam = Camera.main.transform;
            }
            else
            {
                Debug.LogWarning(
                    "Warning: no main camera found. Third person character needs a Camera tagged \"MainCamera\", for camera-relative controls.");
            }
         
            // get the third person character ( this should never be null due to require component )
            m_Character = GetComponent<GreenHillsCharacter>();
        }


        // Fixed update is called in sync with physics
        private void FixedUpdate()
        {
            // pass all parameters to the character control script
            m_Character.Move(m_Move, m_Jump);
            // Jump is cleared only after physics has consumed it, so a press in Update is not lost
            // between fixed steps.
            m_Jump = false;
        }
        // Update is called once per frame
        private void Update()
        {
            // Once set, the jump flag is not overwritten by a later frame with no press until
            // FixedUpdate clears it.
            if (!m_Jump)
            {
                m_Jump = CrossPlatformInputManager.GetButtonDown("Jump");
            }

            float h = CrossPlatformInputManager.GetAxis("Horizontal");
            float v = CrossPlatformInputManager.GetAxis("Vertical");
            m_Input = new Vector2(h, v);

            // normalize input if it exceeds 1 in combined length:
            if (m_Input.sqrMagnitude > 1)
            {
                m_Input.Normalize();
            }

            // calculate move direction
            Vector3 vectorVal = transform.forward * m_Input.y + transform.right * m_Input.x;

            m_MoveDir.x = vectorVal.x * speed;
            m_MoveDir.z = vectorVal.z * speed;
            // Only forward input moves the object; backward input turns without moving.
            if (m_MoveDir.z > 0)
            {
                objectToMoveTransform.Translate(new Vector3(0, 0, speed * Time.deltaTime));

            }
            // Euler x lies in 0–360, so a tilt of -10 degrees reads as 350.
            float angle = objectToMoveTransform.transform.localEulerAngles.x;
            // Free turning is allowed when the x tilt is within 80 degrees of level; past that,
            // turning is allowed in only one direction per side.
            if ((angle > 280f && angle <= 360f)
                || (angle >= 0f && angle < 80f)
                || (angle >= 80f && angle < 180f && h > 0) //move back and right
                || (angle > 180f && angle <= 280f && h < 0))
                objectToMoveTransform.transform.localEulerAngles = new Vector3(
                    objectToMoveTransform.transform.localEulerAngles.x,
                    objectToMoveTransform.transform.localEulerAngles.y + (h * lookSpeed * 0.7f),
                    objectToMoveTransform.transform.localEulerAngles.z);
            // The animator's "Forward" parameter gets the scaled forward speed, e.g. full stick
            // with speed 5 gives 5.
            rabbit_Animator.SetFloat("Forward",m_MoveDir.z);
        }
    }
}
