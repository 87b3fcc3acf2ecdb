/*
 * Boss logic for a networked fight. The master client, or the only client when offline, runs the
 * attack and move timers; each decision goes by RPC to the others while the same RPC method is
 * also called locally. Every RPC carries a shared time stamp, so receivers shorten the one-second
 * wind-up by the network delay. Attacks and wandering begin only after the boss loses health, and
 * they speed up as its health drops. The visible mesh is detached and eases after the physics
 * body.
 */
using System;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using System.Collections.Generic;

public class ColosseumBoss : MonoBehaviour
{
    public PhotonView PV;
    public float MoveSpeed = 0.2f;
    public Transform[] MovePoints;
    private int currentPoint;
    private int nextPoint;
    private float waitTime;
    private float moveTimer;
    private float beamTimer;
    private float laserTimer;
    public Transform Mesh;
    private Rigidbody rb;
    private Health health;
    private BossHealth bossHealth;
    public ColoBeam[] Beams;
    public ColoLaser Laser;

    private void Start()
    {
        this.bossHealth = base.GetComponent<BossHealth>();
        // The mesh is unparented so it can trail the body smoothly; OnDestroy removes it, because
        // it no longer goes away with this object.
        this.Mesh.parent = base.transform.parent;
        this.rb = base.GetComponent<Rigidbody>();
        this.health = base.GetComponent<Health>();
    }

    private void Update()
    {
        this.Mesh.position = Vector3.Lerp(this.Mesh.position, base.transform.position, Time.deltaTime * 5f);
        this.Mesh.rotation = Quaternion.Lerp(this.Mesh.rotation, base.transform.rotation, Time.deltaTime * 5f);
    }

    private void FixedUpdate()
    {
        if (this.bossHealth.Dead)
        {
            return;
        }
        // Moving runs on every client, while the attack timers and MoveTargeting act only on the
        // master or when offline.
        this.LaserAttack();
        this.BeamAttacks();
        this.MoveTargeting();
        this.Moving();
    }

    private void LaserAttack()
    {
        float healthFraction = this.health.HitPoints / this.health.MaxHitPoints;
        // Exactly full health means the fight has not started, so there are no lasers yet.
        if (healthFraction == 1f)
        {
            return;
        }
        if (!PhotonNetwork.IsMasterClient && PhotonNetwork.IsConnected)
        {
            return;
        }
        // The speed-up is 1.0, 1.2, 1.4 or 1.6 as health falls below 60%, 40% and 20%: a laser
        // every 4 s at first and every 2.5 s below 20%.
        float speedUp = 1f;
        if (healthFraction < 0.6f)
        {
            speedUp += 0.2f;
        }
        if (healthFraction < 0.4f)
        {
            speedUp += 0.2f;
        }
        if (healthFraction < 0.2f)
        {
            speedUp += 0.2f;
        }
        this.laserTimer += Time.deltaTime * speedUp;
        if (this.laserTimer > 4f)
        {
            this.laserTimer = 0f;
            Vector3 toTarget = base.transform.forward;
            // Targets are DummyWitch objects under the object tagged Dummies that lie within 60
            // units. If there are none, the timer has already been reset, so the next try waits
            // another full period.
            DummyWitch[] dummies = GameObject.FindWithTag("Dummies").GetComponentsInChildren<DummyWitch>();
            if (dummies.Length == 0)
            {
                return;
            }
            List<DummyWitch> inRange = new List<DummyWitch>();
            foreach (DummyWitch dummyWitch in dummies)
            {
                if (Vector3.Distance(base.transform.position, dummyWitch.transform.position) < 60f)
                {
                    inRange.Add(dummyWitch);
                }
            }
            if (inRange.Count == 0)
            {
                return;
            }
            int index = Random.Range(0, inRange.Count);
            toTarget = inRange[index].transform.position - base.transform.position;
            float syncTime = pelberia.Online.Things.CurrentTime;
            // Others receive the RPC and the master runs the same method directly, so every client
            // starts the laser with the same aim.
            this.PV.RPC("RPCStartLaser", RpcTarget.Others, toTarget, syncTime);
            this.RPCStartLaser(toTarget, syncTime);
        }
    }

