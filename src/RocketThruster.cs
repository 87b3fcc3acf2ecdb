/*
 * Pushes the parent Rigidbody each physics step while on is set. Thrust eases toward a target
 * built from Energy, rocketPower and amount. Energy drains while firing, and Active refills it to
 * 1 only while the parent Racecar is grounded, so airborne bursts run down. The same step sets the
 * particle rate and switches the start, loop and end sounds.
 */
using UnityEngine;


public class RocketThruster : MonoBehaviour
{
    public AudioSource rocketStart, rocketOn, rocketEnd;
    public ParticleSystem ThrustPart;
    private float amount = 1f;
    public float Energy = 1f;
    public float rocketPower = 100f;
    private Rigidbody rb;
    private Racecar car;
    public bool on;
    Quaternion startRot;
    public Vector3 offset;
    public float thrust;
    private float powerModifier = 1f;
    public float dummyPartAmount;
    public float OnTimer;

    void Start()
    {
        rb = GetComponentInParent<Rigidbody>();
        car = GetComponentInParent<Racecar>();
        startRot = transform.localRotation;
    }


    private void FixedUpdate()
    {
        // Pins the local rotation to the pose captured in Start, so the push axis cannot drift.
        transform.localRotation = startRot;
        if (on)
        {
            Vector3 randomoffset = Random.insideUnitSphere * 0.333f;
            Vector3 off = transform.rotation * offset;
            float rp = powerModifier;
            // Frame-rate-independent easing: with a 0.02 s step this is 1 - e^-0.14, about 0.13,
            // so thrust closes 13% of the remaining gap per step.
            float lerpSpeed = 1.0f - Mathf.Exp(-7.0f * Time.deltaTime);
            // Full power until Energy falls below 0.1, then it tapers linearly; Energy 0.05 gives
            // power 0.5.
            float power = Energy * 10.0f;
            power = Mathf.Clamp(power, 0.0f, 1.0f);
            thrust = Mathf.Lerp(thrust, power * rocketPower * rp * amount, lerpSpeed);
            // The deltaTime * 60 factor keeps the impulse per second the same for any step length.
            // The contact point is jittered within a 0.333-unit sphere.
            rb.AddForceAtPosition((-transform.forward * thrust * 0.7f) * Time.deltaTime * 60, transform.position + off + randomoffset, ForceMode.Impulse);
            float soundfreq = 0.01f / amount;
            if(soundfreq < 0.01f)
            {
                soundfreq = 0.01f;
            }
            if(soundfreq > 0.2f)
            {
                soundfreq = 0.2f;
            }
            if(OnTimer < 1f)
            {
                OnTimer += Time.deltaTime;
            }
        }
        else
        {
            thrust = 0;
            OnTimer = 0f;
        }
        // Example: thrust 100 and Energy 0.5 give 50 particles per second before the 0–150 clamp.
        float parts = (thrust * Energy) + dummyPartAmount;
        var emission = ThrustPart.emission;
        emission.rateOverTime = Mathf.Clamp(parts, 0f, 150f);
        if (on && Energy > 0)
        {
            
            if(dummyPartAmount < 1f)
            {
                // Drains 0.2 per second, so a full charge lasts 5 s, but only while
                // dummyPartAmount is below 1.
                Energy -= (Time.deltaTime * 0.2f);
            }
            if (!rocketOn.isPlaying)
            {
                if (rocketStart != null) rocketStart.Play();
                if (rocketOn != null) rocketOn.Play();
                if (rocketEnd != null) rocketEnd.Stop();
            }
        }
        else
        {
            if (rocketOn.isPlaying)
            {
                if (rocketStart != null) rocketStart.Stop();
                if (rocketOn != null) rocketOn.Stop();
                if (rocketEnd != null) rocketEnd.Play();
            }
        }
    }

    public void Active(bool o, float amt)
    {
        on = o;
        if(car != null)
        {
            if(car.Grounded == false)
            {
                // Airborne calls scale amount by 0.8 and leave Energy alone, so it keeps draining;
                // with no Racecar, amount and Energy are unchanged.
                amount = amt * 0.8f;
            }
            else
            {
                amount = amt;
                Energy = 1f;
            }
        }
    }
}
