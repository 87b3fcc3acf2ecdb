/*
 * Grapple for a witch rigidbody. CheckForHook finds the HookPoint nearest a spot ahead, and
 * StartHook or HookToThis latch onto it. FixedUpdate then acts as a rope. After a 0.25 s grace
 * period it redirects outward velocity toward the rope circle, shortens the rope as the witch
 * closes in, pulls gently toward the hook and releases when terrain blocks the line. A LegStepper
 * child is pointed at the hook. An owned DummyWitch relays hook start and end, and remote copies
 * respond with HookALeg and UnHookLegs.
 */
using System.Collections.Generic;
using UnityEngine;

public class HookThings : MonoBehaviour
{
    public LayerMask HookLayer;
    public LayerMask TerrainLayer;
    public Rigidbody Rb;
    public GameObject HookIcon;
    public Transform CurrentHook;
    public bool Hooked;
    public float RopeLenght;
    public float MinRopeLenght = 5f;
    private bool startBoost;
    private LegStepper[] legs;
    private float delayTimer;

    private WitchMovement witchMove;

    // Start is called before the first frame update
    void Start()
    {
        Rb = GetComponent<Rigidbody>();
        legs = GetComponentsInChildren<LegStepper>();
        witchMove = GetComponent<WitchMovement>();

        // For the player-controlled witch the icon is detached to sit on hook points in world
        // space, so OnDestroy removes it separately.
        if(witchMove.PlayerControl)
            HookIcon.transform.parent = null;

        HookIcon.SetActive(false);
    }

    private void FixedUpdate()
    {
        CanHookIndication();

        if(Hooked)
        {
            delayTimer -= Time.deltaTime;

            Vector3 RbJustVelOp = Rb.velocity;
            Vector3 FutureOrb = transform.position;
            Vector3 CurrentHookPos = CurrentHook.position;
            float currentRopeLen = Vector3.Distance(CurrentHookPos,FutureOrb);

            // During the grace period the rope length just follows the current distance, so the
            // swing starts from wherever the witch is.
            if(delayTimer > 0)
            {
                RopeLenght = currentRopeLen;
                return;
            }


            // This predicts where the body will be after this step at its current velocity.
            FutureOrb = FutureOrb + RbJustVelOp * Time.deltaTime;
            float confutureRopeLen = Vector3.Distance(CurrentHookPos,FutureOrb);


            // When moving away, the new velocity is 0.6 of the old one plus 0.401 of the same
            // speed aimed at the point RopeLenght from the hook in the predicted direction.
            if(currentRopeLen < confutureRopeLen)
            {
                Vector3 RopePoint = CurrentHookPos + (FutureOrb - CurrentHookPos).normalized * RopeLenght;
                Vector3 DirCorrect = (RopePoint - transform.position).normalized * RbJustVelOp.magnitude;

                Rb.velocity = RbJustVelOp * 0.6f + DirCorrect * 0.401f;

                // The first outward step after hooking also adds 3 units/s along the velocity and
                // 3 toward the rope point.
                if(startBoost)
                {
                    startBoost = false;
                    Rb.AddForce(RbJustVelOp.normalized * 3, ForceMode.VelocityChange);
                    Rb.AddForce((RopePoint - transform.position).normalized * 3, ForceMode.VelocityChange);
                }


            }
            else if(currentRopeLen > MinRopeLenght)
            {
                // When moving closer while beyond MinRopeLenght, the rope shortens to the current
                // distance.
                RopeLenght = currentRopeLen;
            }

            // Beyond MinRopeLenght, each step adds a pull of 0.2 units/s toward the hook.
            if(currentRopeLen > MinRopeLenght)
                Rb.AddForce((CurrentHook.position - transform.position).normalized * 0.2f, ForceMode.VelocityChange);




            Vector3 torayloc = CurrentHookPos - transform.position;

            // The cast stops one unit short of the rope length, and terrain hit more than 1 unit
            // from the hook releases it.
            if(Physics.SphereCast(transform.position, 0.01f, torayloc, out RaycastHit heet, RopeLenght - 1f, TerrainLayer))
            {
                if(Vector3.Distance(CurrentHookPos, heet.point) > 1f)
                    UnHook();
            }

        }

    }

    void CanHookIndication()
    {
        HookIcon.SetActive(false);
        // The icon is hidden first, so it disappears when no hook is found, and only the
        // player-controlled witch shows it.
        if(!witchMove.PlayerControl) return;

        Vector3 dir = witchMove.MoveDir;
        float range = 5;

        Transform something = CheckForHook(dir, range);
        if(something == null) return;
        HookIcon.SetActive(true);
        HookIcon.transform.position = something.position;
        HookIcon.transform.rotation = Camera.main.transform.rotation;

    }

