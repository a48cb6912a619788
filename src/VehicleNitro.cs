/*
 * Pushes the attached Rigidbody forward along its own axis from a key, either once per press or
 * continuously while held, and only while its speed is below maxVelocity.
 */
using UnityEngine;

public class VehicleNitro : MonoBehaviour
{

    public Mode mode;

    public enum Mode
    {
        Acceleration,
        Impulse,
    }


    private Rigidbody m_rigidbody;

    public float value = 10f;
    public float maxVelocity = 50f;
    public KeyCode key = KeyCode.N;

    private void OnEnable()
    {
        m_rigidbody = GetComponent<Rigidbody>();
    }

    void Update()
    {
        if (mode == Mode.Impulse)
        {
            if (Input.GetKeyDown(key))
            {
                // GetKeyDown is true only on the press frame, so Impulse runs in Update;
                // VelocityChange adds value to the speed at once, ignoring mass.
                if (m_rigidbody.velocity.magnitude < maxVelocity) { m_rigidbody.AddRelativeForce(Vector3.forward * value, ForceMode.VelocityChange); }
            }
        }
    }

    void FixedUpdate()
    {
        if (mode == Mode.Acceleration)
        {
            if (Input.GetKey(key))
            {
                // Continuous force belongs in FixedUpdate so it applies per physics step.
                if (m_rigidbody.velocity.magnitude < maxVelocity) { m_rigidbody.AddRelativeForce(Vector3.forward * value, ForceMode.Acceleration); }
            }
        }
    }
}
