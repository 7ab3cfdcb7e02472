// Stand-in for Unity Standard Assets FirstPersonController: walks and looks from the input axes.
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace UnityStandardAssets.Characters.FirstPerson
{
    public class FirstPersonController : MonoBehaviour
    {
        public float WalkSpeed = 5f;
        const float LookSensitivity = 2f;
        Transform m_Camera;

        void Start()
        {
            Camera cam = GetComponentInChildren<Camera>();
            m_Camera = cam != null ? cam.transform : null;
        }

        void Update()
        {
            transform.Rotate(Vector3.up * (CrossPlatformInputManager.GetAxis("Mouse X") * LookSensitivity));
            if (m_Camera != null) m_Camera.Rotate(Vector3.right * (-CrossPlatformInputManager.GetAxis("Mouse Y") * LookSensitivity));

            Vector3 forward = transform.forward;
            forward.y = 0f;
            Vector3 right = transform.right;
            right.y = 0f;
            Vector3 move = forward.normalized * CrossPlatformInputManager.GetAxis("Vertical") + right.normalized * CrossPlatformInputManager.GetAxis("Horizontal");
            if (move.sqrMagnitude > 1f) move.Normalize();
            // Moves the transform directly, with no gravity or collision, while the Standard
            // Assets controller moves through a CharacterController.
            transform.position += move * WalkSpeed * Time.deltaTime;
        }
    }
}
