using UnityEngine;

/// <summary>
/// The player's car body. Tracks whether its wheels touch the ground, remembers the last velocity
/// while the body is kinematic, fires its rocket thrusters for the start boost and puts the car
/// back on a reset. PlayerControl marks the car this client's player drives.
/// </summary>
public class Racecar : MonoBehaviour
{
    public Rigidbody Rb;
    public bool Grounded;
    public Vector3 VeloMemory;
    public bool PlayerControl = true;
    public bool CanPark = true;
    public Vector3 RespawnPos;
    public DummyCar Dummy;
    public bool WinnerCar;

    private WheelCollider[] wheels;
    private Vector3 startPos;
    private Quaternion startRot;
    // The start boost runs the thrusters at full amount for this long.
    private const float boostTime = 1f;
    private float boostTimer;

    private void Awake()
    {
        Rb = GetComponent<Rigidbody>();
    }

    private void Start()
    {
        wheels = GetComponentsInChildren<WheelCollider>();
        startPos = transform.position;
        startRot = transform.rotation;
    }

    private void FixedUpdate()
    {
        Grounded = false;
        foreach (WheelCollider w in wheels)
        {
            if (w.isGrounded) Grounded = true;
        }

        // A kinematic body reports no motion of its own, so the last real velocity is kept.
        if (!Rb.isKinematic)
        {
            VeloMemory = Rb.velocity;
        }

        if (boostTimer > 0f)
        {
            boostTimer -= Time.deltaTime;
            if (boostTimer <= 0f)
            {
                SetThrusters(false);
            }
        }
    }

    /// <summary>
    /// The release at a run's or event's start: every thruster of the car fires for boostTime.
    /// </summary>
    public void StartBoost()
    {
        boostTimer = boostTime;
        SetThrusters(true);
    }

    /// <summary>
    /// Back to the respawn point (zero means none) or else the start, upright and stopped.
    /// </summary>
    public void ResetCar()
    {
        transform.position = RespawnPos != Vector3.zero ? RespawnPos : startPos;
        transform.rotation = startRot;
        Rb.velocity = Vector3.zero;
        Rb.angularVelocity = Vector3.zero;
        VeloMemory = Vector3.zero;
    }

    private void SetThrusters(bool on)
    {
        foreach (RocketThruster t in GetComponentsInChildren<RocketThruster>())
        {
            t.Active(on, 1f);
        }
    }
}
