// Stand-in for Unity Standard Assets CrossPlatformInput: input manager and on-screen joystick.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> virtualAxes = new Dictionary<string, float>();

        internal static void SetVirtualAxis(string name, float value) => virtualAxes[name] = value;

        public static float GetAxis(string name)
        {
            float v;
            if (virtualAxes.TryGetValue(name, out v) && v != 0f) return v;
            return Input.GetAxis(name);
        }
    }

    public class Joystick : MonoBehaviour, IDragHandler, IPointerUpHandler
    {
        public int MovementRange = 100;
        Vector3 m_StartPos;

        void Start()
        {
            m_StartPos = transform.position;
        }

        public void ResetStartPos()
        {
            m_StartPos = transform.position;
        }

        public void OnDrag(PointerEventData data)
        {
            Vector3 delta = (Vector3)data.position - m_StartPos;
            delta.z = 0f;
            // The offset is clamped to a circle of radius MovementRange, while the Standard Assets
            // joystick clamps x and y to that range separately, a square.
            delta = Vector3.ClampMagnitude(delta, MovementRange);
            transform.position = m_StartPos + delta;
            CrossPlatformInputManager.SetVirtualAxis("Horizontal", delta.x / MovementRange);
            CrossPlatformInputManager.SetVirtualAxis("Vertical", delta.y / MovementRange);
        }

        public void OnPointerUp(PointerEventData data)
        {
            transform.position = m_StartPos;
            CrossPlatformInputManager.SetVirtualAxis("Horizontal", 0f);
            CrossPlatformInputManager.SetVirtualAxis("Vertical", 0f);
        }
    }
}