    Transform CheckForHook(Vector3 dir, float range)
    {
        List<Transform> ListtTransofms = new List<Transform>();

        // The search sphere sits 0.69 × range ahead: range 5 centres it 3.45 units along dir with
        // radius 5. A zero dir centres it on the witch.
        Vector3 actualPos = transform.position + dir.normalized * range * 0.69f;

        Collider[] colls = Physics.OverlapSphere(actualPos, range, HookLayer);
        if(colls.Length == 0)
            return null;

        foreach (Collider coll in colls)
        {
            if(coll.gameObject.CompareTag("HookPoint"))
            {
                ListtTransofms.Add(coll.transform);
            }
        }

        if (ListtTransofms.Count == 0)
            return null;

        Transform Closest = null;
        // The HookPoint nearest the sphere centre wins, not the one nearest the witch. Points 500
        // or more away are never chosen.
        float closestdist = 500;
        foreach (Transform listtTransform in ListtTransofms)
        {
            float dist = Vector3.Distance(listtTransform.position, actualPos);
            if(dist < closestdist)
            {
                closestdist = dist;
                Closest = listtTransform;
            }
        }


        return Closest;
    }


    public bool StartHook(Vector3 dir, float range)
    {
        // Any current hook is released first, so a failed search leaves the witch unhooked.
        UnHook();

        Transform something = CheckForHook(dir, range);
        if(something == null)
            return false;
        HookToThis(something);
        return true;

    }

    public void HookToThis(Transform ht)
    {
        float minDist = Vector3.Distance(transform.position, ht.position);
        CurrentHook = ht;
        Hooked = true;
        startBoost = true;
        // Hooking spins the body 1.69 times faster.
        Rb.angularVelocity *= 1.69f;

        SpecialTargetALeg(CurrentHook, false);
        delayTimer = 0.25f;

        // The hook start is broadcast only when this witch's DummyWitch is owned here.
        if (witchMove.DummyWitch != null)
            if(witchMove.DummyWitch.PV.IsMine)
            {
                witchMove.DummyWitch.StartHook(ht.position);
            }

    }

    public void UnHook()
    {
        if (!Hooked) return;

        Hooked = false;
        UnHookLegs();

        if (witchMove.DummyWitch != null)
            if (witchMove.DummyWitch.PV.IsMine)
            {
                witchMove.DummyWitch.EndHook();
            }
    }

    public void HookALeg(Vector3 hpos, bool unhook)
    {

        LegStepper FurthestLeg = null;
        float currentDist = Mathf.Infinity;

        foreach (LegStepper leg in legs)
        {
            if (unhook)
                leg.UnTarget();

            float dist = Vector3.Distance(hpos, leg.transform.position);
            // Only free legs, whose TargetPoint is zero, qualify. With unhook true, every leg is
            // freed first. FurthestLeg ends up as the closest qualifying leg to hpos.
            if (dist < currentDist && leg.TargetPoint == Vector3.zero)
            {
                FurthestLeg = leg;
                currentDist = dist;
            }
        }

        // If every leg is busy, nothing is assigned.
        if(FurthestLeg == null) return;

        FurthestLeg.TargetPoint = hpos;
    }

    public void SpecialTargetALeg(Transform spec, bool unhook)
    {

        LegStepper FurthestLeg = null;
        float currentDist = Mathf.Infinity;
        Vector3 hpos = spec.position;

        foreach (LegStepper leg in legs)
        {
            if (unhook)
                leg.UnTarget();

            float dist = Vector3.Distance(hpos, leg.transform.position);
            if (dist < currentDist && leg.TargetPoint == Vector3.zero)
            {
                FurthestLeg = leg;
                currentDist = dist;
            }
        }

        if(FurthestLeg == null) return;

        // Unlike HookALeg, the leg receives the transform rather than a fixed point.
        FurthestLeg.GetSpecialTarget(spec);
    }

    public void UnHookLegs()
    {
        foreach (LegStepper leg in legs)
        {
            leg.UnTarget();
        }
    }

    void OnDestroy()
    {
        // Remote witches never detached the icon, so it goes with them.
        if(!witchMove.PlayerControl) return;

        if(HookIcon != null)
            Destroy(HookIcon);
    }
}
