/*
 * Holds a player's team as Red and Blue flags and each frame shows the matching coloured flag at
 * the holder's point. MoveToRed and MoveToBlue send RPCMove to all clients, including the sender,
 * which sets exactly one flag and respawns the owner's DemonHealth at the origin. SyncTeam lets
 * the owner rebroadcast its current flags.
 */
using UnityEngine;
using Photon.Pun;

namespace pelberia
{
    public class Team : MonoBehaviour
    {
        public bool Red;
        public bool Blue;
        public GameObject RedFlag;
        public GameObject BlueFlag;
        public FlagHolder Holder;
        public PhotonView PV;
        public DemonHealth LocalHealth;
        // Start is called before the first frame update
        void Start()
        {
            // Without both flag objects this component neither hides nor places flags.
            if(RedFlag == null || BlueFlag == null) return;
            RedFlag.SetActive(false);
            BlueFlag.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            if(RedFlag == null || BlueFlag == null) return;
            // The Blue branch runs after this one, so if both are true the blue flag is shown.
            if(Red)
            {
                RedFlag.SetActive(true);
                BlueFlag.SetActive(false);
                RedFlag.transform.position = Holder.FlagHoldingPoint.position;
                RedFlag.transform.rotation = Holder.FlagHoldingPoint.rotation;
            }
            if(Blue)
            {
                RedFlag.SetActive(false);
                BlueFlag.SetActive(true);
                BlueFlag.transform.position = Holder.FlagHoldingPoint.position;
                BlueFlag.transform.rotation = Holder.FlagHoldingPoint.rotation;
            }
        }

        public void MoveToRed()
        {
            PV.RPC("RPCMove", RpcTarget.All, false);
        }
        public void MoveToBlue()
        {
            PV.RPC("RPCMove", RpcTarget.All, true);
        }
        
        [PunRPC]
        void RPCMove(bool bluee)
        {
            Blue = bluee;
            // Moving always leaves exactly one of the two flags set.
            Red = !bluee;

            // Only the owning client respawns its own health component after a team change.
            if(PV.IsMine&& LocalHealth != null)
            {
                LocalHealth.Respawn(Vector3.zero, Quaternion.identity);
            }
        }

        public void SyncTeam()
        {
            // Only the owner rebroadcasts, so other clients take on the owner's values.
            if(!PV.IsMine)return;
            PV.RPC("RPCSyncTeam", RpcTarget.All, Blue, Red);
        }

        [PunRPC]
        void RPCSyncTeam(bool b, bool r)
        {
            Blue = b;
            Red = r;
        }
    }
}
