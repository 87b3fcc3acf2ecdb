/*
 * Links one networked player to the shared CTFMode found under "Control". Each frame it marks
 * Holding when the flag sits at this player's holding point. For the owned instance it also copies
 * this player's team into CTFMode.LocalTeam. Pick-up, capture and drop act only on the owner, who
 * sends the event to others by RPC and runs it locally, so every client updates CTFMode and plays
 * the effect.
 */
using UnityEngine;
using Photon.Pun;

namespace pelberia
{
    public class FlagHolder : MonoBehaviour
    {
        public GameObject PickUpFx;
        public GameObject DropFx;
        public GameObject CaptureFx;
        public Team Team;
        private CTFMode ctf;
        public Transform FlagHoldingPoint;
        public PhotonView PV;
        public bool Holding;
        // Start is called before the first frame update
        void Start()
        {
            ctf = GameObject.FindWithTag("Control").GetComponentInChildren<CTFMode>();
        }

        // Update is called once per frame
        void Update()
        {
            if(ctf == null)return;
            // CTFMode.FlagMove places the flag exactly at the carrier's holding point, so this
            // comparison is true only for the current carrier.
            if(ctf.Flag.transform.position == FlagHoldingPoint.position)
            {
                Holding = true;
            }
            else
            {
                Holding = false;
            }
            // Only the locally owned player defines LocalTeam, which Flag uses to choose its
            // marker.
            if(!PV.IsMine)return;
            ctf.LocalTeam.Blue = Team.Blue;
            ctf.LocalTeam.Red = Team.Red;
        }

        public void PickedUpFlag()
        {
            if(!PV.IsMine)return;
            PV.RPC("RPCPickUpFlag", RpcTarget.Others);
            RPCPickUpFlag();
        }
        [PunRPC]
        private void RPCPickUpFlag()
        {
            ctf.SomeonePickedUpTheFlag(this);
            Destroy(Instantiate(PickUpFx, FlagHoldingPoint.position, FlagHoldingPoint.rotation), 2);
        }
        public void CapturedFlag()
        {
            if(!PV.IsMine)return;
            // The capturer's Blue value picks the scoring side: true adds to blue, false to red.
            PV.RPC("RPCCapturedFlag", RpcTarget.Others, Team.Blue);
            RPCCapturedFlag(Team.Blue);
        }
        [PunRPC]
        private void RPCCapturedFlag(bool blue)
        {
            ctf.SomeoneCapturedTheFlag(blue);
            Destroy(Instantiate(CaptureFx, FlagHoldingPoint.position, FlagHoldingPoint.rotation), 2);
        }
        public void DroppedFlag()
        {
            if(!PV.IsMine)return;
            PV.RPC("RPCDroppedFlag", RpcTarget.Others);
            RPCDroppedFlag();
        }
        [PunRPC]
        private void RPCDroppedFlag()
        {
            ctf.SomeoneDroppedTheFlag();
            Destroy(Instantiate(DropFx, FlagHoldingPoint.position, FlagHoldingPoint.rotation), 2);
        }
        /// <summary>
        /// The owner re-sends the pick-up only to other clients and only while holding, so their
        /// CTFMode re-learns the carrier without replaying the local effect.
        /// </summary>
        public void CheckIfAnyoneIsHolding()
        {
            if(!PV.IsMine)return;
            if(Holding == false)return;
            PV.RPC("RPCPickUpFlag", RpcTarget.Others);
        }
    }
}
