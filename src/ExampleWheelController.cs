using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    // This script is for demonstration purposes only
    public float acceleration; // The engine will apply this force to the wheel
    public Renderer motionVectorRenderer; // This script changes the motion amount of the motion vectors on the shader

    private Rigidbody m_Rigidbody; // The rigid body of the wheel

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // The angular velocity cap is raised to 100 so the wheel can spin fast enough to reach the
        // blur limit.
        m_Rigidbody.maxAngularVelocity = 100.0f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            // Up applies negative x torque. Because speed negates angularVelocity.x, that gives
            // positive motion.
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0, 0), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0, 0), ForceMode.Acceleration);
        }
        // Scales the speed down so that 25 rad/s maps to the 0.25 clamp. Any faster spin leaves
        // the blur at its maximum.
        float speed = -m_Rigidbody.angularVelocity.x / 100f;

        // Motion amount is simply the speed of the wheel, clamped so the blur does not exceed a maximum amount
        var uMotionAmount = speed;
        uMotionAmount = Mathf.Clamp(uMotionAmount, -0.25f, 0.25f);

        if(motionVectorRenderer)
        {
            // Renderer.material uses a per-renderer material instance, so other renderers sharing
            // the material keep their value.
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(uMotionAmount, -0.25f, 0.25f));
        }
    }

    static class Uniforms
    {
        /// <summary>
        /// The property ID is looked up once, so SetFloat does no string lookup each frame.
        /// </summary>
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }
}
