/*
 * Pooled projectile with a warm-up: after spawning it sits still with its collider off and shows a
 * spawn effect for delayLenght seconds, then flies straight along its forward. It ends when it
 * enters a BulletHit trigger or its lifetime runs out; either way it spawns the hit effect and
 * returns to the pool. ReturnToPool restores the warm-up state, because Start runs only once per
 * object.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;

public class Bullet : MonoBehaviour
{
    public LayerMask Layer;
    public PooledObject po;
    public PooledObject spawnPart;
    public PooledObject hitPart;
    private Rigidbody rb;
    private float timer;
    public Collider colli;

    private void Start()
    {
        // The body is kinematic and ignores gravity; movement comes only from Translate in Update.
        this.rb = base.GetComponent<Rigidbody>();
        this.rb.isKinematic = true;
        this.rb.useGravity = false;
        this.colli.enabled = false;
    }

    private void Update()
    {
        if (this.delaying)
        {
            if (this.canSpawnPart)
            {
                this.canSpawnPart = false;
                if (this.spawnPart != null)
                {
                    SpawnPooled.Spawn(this.spawnPart, base.transform.position, base.transform.rotation);
                }
            }
            // timer counts from spawn, so the warm-up is part of lifeTime: with the defaults the
            // bullet waits 0.5 s and then flies for 4.5 s, about 450 units at speed 100.
            if (this.timer > this.delayLenght)
            {
                this.delaying = false;
                this.colli.enabled = true;
            }
        }
        else
        {
            base.transform.Translate(Vector3.forward * this.speed * Time.deltaTime, Space.Self);
        }
        // After a boss dies, every bullet is pushed past its lifetime and expires this frame with
        // its hit effect.
        if (GameControl.control.bossJustDied > 0f)
        {
            this.timer = this.lifeTime * 2f;
        }
        this.timer += Time.deltaTime;
        if (this.timer > this.lifeTime)
        {
            if (this.hitPart != null)
            {
                SpawnPooled.Spawn(this.hitPart, base.transform.position, base.transform.rotation);
            }
            this.ReturnToPool();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // An object has only one tag, so a BulletDodge object just kicks up dust and the bullet
        // keeps going.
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
            // The push is horizontal only: an impulse of 300 away from the bullet, applied at the
            // bullet's position.
            Vector3 pushDir = body.position - base.transform.position;
            pushDir.y = 0f;
            body.AddForceAtPosition(pushDir.normalized * 300f, base.transform.position, ForceMode.Impulse);
        }
        Health targetHealth = other.gameObject.GetComponent<Health>();
        if (targetHealth != null)
        {
            targetHealth.RecieveDamage(1.25f);
        }
        this.Explode();
    }

    public void Explode()
    {
        if (this.hitPart != null)
        {
            SpawnPooled.Spawn(this.hitPart, base.transform.position, base.transform.rotation);
        }
        this.ReturnToPool();
    }

    private void ReturnToPool()
    {
        // Resets the warm-up fields so the next spawn from the pool starts delayed, with its
        // collider off.
        this.po.ReturnToPool();
        this.colli.enabled = false;
        this.timer = 0f;
        this.delaying = true;
        this.canSpawnPart = true;
    }

    public float delayLenght = 0.5f;
    private bool delaying = true;
    public float lifeTime = 5f;
    public float speed = 100f;
    private bool canSpawnPart = true;
}
