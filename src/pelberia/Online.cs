/*
 * Scene-wide networking helper reached through the static Things, which is set in Awake. Each
 * frame it advances a clock that the master client shares with the others and shows or hides the
 * hit marker. It also sends shots and chat lines to the other clients.
 */
using UnityEngine;
using Photon.Pun;

namespace pelberia
{
    public class Online : MonoBehaviour
    {
        public static Online Things;
        public PhotonView photonView;
        /// <summary>
        /// Found through the Chat tag in Awake, so a tagged object with a RoomChat must already
        /// exist when this wakes.
        /// </summary>
        RoomChat chat;

        private void Awake()
        {
            chat = GameObject.FindWithTag("Chat").GetComponent<RoomChat>();
            Things = this;
        }

        public LayerMask Layer;
        public float CurrentTime;
        public float SyncTimer;
        public GameObject BrainCheat;
        public float HitTimer;

        void Update()
        {
            SyncedTimeMess();
            HitMarker();
        }

        void HitMarker()
        {
            // HitTimer counts down each frame and the BrainCheat object shows while it is above
            // zero; setting it to 0.5 shows the object for about half a second.
            HitTimer -= Time.deltaTime;
            if(HitTimer > 0)
            {
                BrainCheat.SetActive(true);
            }
            else
            {
                BrainCheat.SetActive(false);
            }
        }

        void SyncedTimeMess()
        {
            // Every client advances its clock locally; only the master client wraps it past 10000
            // and broadcasts it every 2 seconds.
            CurrentTime += Time.deltaTime;
            if (!PhotonNetwork.IsMasterClient)
                return;
            if (CurrentTime > 10000)
                CurrentTime = 0;
            SyncTimer += Time.deltaTime;
            if(SyncTimer > 2f)
            {
                SyncTimer = 0;
                photonView.RPC("RPCSyncTime", RpcTarget.AllViaServer, CurrentTime);
            }
        }

        [PunRPC]
        private void RPCSyncTime(float ct)
        {
            // GetPing is in milliseconds, so scaling by 0.001 adds the round trip in seconds: at
            // 80 ms a received 12.0 becomes 12.08. AllViaServer delivers this to the master client
            // as well.
            CurrentTime = ct + PhotonNetwork.GetPing() * 0.001f;
        }

        public void TankShot(Vector3 pos, Vector3 velo)
        {
            if (PhotonNetwork.InRoom)
                photonView.RPC("RPCTankShot", RpcTarget.Others, pos, velo, CurrentTime);
            // Runs on this client whether or not it is in a room, so shots also happen offline.
            RPCTankShot(pos, velo, CurrentTime);
        }

        [PunRPC]
        private void RPCTankShot(Vector3 pos, Vector3 velo, float st)
        {
            float dif = (CurrentTime - st);
        }

        public void LocalChat(string message)
        {
            chat.AddLine(message);
        }

        public void OnlineChat(string message)
        {
            // Sent to every client including this one, whereas LocalChat shows the line only here.
            chat.photonView.RPC("AddLine", RpcTarget.All, message);
        }
    }
}
