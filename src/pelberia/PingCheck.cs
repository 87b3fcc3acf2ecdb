/*
 * Every 4 seconds in a room, each copy records this client's Photon ping, and the owning copy
 * sends its value to the others. As a result, onlinePing holds the owner's ping on every client,
 * which OnlineDummy adds to the local ping.
 */
using UnityEngine;
using Photon.Pun;

namespace pelberia
{
    public class PingCheck : MonoBehaviour
    {
        float pingTimer;
        public float ping;
        public float onlinePing;
        public PhotonView photonView;

        void Start()
        {
            // Starting between 1 and 4 puts the first reading 0 to 3 seconds after joining and
            // spreads the copies apart.
            pingTimer = Random.Range(1f, 4f);
        }

        void Update()
        {
            PingMess();
        }

        void PingMess()
        {
            if (PhotonNetwork.InRoom)
            {
                pingTimer += Time.deltaTime;
                if (pingTimer > 4f)
                {
                    pingTimer = 0;
                    ping = PhotonNetwork.GetPing();

                    if (photonView.IsMine)
                    {
                        photonView.RPC("RPCPing", RpcTarget.Others, ping);
                        RPCPing(ping);
                    }
                }
            }
        }

        [PunRPC]
        private void RPCPing(float p)
        {
            onlinePing = p;
        }
    }
}
