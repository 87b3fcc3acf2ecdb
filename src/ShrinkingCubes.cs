/*
 * On the master client, while active, spawns a cube every few seconds and sends each spawn to all
 * clients by RPC. Each new cube sits 18 units from the last one in a random compass direction.
 * Each cube's ShrinkCube waits out its delay and then narrows in x and z until it destroys itself.
 * StartCubes places the first cube at the duel map, and StopCubes removes every remaining cube.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using static pelberia.Online;

public class ShrinkCube : MonoBehaviour
{
    public float ShrinkDelay;
    private void Update() {
        ShrinkDelay -= Time.deltaTime;
        if (ShrinkDelay < 0) {
            // After the delay runs out, ShrinkDelay goes negative and the x and z scale drop by
            // 0.075 per second, for example to 0.505 at -6.6. The scale reaches the 0.01 cutoff
            // about 13.2 seconds in.
            Vector3 scale = new Vector3(1f + (ShrinkDelay * 0.075f),1f, 1f + (ShrinkDelay * 0.075f));
            transform.localScale = scale;
            if (transform.localScale.x < 0.01f) {
                Destroy(gameObject);
            }
        }
    }
}
public class ShrinkingCubes : MonoBehaviour
{
    public PhotonView PV;
    public GameObject[] CubePrefabs;
    public bool Active;
    private float spawnTimer;
    private float spawnDelay;
    private Vector3 lastSpawnPos;

    public GameObject DuelMap;
    // Update is called once per frame
    void Update()
    {
        if (!Active) {
            return;
        }
        if (!PhotonNetwork.IsMasterClient) {
            return;
        }
        spawnTimer += Time.deltaTime;
        // spawnDelay grows by half a second with each spawn, so the gaps run 5, 5.5, 6 seconds and
        // so on after StartCubes.
        if (spawnTimer > spawnDelay) {
            spawnTimer = 0f;
            spawnDelay += 0.5f;
            SpawnCube();
        }
    }
    private void SpawnCube() {
        float syncTime = Things.CurrentTime;
        int cubeIndex = Random.Range(0, CubePrefabs.Length);
        int mode = Random.Range(0, 4);
        float xdir = 0f;
        float zdir = 0f;
        switch (mode) {
            case 0:
                xdir = 0;
                zdir = -1;
                break;
            case 1:
                xdir = 1;
                zdir = 0;
                break;
            case 2:
                xdir = 0;
                zdir = 1;
                break;
            case 3:
                xdir = -1;
                zdir = 0;
                break;
        }
        float offsetDist = 18f;
        Vector3 stepOffset = new Vector3(xdir * offsetDist, 0f, zdir * offsetDist);
        // Directions are world axes and ignore rotation, so a step may land back on an earlier
        // cube's spot.
        Vector3 spawnPos = lastSpawnPos + stepOffset;
        Quaternion spawnRot = transform.rotation;
        lastSpawnPos = spawnPos;
        PV.RPC("RPCSpawnCube", RpcTarget.Others, syncTime, cubeIndex, spawnPos, spawnRot);
        RPCSpawnCube(syncTime, cubeIndex, spawnPos, spawnRot);
    }
    [PunRPC]
    private void RPCSpawnCube(float syncTime, int cubeIndex, Vector3 pos, Quaternion rot) {
        DuelMap.SetActive(false);
        float diff = Things.CurrentTime - syncTime;
        if (diff < 0f) {
            diff = 0f;
        }
        // Subtracting the sender's timestamp lets every client start shrinking at about the same
        // moment; a message received 0.4 s late gets a 2.6 s delay.
        float shrinkDelay = 3f - diff;
        shrinkDelay = Mathf.Clamp(shrinkDelay, 0f, 3f);
        GameObject newCube = Instantiate(CubePrefabs[cubeIndex], pos, rot);
        newCube.transform.parent = transform;
        newCube.GetComponent<ShrinkCube>().ShrinkDelay = shrinkDelay;
    }
    public void StartCubes() {
        Active = true;
        spawnDelay = 5f;
        spawnTimer = 0f;
        float syncTime = Things.CurrentTime;
        int cubeIndex = Random.Range(0, CubePrefabs.Length);
        Vector3 spawnPos = DuelMap.transform.position;
        Quaternion spawnRot = DuelMap.transform.rotation;
        PV.RPC("RPCSpawnCube", RpcTarget.Others, syncTime, cubeIndex, spawnPos, spawnRot);
        RPCSpawnCube(syncTime, cubeIndex, spawnPos, spawnRot);
        lastSpawnPos = spawnPos;

    }
    public void StopCubes() {
        Active = false;
        ShrinkCube[] cubes = GetComponentsInChildren<ShrinkCube>();
        foreach (var item in cubes) {
            Destroy(item.gameObject);
        }
    }
}
