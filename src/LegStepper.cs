/*
 * Moves one leg's foot procedurally so it trails a home point and steps when left too far behind.
 * Start detaches the foot into a shared parent so it stays planted in world space. Update either
 * eases it onto a special target or starts a Move coroutine once the gap exceeds a randomized
 * threshold. Move swings the foot along a curved arc toward a landing point taken from overshoot,
 * an optional ground raycast in RayMess, or an explicit TargetPoint. MakeSound plays the step and
 * stop sounds when movement conditions allow.
 */
using System;
using System.Collections;
using UnityEngine;

public class LegStepper : MonoBehaviour
{
    private void Start()
    {
        this.witchMove = base.GetComponentInParent<WitchMovement>();
        // After reparenting, the foot no longer follows the body's transform, which lets it lag
        // behind and step; it is also why OnDestroy has to remove it.
        this.legTransform.parent = GameObject.FindWithTag("TempDad").transform;
        this.maxDist = this.wantStepAtDistance;
    }

    private void Update()
    {
        if (this.SpecialTarget != null)
        {
            if (this.coroutine != null)
            {
                base.StopCoroutine(this.coroutine);
            }
            // Frame-rate independent easing: at 60 fps, dt of about 0.0167 gives 1 - e^-0.75,
            // about 0.53 of the remaining gap per frame.
            float smoothing = 1f - Mathf.Exp(-45f * Time.deltaTime);
            this.legTransform.position = Vector3.Lerp(this.legTransform.position, this.SpecialTarget.position, smoothing);
            this.legTransform.rotation = Quaternion.Lerp(this.legTransform.rotation, this.SpecialTarget.rotation, smoothing);
            return;
        }
        // A foot more than 10 units from home is teleported rather than stepped across the gap.
        if (Vector3.Distance(this.legTransform.position, this.homeTransform.position) > 10f)
        {
            this.legTransform.position = this.homeTransform.position;
        }
        if (this.Moving)
        {
            return;
        }
        // While the body's rigidbody is kinematic, the foot is pinned to its home pose instead of
        // stepping.
        if (this.witchMove != null && this.witchMove.Rb.isKinematic)
        {
            this.legTransform.position = this.homeTransform.position;
            this.legTransform.rotation = this.homeTransform.rotation;
            return;
        }
        if (Vector3.Distance(this.legTransform.position, this.homeTransform.position) > this.maxDist)
        {
            this.StartMoving();
        }
    }

    public void StartMoving()
    {
        if (this.coroutine != null)
        {
            base.StopCoroutine(this.coroutine);
        }
        // The next step threshold is re-rolled each step: with wantStepAtDistance 0.4 it falls
        // between 0.2 and 0.8, and the duration varies by up to 20 percent.
        this.maxDist = this.wantStepAtDistance * UnityEngine.Random.Range(0.5f, 2f);
        this.stepDuration = this.moveDuration * UnityEngine.Random.Range(0.8f, 1.2f);
        // Stored so later calls can stop this run, which keeps at most one step coroutine per leg.
        this.coroutine = this.Move();
        base.StartCoroutine(this.coroutine);
        this.MakeSound(this.StepSound, false);
    }

    public void GetSpecialTarget(Transform spec)
    {
        this.SpecialTarget = spec;
        this.MakeSound(this.StepSound, true);
    }

    public void UnTarget()
    {
        if (this.coroutine != null)
        {
            base.StopCoroutine(this.coroutine);
        }
        // Clearing Moving lets Update start a fresh step, and a zero TargetPoint means no explicit
        // target.
        this.Moving = false;
        this.TargetPoint = Vector3.zero;
        if (this.SpecialTarget != null)
        {
            this.MakeSound(this.StopSound, true);
        }
        this.SpecialTarget = null;
    }