    [PunRPC]
    private void RPCStartLaser(Vector3 dir, float time)
    {
        float delay = pelberia.Online.Things.CurrentTime - time;
        if (delay < 0f)
        {
            delay = 0f;
        }
        // wt = 1 - delay: a message 0.2 s late waits only 0.8 s, so the attack starts at about the
        // same moment everywhere; a delay over 1 s gives a negative wait, which starts it at once.
        float wt = 1f - delay;
        this.Laser.StartLaser(dir, wt);
    }

    private void BeamAttacks()
    {
        float healthFraction = this.health.HitPoints / this.health.MaxHitPoints;
        if (healthFraction == 1f)
        {
            return;
        }
        if (!PhotonNetwork.IsMasterClient && PhotonNetwork.IsConnected)
        {
            return;
        }
        float speedUp = 1f;
        if (healthFraction < 0.6f)
        {
            speedUp += 0.2f;
        }
        if (healthFraction < 0.4f)
        {
            speedUp += 0.2f;
        }
        if (healthFraction < 0.2f)
        {
            // The last beam step adds 0.42, for 1.82 in all: a beam every 1.5 s at first and about
            // every 0.82 s below 20% health.
            speedUp += 0.42f;
        }
        this.beamTimer += Time.deltaTime * speedUp;
        if (this.beamTimer > 1.5f)
        {
            this.beamTimer = 0f;
            // A beam that is already growing ignores the new start, so picking it again does
            // nothing.
            int beamIndex = Random.Range(0, this.Beams.Length);
            float syncTime = pelberia.Online.Things.CurrentTime;
            this.PV.RPC("RPCStartBeam", RpcTarget.Others, beamIndex, syncTime);
            this.RPCStartBeam(beamIndex, syncTime);
        }
    }

    [PunRPC]
    private void RPCStartBeam(int beamIndex, float time)
    {
        float delay = pelberia.Online.Things.CurrentTime - time;
        if (delay < 0f)
        {
            delay = 0f;
        }
        float wt = 1f - delay;
        this.Beams[beamIndex].StartGrow(wt);
    }

    private void Moving()
    {
        // When the wait set by RPCNewTarget runs out, the boss switches to its next point; every
        // fixed step it adds MoveSpeed to its velocity toward the current point.
        this.waitTime -= Time.deltaTime;
        if (this.waitTime < 0f)
        {
            this.currentPoint = this.nextPoint;
        }
        Vector3 toPoint = this.MovePoints[this.currentPoint].position - base.transform.position;
        this.rb.velocity += toPoint.normalized * this.MoveSpeed;
    }

    private void MoveTargeting()
    {
        if (!(PhotonNetwork.IsMasterClient || !PhotonNetwork.IsConnected))
        {
            return;
        }
        this.moveTimer += Time.deltaTime;
        if (this.moveTimer > 1.5f)
        {
            this.moveTimer = 0f;
            this.NewTarget();
        }
    }

    private void NewTarget()
    {
        int targetPoint = 0;
        float healthFraction = this.health.HitPoints / this.health.MaxHitPoints;
        // At full health the target is always point 0, so the boss stays there until it is hurt.
        if (healthFraction != 1f)
        {
            targetPoint = Random.Range(0, this.MovePoints.Length);
        }
        float syncTime = pelberia.Online.Things.CurrentTime;
        Vector3 velocity = this.rb.velocity;
        Quaternion rotation = base.transform.rotation;
        this.PV.RPC("RPCNewTarget", RpcTarget.Others, base.transform.position, targetPoint, velocity, rotation, syncTime);
        this.RPCNewTarget(base.transform.position, targetPoint, velocity, rotation, syncTime);
    }

    [PunRPC]
    private void RPCNewTarget(Vector3 currentPos, int next, Vector3 velo, Quaternion rot, float time)
    {
        // Receivers snap position, rotation and velocity to the master's values, which corrects
        // drift between clients every 1.5 s.
        base.transform.position = currentPos;
        base.transform.rotation = rot;
        this.rb.velocity = velo;
        float delay = pelberia.Online.Things.CurrentTime - time;
        if (delay < 0f)
        {
            delay = 0f;
        }
        this.waitTime = 1f - delay;
        this.nextPoint = next;
    }

    private void OnDestroy()
    {
        if (this.Mesh != null)
        {
            UnityEngine.Object.Destroy(this.Mesh.gameObject);
        }
    }
}
