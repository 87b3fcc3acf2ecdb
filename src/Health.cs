/*
 * Hit-point store with a damage cooldown and divisor. Healing can overshoot until LateUpdate
 * clamps it to MaxHitPoints. Reset also puts out a Flammable on the same object.
 */
using UnityEngine;

public class Health : MonoBehaviour
{
    public float MaxHitPoints = 3;
    public float HitPoints;
    float hitTimer;
    public float NoHurtTime;
    public float Reduction = 1;

    void Start()
    {
        Reset();
    }

    // Update is called once per frame
    void Update()
    {
        hitTimer -= Time.deltaTime;
    }

    private void LateUpdate()
    {
        if (HitPoints > MaxHitPoints) HitPoints = MaxHitPoints;
    }

    public void RecieveDamage(float amt)
    {
        // Damage is ignored during NoHurtTime after a hit and once hit points fall below zero;
        // exactly zero still takes damage.
        if (hitTimer > 0) return;
        if (HitPoints < 0) return;

        hitTimer = NoHurtTime;

        // Damage is divided by Reduction, so 2 damage with a Reduction of 2 removes 1 point.
        amt /= Reduction;

        HitPoints -= amt;


    }

    public void RecieveHealing(float amt)
    {
        if (HitPoints >= MaxHitPoints) return;
        // Healing from below zero starts at zero.
        if (HitPoints < 0) HitPoints = 0;

        HitPoints += amt;
    }

    public void Reset()
    {
        HitPoints = MaxHitPoints;

        Flammable aFlammable = GetComponent<Flammable>();
        if(aFlammable != null)
        {
            aFlammable.Reset();
            aFlammable.Burning = false;
        }
    }

}
