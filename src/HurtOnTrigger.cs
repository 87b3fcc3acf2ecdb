/*
 * Damages, pushes and may ignite objects entering this trigger, sorted by tag. Update flips an
 * optional collider on and off every tenth of a second. OnTriggerEnter gives objects tagged
 * BulletDodge only a dust burst. Those tagged BulletHit are shoved, hurt and possibly set burning,
 * after which this object may destroy itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HurtOnTrigger : MonoBehaviour
{
    private void Update()
    {
        if (this.ToggleColli == null)
        {
            return;
        }
        this.timer += Time.deltaTime;
        if (this.timer > 0.1f)
        {
            // The timer is reset to zero rather than reduced by 0.1, so at low frame rates the
            // collider flips at most once per frame.
            this.timer = 0f;
            this.ToggleColli.enabled = !this.ToggleColli.enabled;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("BulletDodge"))
        {
            Flammable flammable = other.GetComponent<Flammable>();
            if (flammable != null)
            {
                flammable.DustTimer = 0.3f;
                ParticleSystem.EmissionModule emission = flammable.DustPart.emission;
                emission.enabled = true;
            }
        }
        if (!other.gameObject.CompareTag("BulletHit"))
        {
            return;
        }
        Rigidbody body = other.gameObject.GetComponent<Rigidbody>();
        if (body != null)
        {
            Vector3 push = body.position - base.transform.position;
            // Flattened so the shove is purely horizontal; if both positions share x and z, the
            // normalized vector is zero and no force is applied.
            push.y = 0f;
            body.AddForceAtPosition(push.normalized * 100f, base.transform.position, ForceMode.Impulse);
        }
        Health health = other.gameObject.GetComponent<Health>();
        if (health != null)
        {
            health.RecieveDamage(this.Damage);
        }
        if (this.Flammable)
        {
            Flammable flammable = other.gameObject.GetComponent<Flammable>();
            if (flammable != null)
            {
                flammable.StartBurn();
            }
        }
        if (this.DestroyOnHit)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    public float Damage = 1.5f;

    public bool DestroyOnHit;

    public bool Flammable;

    public Collider ToggleColli;

    private float timer;
}
