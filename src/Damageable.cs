/*
 * Relays damage to the DemonHealth found up the parent chain at Start. This covers direct hits
 * through GotHit, 100 damage for local players entering a Kill-tagged trigger, and 1 damage plus a
 * burn effect at most every 0.25 seconds inside a Hurt-tagged trigger.
 */
using UnityEngine;
using pelberia;

public class Damageable : MonoBehaviour
{
    DemonHealth health;
    float hurtTriggerTimer;

    private void Start()
    {
        health = GetComponentInParent<DemonHealth>();
    }
    private void Update()
    {
        hurtTriggerTimer -= Time.deltaTime;
    }
    public void GotHit(float damage,string sname, OnlineDummy shooterDummy,bool local)
    {
        if (health != null)
        {
            health.RecieveDamage(damage,sname,shooterDummy,local);
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (health != null && health.Local)
        {
            if (other.gameObject.CompareTag("Kill"))
            {
                health.RecieveDamage(100f, "ROOF", null, false);
            }
        }
    }
    private void OnTriggerStay(Collider other)
    {
        // Hurt ticks also run for non-local copies, since health.Local is not checked here.
        if (health != null && other.gameObject.CompareTag("Hurt") && hurtTriggerTimer < 0f)
        {
            hurtTriggerTimer = 0.25f;
            health.RecieveDamage(1f, "LIGHT", null,false);
            health.BurnEffect(transform.position, transform.rotation);
        }
    }
}
