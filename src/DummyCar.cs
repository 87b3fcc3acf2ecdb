using UnityEngine;
using Photon.Pun;
using pelberia;

public class DummyCar : MonoBehaviour
{
    public PhotonView PV;
    public float Score = 9999;
    public PingCheck Ping;
    public float WarePoints, NewWarePoints;
    public Racecar LocalCar;
    public Rigidbody LocalRb;

    [PunRPC]
    public void Respawn(Vector3 pos, Quaternion rot)
    {
    }

    public void SpawnGoalPart(Vector3 pos)
    {
    }

    public void SyncScore()
    {
    }
}
