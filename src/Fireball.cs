/*
 * Flaming projectile that spawns a launch effect and carries a detached particle trail. Once its
 * Flammable is burning, it explodes on contact. The explosion pushes, damages and ignites
 * everything on ExplodeLayers within 2.5 units, then destroys the fireball, whose OnDestroy lets
 * the trail fade.
 */
using UnityEngine;

public class Fireball : MonoBehaviour
{
    public LayerMask ExplodeLayers;
    public GameObject LaunchFX, ExplosionFX;
    public ParticleSystem Part;
    public Flammable Flamme;

    // Start is called before the first frame update
    void Start()
    {
        // The trail is unparented so it survives the fireball; Update keeps it on the fireball
        // until then.
        Part.transform.parent = null;
        // Flammable adds time only while burning, and it ignites by trigger only once BurningTimer
        // is above 0, so that spread begins 0.1 s after burning starts.
        Flamme.BurningTimer = -0.1f;

        GameObject fbhfx = Instantiate(LaunchFX, transform.position, transform.rotation);
        Destroy(fbhfx, 2);
    }

    void Update()
    {
        Part.transform.position = transform.position;
        Part.transform.rotation = transform.rotation;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!Flamme.Burning)
            return;

        // Any contact faster than 0.1 units per second counts as a hit.
        if (collision.relativeVelocity.magnitude > 0.1f)
            Explode();
    }

    void Explode()
    {
        GameObject expx = Instantiate(ExplosionFX, transform.position, transform.rotation);
        Destroy(expx, 4f);

        Collider[] colls = Physics.OverlapSphere(transform.position, 2.5f, ExplodeLayers);
        foreach (Collider coll in colls)
        {
            Rigidbody otherRb = coll.GetComponent<Rigidbody>();
            if (otherRb != null)
            {
                Vector3 ColToOtherDir = otherRb.position - transform.position;
                // The push is horizontal only. Because 600 is an impulse, lighter bodies fly
                // farther.
                ColToOtherDir.y = 0;
                otherRb.AddForceAtPosition(ColToOtherDir.normalized * 600, transform.position, ForceMode.Impulse);
            }

            Health otherHealth = coll.GetComponent<Health>();

            // Health divides the 2 by its Reduction and ignores the damage during its no-hurt
            // time.
            if (otherHealth != null)
                otherHealth.RecieveDamage(2);

            Flammable otherFlame = coll.GetComponent<Flammable>();

            if (otherFlame != null)
                otherFlame.StartBurn();
        }


        Destroy(gameObject);

    }

    void OnDestroy()
    {
        var main = Part.emission;
        // Emission stops so existing particles can finish, and the trail object is removed 3 s
        // later.
        main.enabled = false;
        Destroy(Part.gameObject, 3f);
    }
}
