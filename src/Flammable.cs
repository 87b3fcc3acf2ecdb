/*
 * Burning state for an object. StartBurn lights it, and Update advances BurningTimer, spreads fire
 * to nearby Flammables and marks the object burnt at half BurnTime. Update ends the fire at
 * BurnTime or when Buoyancy reports water. While burning, the object damages its own Health, and
 * once burnt it puffs ash dust when a player enters its trigger. Reset, run on OnEnable and by
 * Health.Reset, clears burnt so the object can burn again.
 */
using UnityEngine;
using boatbuds;

public class Flammable : MonoBehaviour
{
    public LayerMask FlammableLayer;
    public GameObject NotBurnt, Burnt;
    public ParticleSystem BurningPart, DustPart;
    public bool BurnOnce = true, Burning;
    bool burnt;
    public float BurnTime = 5, SpreadRadius = 2, SpreadTime = 0.35f;
    bool canSpread = true;
    public bool AshDust = true;
    public float DustTimer, BurningTimer;
    Health health;
    float burnHurtTimer;
    Buoyancy buoy;

    void Start()
    {
        // Each instance gets its own spread delay within ±30%, so the default 0.35 becomes 0.245
        // to 0.455 s.
        SpreadTime = Random.Range(SpreadTime * 0.7f, SpreadTime * 1.3f);

        health = GetComponent<Health>();

        buoy = GetComponent<Buoyancy>();
    }

    // Update is called once per frame
    void Update()
    {
        // Until burnt, this re-arms every frame, so the spread check below runs each frame from
        // SpreadTime until the halfway mark.
        if (!burnt)
            canSpread = true;

        if (NotBurnt != null)
            NotBurnt.SetActive(!burnt);

        if (Burnt != null)
            Burnt.SetActive(burnt);



        var main = BurningPart.emission;

        // Emission is written only when it disagrees with Burning.
        if (main.enabled == !Burning)
        {
            var mainq = BurningPart.emission;
            mainq.enabled = Burning;
        }

        DustTimer -= Time.deltaTime;

        if (DustTimer < 0 && DustPart != null)
        {
            main = DustPart.emission;
            if(main.enabled)
            {
                var mainq = DustPart.emission;
                mainq.enabled = false;
            }

        }

        if(Burning)
        {
            BurningTimer += Time.deltaTime;

            if(canSpread && BurningTimer > SpreadTime)
            {
                canSpread = false;

                Collider[] colls = Physics.OverlapSphere(transform.position, SpreadRadius, FlammableLayer);
                foreach (Collider coll in colls)
                {
                    Flammable aFlammable = coll.GetComponent<Flammable>();
                    if (aFlammable != null)
                        aFlammable.StartBurn();
                }
            }

            // With a BurnTime of 5, the object counts as burnt after 2.5 s. From then on StartBurn
            // is refused while BurnOnce is set.
            if (BurningTimer > BurnTime * 0.5f)
            {
                burnt = true;
            }

            if (BurningTimer > BurnTime)
            {
                StopBurn();
            }

            if(buoy != null)
                if(buoy.Watering)
                {
                    StopBurn();
                }

            if(health != null)
            {
                burnHurtTimer += Time.deltaTime;

                // This deals about 0.25 damage every third of a second, subject to Health's
                // no-hurt time and Reduction.
                if(burnHurtTimer > 0.333f)
                {
                    burnHurtTimer = 0;
                    health.RecieveDamage(0.25f);
                }
            }

        }


    }

    public void Reset()
    {
        burnt = false;
        burnHurtTimer = 0;
    }

    private void OnEnable()
    {
        Reset();
    }

    private void OnDisable()
    {
        // Disabling puts the fire out but keeps burnt; OnEnable clears that flag.
        BurningTimer = 0;
        burnHurtTimer = 0;
        Burning = false;
    }

    public void StartBurn()
    {
        if (burnt && BurnOnce)
            return;

        Burning = true;
    }

    public void StopBurn()
    {
        if (DustPart != null)
        {
            // The dust puff appears only when a burning fire is actually put out.
            if (Burning)
            {
                DustTimer = 0.5f;
                var main = DustPart.emission;
                main.enabled = true;
            }
        }

        Burning = false;
        BurningTimer = 0;
    }

    public void MakeBurnt()
    {
        // Burning is set first so that StopBurn plays the dust puff; burnt is then forced
        // regardless of BurnTime.
        Burning = true;
        StopBurn();
        burnt = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        // A fire with positive burn time lights any Flammable entering its trigger and skips the
        // ash-dust branch.
        if (Burning && BurningTimer > 0)
        {
            Flammable aFlammable = other.gameObject.GetComponent<Flammable>();
            if (aFlammable == null) return;
            aFlammable.StartBurn();
            return;
        }

        if (!burnt)
            return;

        if (AshDust == false) return;

        if(other.gameObject.CompareTag("Player") && DustPart != null)
        {
            DustTimer = 0.5f;
            var main = DustPart.emission;
            main.enabled = true;
        }



    }

}
