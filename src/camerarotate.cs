/*
 * While the left button is held, yaws this object by horizontal mouse movement and pitches the
 * child camera by vertical movement. The pitch is kept in a field and written over the camera's
 * local rotation each frame.
 */
using UnityEngine;

/// <summary>
/// 拖动鼠标(或单指)旋转视角：左右转身体，上下转相机(限制俯仰角)
/// </summary>
public class camerarotate : MonoBehaviour
{
    public float speed = 3f;
    public float minPitch = -60f;
    public float maxPitch = 60f;
    public Camera rotateCamera;

    private float m_pitch = 0;

    void Start()
    {
        if (rotateCamera == null)
        {
            rotateCamera = GetComponentInChildren<Camera>();
        }
    }

    void Update()
    {
        if (!Input.GetMouseButton(0))
        {
            return;
        }
        transform.Rotate(0, Input.GetAxis("Mouse X") * speed, 0);
        if (rotateCamera != null)
        {
            // Subtracting Mouse Y makes an upward drag look up. Example: speed 3 and Mouse Y 2
            // lower the pitch by 6 degrees, then clamp it to the limits.
            m_pitch = Mathf.Clamp(m_pitch - Input.GetAxis("Mouse Y") * speed, minPitch, maxPitch);
            rotateCamera.transform.localRotation = Quaternion.Euler(m_pitch, 0, 0);
        }
    }
}
