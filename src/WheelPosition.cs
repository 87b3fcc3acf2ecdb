/*
 * Makes a wheel's visuals and effects follow its WheelCollider each physics step. The visual child
 * is moved to the collider's pose, and rotateThis is eased toward its rotation. A skid trail and
 * squeal sound follow sideways slip or an active Thruster. WheelPart's emission follows thruster
 * output, but only while the trail is emitting.
 */
using UnityEngine;

public class WheelPosition : MonoBehaviour
{

    WheelCollider wheelColli;
    TrailRenderer trail;
    public Transform rotateThis;
    public RocketThruster Thruster;
    public ParticleSystem WheelPart;
    AudioSource wheelSqueal;
    Rigidbody rb;

    // Use this for initialization
    private void Start()
    {
        wheelColli = GetComponent<WheelCollider>();
        trail = GetComponentInChildren<TrailRenderer>();
        wheelSqueal = GetComponent<AudioSource>();
        rb = GetComponentInParent<Rigidbody>();
        wheelColli.brakeTorque = 0f;
    }

    public void FixedUpdate()
    {
        ApplyLocalPositionToVisuals(wheelColli);
        TrailThings();
        if(WheelPart != null && Thruster != null)
        {
            // Example: thrust 200 and dummyPartAmount 100 give 60 particles per second; the clamp
            // caps the rate at 75.
            float amount = (Thruster.thrust * 0.2f) + (Thruster.dummyPartAmount * 0.2f);
            ParticleSystem.EmissionModule emiss = WheelPart.emission;
            if (!trail.emitting)
            {
                amount = 0f;
            }
            emiss.rateOverTime=Mathf.Clamp(amount,0f,75f);
        }
    }

    private void TrailThings()
    {
        WheelHit wheelHit;

        if (wheelColli.GetGroundHit(out wheelHit))
        {
            // Slip beyond 0.25 either way counts as a skid. Skid squeal starts only above a
            // squared speed of 50 (about 7.07 m/s), while thruster squeal ignores speed.
            if (wheelHit.sidewaysSlip > 0.25f || wheelHit.sidewaysSlip < -0.25f)
            {
                trail.emitting = true;
                if (!wheelSqueal.isPlaying && rb.velocity.sqrMagnitude > 50f)
                {
                    wheelSqueal.pitch = Random.Range(0.7f, 1f);
                    wheelSqueal.Play();
                }
            }
            else
            {
                if (Thruster != null && Thruster.on)
                {
                    trail.emitting = true;
                    if (!wheelSqueal.isPlaying)
                    {
                        wheelSqueal.pitch = Random.Range(0.7f, 1f);
                        wheelSqueal.Play();
                    }
                }
                else
                {
                    trail.emitting = false;
                    if (wheelSqueal.isPlaying)
                    {
                        wheelSqueal.Stop();
                    }
                }
            }
        }
        else
        {
            trail.emitting = false;
            if (wheelSqueal.isPlaying)
            {
                wheelSqueal.Stop();
            }
        }
    }

    private void ApplyLocalPositionToVisuals(WheelCollider collider)
    {
        // The child count is read from this transform and the visual wheel from the collider's
        // transform; they are the same object, since wheelColli comes from GetComponent.
        if (transform.childCount == 0)
        {
            return;
        }

        Transform visualWheel = collider.transform.GetChild(0);

        Vector3 position;
        Quaternion rotation;
        collider.GetWorldPose(out position, out rotation);

        visualWheel.transform.position = position;
        if (rotateThis != null)
        {
            // The factor 1 - exp(-10 dt) eases rotation at a frame-rate-independent rate, while
            // position is set without smoothing.
            rotateThis.rotation = Quaternion.Lerp(rotateThis.rotation, rotation, 1 - Mathf.Exp(-10 * Time.deltaTime));
        }
    }
}
