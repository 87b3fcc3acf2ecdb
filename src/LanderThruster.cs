using UnityEngine;

/// <summary>
/// A lander's throttled engine: pushes the body it sits on along the thruster's forward, by
/// Throttle (-1 to 1, so a negative throttle pushes back) times its power, every physics step.
/// </summary>
public class LanderThruster : MonoBehaviour
{
    public float Throttle;
    private float power = 10f;
    private Rigidbody rb;

    void Start()
    {
        rb = GetComponentInParent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        rb.AddForceAtPosition(transform.forward * Throttle * power, transform.position, ForceMode.Force);
    }
}
