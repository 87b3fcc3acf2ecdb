/*
 * Shows a boss's health as a scaled bar above it and raises Health.Reduction with the room's
 * player count. On the master client, it sends hit points every second and runs Die once, which
 * advances the boat, sinks the island and plays death effects. Reset restores the boss for another
 * fight.
 */
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;
using TMPro;

public class BossHealth : MonoBehaviour
{
    public PhotonView photonView;

    public GameObject DeadBossFX;
    private float syncTimer;
    private bool canDie = true;
    private Vector3 startPos;

    public Transform HealthBar;
    public Transform LerpedTransform;
    
    public float hp;
    public int playerCount;
    private Health health;
    public Boat Boat;
    public bool Dead; 

    void Start()
    {
        health = GetComponent<Health>();
        startPos = transform.position;
    }

    void Update()
    {
        // 500 of 1000 hit points gives a bar at half width.
        hp = health.HitPoints / health.MaxHitPoints;
        HealthBar.transform.localScale = new Vector3(hp, 1, 1);
        
        HealthBar.transform.rotation = Camera.main.transform.rotation;
        HealthBar.transform.position = LerpedTransform.position + (Vector3.up * 5);
        
        float healPercent = 1;
        // With 2 players this gives 1.6 and with 3 players 1.9. Offline or alone it stays 1.
        if (PhotonNetwork.InRoom && PhotonNetwork.CurrentRoom.PlayerCount > 1)
        {
            healPercent = 1 + (PhotonNetwork.CurrentRoom.PlayerCount * 0.3f);
        }
        health.Reduction = healPercent;
        
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }

        syncTimer += Time.deltaTime;
        // The master sends its hit points every second and applies the same value to itself.
        if (syncTimer > 1f)
        {
            float fHP = health.HitPoints;
            syncTimer = 0;
            photonView.RPC("RPCSyncHealth", RpcTarget.Others, fHP);
            RPCSyncHealth(fHP);
        }

        // Death needs hit points strictly below 0. canDie makes it fire only once until Reset.
        if (health.HitPoints < 0 && canDie)
        {
            canDie = false;
            photonView.RPC("Die", RpcTarget.Others);
            Die();
        }
    }

    [PunRPC]
    private void RPCSyncHealth(float h)
    {
        health.HitPoints = h;
        // playerCount is set to the number of DummyWitch components under the object tagged
        // Dummies.
        DummyWitch[] witches = GameObject.FindWithTag("Dummies").GetComponentsInChildren<DummyWitch>();
        int i = 0;
        foreach (DummyWitch w in witches)
        {
            i += 1;
        }
        playerCount = i;
    }

    [PunRPC]
    private void Die()
    {
        // NextPort acts only on the master client, so other clients just mark the boss dead.
        Boat.NextPort();
        Dead = true;

        GameControl.control.bossJustDied = 1;
        GetComponent<Rigidbody>().useGravity = true;
        IslandSink sink = GetComponentInParent<IslandSink>();
        if (sink != null)
        {
            sink.StartSink();
        }
        if (DeadBossFX != null)
        {
            // The effect object is destroyed after 5 seconds.
            Destroy(Instantiate(DeadBossFX, transform.position, transform.rotation), 5);
        }
    }

    public void Reset()
    {
        Dead = false;
        transform.position = startPos;
        health.Reset();
        canDie = true;
        GetComponent<Rigidbody>().useGravity = false;
    }
}
