/*
 * Floats a rigidbody whenever Watering is set, pushing it up in proportion to how far its
 * reference point sits below SurfaceY, capped at a depth of 2. While floating and not grounded it
 * can also damp the body's motion, and it aims and enables a splash particle emitter. When
 * Watering is cleared the emitter's emission is turned off. Start must find a Rigidbody on the
 * same object; the GroundCheck component is optional and counts as not grounded when absent.
 */
using UnityEngine;

namespace boatbuds
{
    public class Buoyancy : MonoBehaviour
    {
        public float force = 0.39f;
        public PooledObject splashPart;
        public bool splashing;
        private float partTimer;
        public bool slow = true;
        public bool surfacePart = true;
        private Rigidbody rb;
        public Vector3 offset;
        public ParticleSystem SplashPart;
        public bool Watering;
        private float waterY;
        public float SurfaceY;

        private GroundCheck ground;

        // Start is called before the first frame update
        void Start()
        {
            rb = GetComponent<Rigidbody>();
            ground = GetComponent<GroundCheck>();
        }

        void FixedUpdate()
        {
            bool grounded = false;

            if (ground != null)
            {
                grounded = ground.Grounded;
            }

            if (Watering)
            {
                // Depth of the body's point (position plus offset.y) below the surface. With
                // SurfaceY 0, y -0.5 and offset 0, diff is 0.5, which gives a velocity change of
                // 0.195 per step at force 0.39.
                float diff = SurfaceY - rb.transform.position.y - offset.y;

                if (diff > 0f)
                {
                    // At a depth of 2 or more the lift per step stays at 2 × force (0.78 at the
                    // default).
                    diff = Mathf.Clamp(diff, 0f, 2f);
                    rb.AddForce(Vector3.up * diff * force, ForceMode.VelocityChange);
                    if (!grounded)
                    {
                        if (slow)
                        {
                            // Each step keeps 97.5% of linear and 90% of angular velocity, which
                            // settles bobbing and spinning in water.
                            rb.velocity *= 0.975f;
                            rb.angularVelocity *= 0.9f;
                        }
                    }

                    // While Watering is set but the point is at or above the surface, this block
                    // is skipped and the emitter keeps its last state.
                    if (SplashPart != null)
                    {
                        Vector3 splaspas = SplashPart.transform.position;
                        if (surfacePart)
                        {
                            // With surfacePart set, the emitter is pinned to the water surface.
                            splaspas.y = SurfaceY;
                        }
                        SplashPart.transform.position = splaspas;

                        // The emitter faces the body's forward direction with the vertical part
                        // removed, so it stays upright.
                        Vector3 flatForward = transform.forward;
                        flatForward.y = 0f;
                        Quaternion splashRot = Quaternion.LookRotation(flatForward, Vector3.up);
                        SplashPart.transform.rotation = splashRot;


                        ParticleSystem.EmissionModule emission = SplashPart.emission;
                        emission.enabled = true;
                    }

                }
            } else
            {
                if (SplashPart != null)
                {
                    ParticleSystem.EmissionModule emission = SplashPart.emission;
                    if (emission.enabled)
                    {
                            ParticleSystem.EmissionModule stopEmission = SplashPart.emission;
                            stopEmission.enabled = false;
                    }
                }
            }
        }

        void StartSplash()
        {

        }
    }
}