    private IEnumerator Move()
    {
        if (this.legTransform == null)
        {
            yield break;
        }
        this.Moving = true;
        Vector3 startPoint = this.legTransform.position;
        Quaternion startRot = this.legTransform.rotation;
        Vector3 toHome = this.homeTransform.position - this.legTransform.position;
        // toHome is not normalized, so the overshoot grows with distance: with fraction 0.4 and
        // wantStepAtDistance 0.5, a foot 1 unit behind home aims 0.2 units past it, and the offset
        // is then flattened to horizontal.
        float overshoot = this.wantStepAtDistance * this.stepOvershootFraction;
        Vector3 overshootOffset = toHome * overshoot;
        overshootOffset = Vector3.ProjectOnPlane(overshootOffset, Vector3.up);
        Vector3 landingPoint = this.homeTransform.position + overshootOffset;
        landingPoint = this.RayMess(landingPoint);
        if (this.TargetPoint != Vector3.zero)
        {
            landingPoint = this.TargetPoint;
        }
        Vector3 centerPoint = (startPoint + landingPoint) / 2f;
        // The arc's control point rises by the step length divided by 1.5, so a 1.5 unit step
        // lifts the midpoint 1 unit along home's up.
        centerPoint += this.homeTransform.up * Vector3.Distance(startPoint, landingPoint) / 1.5f;
        float timeElapsed = 0f;
        do
        {
            if (this.legTransform == null)
            {
                yield break;
            }
            timeElapsed += Time.deltaTime;
            float progress = timeElapsed / this.stepDuration;
            // Velocity times 0.0777 slides the end point ahead of motion, clamped to 1 unit; the
            // 0.25 limit matches a speed of about 3.2 units per second.
            Vector3 lead = this.rb.velocity * 0.0777f;
            Vector3 target = this.homeTransform.position + Vector3.ClampMagnitude(lead, 1f);
            if (this.witchMove != null && this.witchMove.PlayerControl && this.witchMove.LegDown && lead.magnitude < 0.25f)
            {
                target = landingPoint;
            }
            Vector3 toCenter = this.centerTransform.position - this.legTransform.position;
            if (this.TargetPoint != Vector3.zero)
            {
                target = this.TargetPoint;
                toCenter = this.centerTransform.position - this.TargetPoint;
            }
            // Aims the foot toward centerTransform; this needs the object to have a parent.
            Quaternion targetRot = Quaternion.LookRotation(toCenter, base.transform.parent.up);
            // Nested Lerps trace a quadratic Bezier from startPoint through centerPoint to target.
            // On the last frame progress can pass 1, but Lerp clamps it, so the foot ends exactly
            // on target.
            this.legTransform.position = Vector3.Lerp(Vector3.Lerp(startPoint, centerPoint, progress), Vector3.Lerp(centerPoint, target, progress), progress);
            this.legTransform.rotation = Quaternion.Slerp(startRot, targetRot, progress);
            yield return null;
        }
        while (timeElapsed < this.stepDuration);
        this.Moving = false;
        this.MakeSound(this.StopSound, false);
        yield break;
    }

    /// <summary>
    /// For a slow, player-controlled body, moves the landing point onto ground beneath it;
    /// otherwise the point is returned unchanged.
    /// </summary>
    private Vector3 RayMess(Vector3 ep)
    {
        if (this.rb.velocity.magnitude * 0.0777f > 0.25f)
        {
            return ep;
        }
        if (this.witchMove == null)
        {
            return ep;
        }
        if (!this.witchMove.PlayerControl)
        {
            return ep;
        }
        Vector3 result = ep;
        RaycastHit raycastHit;
        // Casts 1 unit down the witch's up axis from 0.3 above the point, so ground up to 0.7
        // below the point is found.
        if (Physics.Raycast(ep + this.witchMove.transform.up * 0.3f, -this.witchMove.transform.up, out raycastHit, 1f, this.Layer))
        {
            result = raycastHit.point;
        }
        else
        {
            result = this.witchMove.transform.position - this.witchMove.transform.up * 0.5f;
            Vector3 fromHome = result - this.homeTransform.position;
            // On a miss, the point drops to 0.5 below the body and moves a quarter of the way
            // toward home, giving 0.75 times result plus 0.25 times home.
            result -= fromHome * 0.25f;
        }
        return result;
    }

    private void MakeSound(AudioSource sound, bool forceSound)
    {
        // Forced sounds skip all checks; otherwise only a non-kinematic, player-controlled body
        // that is grounded or on a wall and not ButtUp plays the sound.
        if (forceSound)
        {
            if (sound != null)
            {
                sound.Play();
            }
            return;
        }
        if (this.witchMove == null)
        {
            return;
        }
        if (this.witchMove.Rb.isKinematic)
        {
            return;
        }
        if (!this.witchMove.PlayerControl)
        {
            return;
        }
        if (!this.witchMove.OnWall && !this.witchMove.Ground.Grounded)
        {
            return;
        }
        if (this.witchMove.ButtUp)
        {
            return;
        }
        if (sound != null)
        {
            // The integer Range excludes its maximum, so priority is 128 to 139.
            sound.priority = UnityEngine.Random.Range(128, 140);
            sound.Play();
        }
    }

    private void OnDestroy()
    {
        // The foot was moved to another parent in Start, so it is not destroyed with this object
        // unless removed here.
        if (this.legTransform != null)
        {
            UnityEngine.Object.Destroy(this.legTransform.gameObject);
        }
    }

    public LayerMask Layer;

    /// <summary>
    /// A zero vector means unset, so a target exactly at the world origin is ignored.
    /// </summary>
    public Vector3 TargetPoint;

    [SerializeField]
    private Transform homeTransform;

    [SerializeField]
    private Transform centerTransform;

    [SerializeField]
    private Transform legTransform;

    [SerializeField]
    private float wantStepAtDistance;

    /// <summary>
    /// The current randomized step threshold, which starts at wantStepAtDistance.
    /// </summary>
    private float maxDist;

    [SerializeField]
    private float moveDuration;

    private float stepDuration;

    [SerializeField]
    private float stepOvershootFraction;

    [SerializeField]
    private Rigidbody rb;

    private bool Moving;

    private IEnumerator coroutine;

    public Transform SpecialTarget;

    public AudioSource StepSound;

    public AudioSource StopSound;

    private WitchMovement witchMove;
}
