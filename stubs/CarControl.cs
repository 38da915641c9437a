// Stand-in for the vehicle-physics package's car component. It drives the car's Rigidbody with a
// simple model: gear times motor drives along the car's forward, brake and handbrake slow it, and
// steering turns it in proportion to its speed.
using UnityEngine;

public class CarControl : MonoBehaviour
{
    public bool readUserInput = true;
    public float steerInput, motorInput, brakeInput, handbrakeInput;
    public int gearInput;

    public float m_acceleration = 10f, m_braking = 20f, m_maxSpeed = 20f, m_turning = 0.25f;

    void FixedUpdate()
    {
        Rigidbody body = rigidbody;
        float speed = Vector3.Dot(body.velocity, transform.forward) + gearInput * motorInput * m_acceleration * Time.deltaTime;
        float brake = (brakeInput + handbrakeInput) * m_braking * Time.deltaTime;
        speed = Mathf.Clamp(Mathf.Abs(speed) > brake ? speed - Mathf.Sign(speed) * brake : 0f, -m_maxSpeed, m_maxSpeed);
        body.velocity = transform.forward * speed;
        body.angularVelocity = Vector3.up * (steerInput * speed * m_turning);
    }
}
