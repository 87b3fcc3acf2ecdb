using UnityEngine;
using pelberia;
using boatbuds;

/// <summary>
/// Shell with its own ballistics instead of Rigidbody physics. Each step casts along the path, so a
/// fast shell cannot pass through thin colliders.
/// </summary>
public class CannonBall : MonoBehaviour
{

    public GameObject ExplosionFX;
    public LayerMask Layer;
    public Vector3 Velocity;
    public float Mass;
    public float Drag;
    public Transform[] DontExplodeOnThese;
    public string ShooterName;
    public OnlineDummy ShooterDummy;
    public bool LocalShot;
    private float damage = 1f;

    private void Start() {
        Destroy(gameObject, 10f);
    }

    private void FixedUpdate()
    {
        //FIRST LETS APPLY THE FORCES
        Velocity = Velocity + Physics.gravity * Time.fixedDeltaTime;
        // Drag takes a fixed amount of speed off per second, not a share of it.
        Velocity = Vector3.MoveTowards(Velocity, Vector3.zero, Drag * Time.fixedDeltaTime);

        //THEN CALCULATE THE NEW POSITION

        //SAVE THEN OLD POSITION FOR RAYCASTING PURPOSES
        Vector3 oldPos = transform.position;

        //CALCULATE THE NEW POSITION VIA VELOCITY
        Vector3 newPos = oldPos + Velocity * Time.fixedDeltaTime;

        //CALCULATE THE LENGTH OF THE RAY NEEDED TO CAST
        float rayLenght = Velocity.magnitude * Time.fixedDeltaTime;

        //USE THAT RAY LENGTH TO CAST USING DEDICATED FUNCTION
        ShellRay(oldPos, newPos, rayLenght);

        //FINALLY WE NEED TO CHANGE THE ROTATION
        if (Velocity.sqrMagnitude > 0f) {
            transform.forward = Velocity.normalized;
        }
    }

    /// <summary>
    /// Moves the shell to a corrected position while still checking the jump for hits. The trail
    /// point is added first so the trail does not show a gap.
    /// </summary>
    public void AdjustShellPosition(Vector3 adjustedPos) {
        GetComponentInChildren<TrailRenderer>().AddPosition(transform.position);
        float rayLenght = Vector3.Distance(transform.position, adjustedPos);
        ShellRay(transform.position, adjustedPos, rayLenght);
    }

    private void ShellRay(Vector3 oldPos, Vector3 newPos, float rayLenght) {
        //CALCULATE THE DIRECTION FOR THE RAY
        Vector3 dir = newPos - oldPos;
        //CREATE THE HITINFO VARIABLE TO STORE THE COLLISION
        RaycastHit hitinfo;

        // The cast radius is 0.1. Hits on the listed transforms are ignored by moving on, but only
        // the first hit is checked, so anything behind an ignored collider is missed in that step.
        if (Physics.SphereCast(oldPos, 0.1f, dir.normalized, out hitinfo, rayLenght, Layer)) {
            //IF WE FOUND SOMETHING CHECK TO SEE IF ITS ONE OF THE FORBIDDEN OBJECTS TO EXPLODE ON
            foreach (var item in DontExplodeOnThese) {
                //IF SO JUST IGNORE IT AND SET THE POSITION
                if (hitinfo.collider.transform == item) {
                    transform.position = newPos;
                    return;
                }
            }
            Explode(hitinfo.point);
            return;
        }
        transform.position = newPos;
        return;
    }

    private void Explode(Vector3 pos) {
        //FIRST GET ALL NEARBYS COLLIDERS WITH THAT LAYER IN A RADIUS OF 7
        Collider[] nearby = Physics.OverlapSphere(pos, 7f, Layer);
        //THEN LOOP
        foreach (var item in nearby) {
            //CHECK TO MAKE SURE ITS NOT A TRIGGER
            if (item.isTrigger) {
                continue;
            }
            //NOW DO DAMAGE
            Damageable d = item.GetComponent<Damageable>();
            if (d != null) {
                //IF YES THEN WE HURT THEM
                d.GotHit(damage, ShooterName, ShooterDummy, LocalShot);
            }
            //ALSO ADD FORCE TO ANY RIGIDBODIES FOUND WITH DISTANCE FALLOFF, FANCY!!!!
            Rigidbody r = item.GetComponent<Rigidbody>();
            // The force falls off over 4 units, although damage reaches 7. Child colliders without
            // their own body push their parent's rigidbody instead.
            if (r != null) {
                r.AddExplosionForce(damage * 500f, pos, 4f ,0.1f, ForceMode.Impulse);
                continue;
            }
            r = item.GetComponentInParent<Rigidbody>();
            if (r != null) {
                r.AddExplosionForce(damage * 500f, pos, 4f, 0.1f, ForceMode.Impulse);
                continue;
            }
        }
        //INSTANTIATE AND DESTROY THE EFFECT
        Destroy(Instantiate(ExplosionFX, pos, transform.rotation), 2f);
        //GET RID OF THIS OBJECT
        Destroy(gameObject);
    }
}
