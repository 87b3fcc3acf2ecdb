using UnityEngine;

namespace pelberia
{
    /// <summary>
    /// The beam length and particle rate grow with the dummy's score.
    /// </summary>
    public class StreakBeam : MonoBehaviour
    {
        public OnlineDummy Dummy;
        public ParticleSystem Part;
        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            float value = 0;
            value += Dummy.Score;
            ParticleSystem.EmissionModule em = Part.emission;
            // For example, score 3 gives 16 particles per second and a y scale of 3.
            em.rateOverTime = 10 + value * 2;
            // Reset each frame so the beam stays world-aligned whatever the parent's rotation.
            transform.rotation = Quaternion.Euler(0, 0, 0);
            transform.localScale = new Vector3(1, value, 1);
        }
    }
}
