/*
 * Moves a physics boat along a looping list of waypoints, with a separate mesh smoothly following
 * it and torque that keeps it level. Grounded witches on board are pushed along with it. Only the
 * master client advances the port. NextPort sends RPCNextPort with a time stamp, and each client
 * switches waypoint after a 15 second wait that is shortened by the delay. The master also sends
 * position, velocity, rotation and waypoint index every 2 seconds. The first of these that a
 * client receives resets its LocalWitchHealth.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using static pelberia.Online;

public class Boat : MonoBehaviour
{
    private PhotonView pv;
    public Transform SpawnPoint;

    private Rigidbody rb;
    /// <summary>
    /// Seconds left before newSelected replaces selected. RPCNextPort sets it, and FixedUpdate
    /// counts it down only while waitingOnNew is set.
    /// </summary>
    private float waitTime;
    public float LevelerSpeed = 10000;
    private float syncTimer;
    /// <summary>
    /// Cleared by the first sync sent or received. Only a first received sync resets
    /// LocalWitchHealth.
    /// </summary>
    private bool firstSync = true;

    public List<WitchMovement> Witches = new List<WitchMovement>();
    public Transform BoatMesh;
    public Transform[] BoatPoints;
    public float Speed = 150;

    private int selected;
    private int newSelected;
    private bool waitingOnNew;
    private Transform currentTarget;
    public Transform Water;

    private Vector3 startPos;
    private Quaternion startRot;
    public WitchHealth LocalWitchHealth;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        pv = GetComponent<PhotonView>();
        // The mesh is moved out from under the boat so it can trail the physics body smoothly in
        // Update. Because it no longer belongs to the boat, OnDestroy has to destroy it
        // separately.
        BoatMesh.transform.parent = transform.parent;

        currentTarget = BoatPoints[0];
        startPos = transform.position;
        startRot = transform.rotation;
    }

    void Update()
    {
        // At 60 fps the factor deltaTime*10 is about 0.17, so the mesh closes about a sixth of the
        // gap each frame.
        BoatMesh.position = Vector3.Lerp(BoatMesh.position, transform.position, Time.deltaTime * 10);
        BoatMesh.rotation = Quaternion.Lerp(BoatMesh.rotation, transform.rotation, Time.deltaTime * 10);
    }

    void FixedUpdate()
    {
        // Leveling runs before the room check, so the boat still rights itself offline even though
        // it doesn't travel.
        Leveler();

        if (!PhotonNetwork.InRoom)
        {
            return;
        }
        currentTarget = BoatPoints[selected];

        Vector3 dir = (currentTarget.position - transform.position);
        dir.y = 0;

        float currentDis = Vector3.Distance(transform.position, currentTarget.position);
        // Beyond 4 units the velocity is set outright. Because dir.y is 0, this also zeroes
        // vertical speed. Closer in, each step adds only a small velocity change of Speed*0.01,
        // which is 1.5 with the default 150.
        if (currentDis > 4)
        {
            rb.velocity = dir.normalized * Speed;
        }
        else
        {
            rb.AddForce(dir.normalized * Speed * 0.01f, ForceMode.VelocityChange);
        }

        // Within 30 units the boat turns toward the waypoint's own forward instead of its
        // direction of travel, so it settles into the port's heading.
        if (currentDis < 30)
        {
            dir = currentTarget.forward;
        }
        float rotDif = Quaternion.Angle(transform.rotation, Quaternion.LookRotation(dir, Vector3.up));
        float rotDifB = Quaternion.Angle(transform.rotation, Quaternion.LookRotation(-dir, Vector3.up));
        // Whichever of dir and -dir is nearer is used, so the boat can travel with either end
        // first instead of turning round.
        if (rotDif < rotDifB)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(dir, Vector3.up), Time.deltaTime * 0.1f);
        }
        else
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(-dir, Vector3.up), Time.deltaTime * 0.1f);
        }

        // Each physics step adds a tenth of the boat's horizontal velocity to every grounded witch
        // in the list.
        Vector3 bVelo = rb.velocity * 0.1f;
        bVelo.y = 0;

        foreach (WitchMovement w in Witches)
        {
            if (w.Ground.Grounded)
            {
                if (w.Rb == null || w.WitchAnim == null)
                {
                    // The return that follows the removal ends the loop before the changed list is
                    // enumerated again. It also skips the port countdown and the sync for this
                    // step.
                    Witches.Remove(w);
                    return;
                }
                w.Rb.velocity += bVelo;
                w.WitchAnim.BoatVelo = rb.velocity;
            }
        }

        if (waitingOnNew)
        {
            // This runs in FixedUpdate, so deltaTime here is the fixed step.
            waitTime -= Time.deltaTime;
            if (waitTime < 0)
            {
                selected = newSelected;
                waitingOnNew = false;
            }
        }

        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }
        syncTimer += Time.deltaTime;
        // The master broadcasts its state every 2 seconds and applies the same values to itself.
        if (syncTimer > 2)
        {
            syncTimer = 0;
            SyncBoat();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("BulletHit") || other.gameObject.CompareTag("BulletDodge"))
        {
            if (!other.isTrigger)
            {
                return;
            }
            // Only trigger colliders tagged BulletHit or BulletDodge that carry a WitchMovement
            // are added.
            WitchMovement w = other.gameObject.GetComponent<WitchMovement>();
            if (w != null)
            {
                Witches.Add(w);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("BulletHit") || other.gameObject.CompareTag("BulletDodge"))
        {
            if (!other.isTrigger)
            {
                return;
            }
            WitchMovement w = other.gameObject.GetComponent<WitchMovement>();
            if (w != null)
            {
                Witches.Remove(w);
                // Clearing BoatVelo stops the witch's animation from using the boat's speed after
                // it leaves.
                w.WitchAnim.BoatVelo = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Measures from a point 10 units below the centre to points 10 units out on each local side.
    /// When level, both distances are sqrt(200), about 14.14, so no torque is applied. If the right
    /// point drops 2 units, the distances become about 12.65 and 15.49, and the difference of 2.84
    /// times LevelerSpeed becomes torque about local forward. The front/back pair works the same
    /// way about local right.
    /// </summary>
    void Leveler()
    {
        // Side to Side leveling
        Vector3 below = transform.position;
        below.y -= 10;
        Vector3 one = transform.rotation * Vector3.right * 10;
        Vector3 two = transform.rotation * Vector3.left * 10;

        float distA = Vector3.Distance(transform.position + one, below);
        float distB = Vector3.Distance(transform.position + two, below);
        float dif = distB - distA;

        rb.AddRelativeTorque(Vector3.forward * dif * LevelerSpeed);

        // Ahead to Behind
        Vector3 one2 = transform.rotation * Vector3.forward * 10;
        Vector3 two2 = transform.rotation * Vector3.back * 10;

        float distA2 = Vector3.Distance(transform.position + one2, below);
        float distB2 = Vector3.Distance(transform.position + two2, below);
        float dif2 = distA2 - distB2;

        rb.AddRelativeTorque(Vector3.right * dif2 * LevelerSpeed);
    }

    public void NextPort()
    {
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }

        int newSel = selected;
        newSel += 1;
        // With 3 waypoints, index 2 wraps to 0.
        if (newSel >= BoatPoints.Length)
        {
            newSel = 0;
        }

        float currentTime = Things.CurrentTime;
        pv.RPC("RPCNextPort", RpcTarget.Others, newSel, currentTime);
        RPCNextPort(newSel, currentTime);
    }

    [PunRPC]
    private void RPCNextPort(int sel, float time)
    {
        float dif = Things.CurrentTime - time;
        if (dif < 0)
        {
            dif = 0;
        }
        // A call sent 0.3 s ago gives a 14.7 s wait. If this clock is behind the sender's, dif
        // clamps to 0 and the full 15 s applies.
        waitTime = 15 - dif;

        newSelected = sel;

        Vector3 currentPos = transform.position;
        currentPos.y = 0;
        // Moves Water to sit under the boat at height 0.
        Water.position = currentPos;

        waitingOnNew = true;
    }

    void SyncBoat()
    {
        Vector3 currentPos = transform.position;
        Vector3 velo = rb.velocity;
        Quaternion rot = transform.rotation;
        // Clearing firstSync before the local RPCSyncBoat call keeps the master from resetting its
        // own witch's health.
        firstSync = false;
        pv.RPC("RPCSyncBoat", RpcTarget.Others, currentPos, velo, rot, selected);
        RPCSyncBoat(currentPos, velo, rot, selected);
    }

    [PunRPC]
    private void RPCSyncBoat(Vector3 currentPos, Vector3 velo, Quaternion rot, int sel)
    {
        transform.position = currentPos;
        transform.rotation = rot;
        rb.velocity = velo;
        selected = sel;

        if (firstSync)
        {
            firstSync = false;
            LocalWitchHealth.Reset(true);
        }
    }

    /// <summary>
    /// Velocity, the witch list and firstSync are left unchanged.
    /// </summary>
    public void Reset()
    {
        selected = 0;
        newSelected = 0;
        waitingOnNew = false;
        syncTimer = 0;
        waitTime = 0;
        transform.position = startPos;
        transform.rotation = startRot;
    }

    void OnDisable()
    {
        Witches.Clear();
    }

    void OnDestroy()
    {
        Witches.Clear();
        if (BoatMesh != null)
        {
            Destroy(BoatMesh.gameObject);
        }
    }
}
