/*
 * Particle orb that trails a target transform with smoothing. It is reparented under the object
 * tagged TempDad, so it no longer moves with its original parent. EmitToggle switches the
 * particles and plays its sound when turned on.
 */
using UnityEngine;

public class FloatingOrb : MonoBehaviour
{
    public ParticleSystem Part;
    public Transform Target;
    AudioSource audioSource;

    // Start is called before the first frame update
    void Start()
    {
        transform.parent = GameObject.FindGameObjectWithTag("TempDad").transform;
        audioSource = GetComponent<AudioSource>();
    }

    void OnEnable()
    {
        // The orb snaps on enable so it does not glide in from its old position.
        transform.position = Target.position;
    }
    // Update is called once per frame
    void Update()
    {
        // Each frame the orb closes 10 × deltaTime of the gap, about a sixth at 60 fps.
        transform.position = Vector3.Lerp(transform.position, Target.position, Time.deltaTime * 10);
    }

    public void EmitToggle(bool yes)
    {
        var main = Part.emission;
        main.enabled = yes;

        if(yes)
        {
            audioSource.Play();
        }
    }
}
