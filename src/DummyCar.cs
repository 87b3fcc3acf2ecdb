using UnityEngine;
using Photon.Pun;
using pelberia;

/// <summary>
/// The network copy of a player's car, under "Dummies". The owner's copy follows the local car,
/// places and holds it on a respawn and sends its Score when it changes; every client ranks the
/// copies by Score (9999 until the car finishes the round).
/// </summary>
public class DummyCar : MonoBehaviour
{
    public PhotonView PV;
    public float Score = 9999;
    public PingCheck Ping;
    public float WarePoints, NewWarePoints;
    public Racecar LocalCar;
    public Rigidbody LocalRb;
    public GameObject GoalPartFX;
    float syncedScore = 9999;

    void Start()
    {
        transform.parent = GameObject.FindWithTag("Dummies").transform;
    }

    private void FixedUpdate()
    {
        if (!PV.IsMine)
            return;

        if (LocalRb == null)
        {
            PhotonNetwork.Destroy(PV);
            return;
        }
        transform.position = LocalRb.transform.position;
        transform.rotation = LocalRb.transform.rotation;
        if (PV.Owner.NickName != GameControl.control.playerName)
            PV.Owner.NickName = GameControl.control.playerName;
        if (Score != syncedScore)
            SyncScore();
    }

    // A new round: no finish yet nor new ware points, and the local car is placed at its start,
    // able to park again, and held (kinematic) until the countdown releases it.
    [PunRPC]
    public void Respawn(Vector3 pos, Quaternion rot)
    {
        Score = 9999;
        NewWarePoints = 0;
        if (!PV.IsMine || LocalRb == null)
            return;

        LocalCar.CanPark = true;
        LocalRb.isKinematic = true;
        LocalRb.velocity = Vector3.zero;
        LocalRb.angularVelocity = Vector3.zero;
        LocalRb.transform.position = pos;
        LocalRb.transform.rotation = rot;
        transform.position = pos;
        transform.rotation = rot;
    }

    // The finish effect at the goal, for everyone.
    public void SpawnGoalPart(Vector3 pos)
    {
        PV.RPC("RPCSpawnGoalPart", RpcTarget.Others, pos);
        RPCSpawnGoalPart(pos);
    }

    [PunRPC]
    private void RPCSpawnGoalPart(Vector3 pos)
    {
        Destroy(Instantiate(GoalPartFX, pos, Quaternion.identity), 4f);
    }

    public void SyncScore()
    {
        syncedScore = Score;
        PV.RPC("RPCSyncScore", RpcTarget.Others, Score);
    }

    [PunRPC]
    private void RPCSyncScore(float sc)
    {
        Score = sc;
    }
}
