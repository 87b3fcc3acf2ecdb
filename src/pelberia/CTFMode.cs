/*
 * Keeps the single flag on its stand or at the current carrier's holding point each frame and
 * tracks blue and red capture counts for two text fields. Pick-up, drop and capture notices arrive
 * from FlagHolder RPCs on every client. Only the master client checks for a winning score; it then
 * announces it in chat, zeroes both scores, re-randomizes the teams and pushes the scores to the
 * other clients.
 */
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;

namespace pelberia
{
    public class CTFMode : MonoBehaviour
    {
        public PhotonView PV;
        public Flag Flag;
        public Transform FlagStand;
        public FlagHolder ActiveFlagCarrier;
        /// <summary>
        /// Each client counts captures from its own capture RPCs, and the master's values overwrite
        /// the others through RPCSyncScore.
        /// </summary>
        int blueScore;
        int redScore;
        public TeamBalance Balance;
        public Text BlueText;
        public Text RedText;
        public Team LocalTeam;

        // Update is called once per frame
        void Update()
        {
            FlagMove();
            ScoreKeeping();
            // Flag placement and the score text run on every client, while the win check is left
            // to the master alone.
            if(!PhotonNetwork.IsMasterClient)return;
            ScoreCheck();
        }

        void ScoreKeeping()
        {
            BlueText.text = blueScore.ToString();
            RedText.text = redScore.ToString();
        }

        void ScoreCheck()
        {
            // Above 2 means the third capture wins: a blue score of 3 calls Winner(true).
            if(blueScore > 2)Winner(true);
            if(redScore > 2)Winner(false);
        }

        void Winner(bool blu)
        {
            string winStr = "Red winners!!";
            if(blu)winStr = "Blue winners!!";
            Online.Things.OnlineChat(winStr);
            blueScore = 0;
            redScore = 0;
            Balance.RandomizeTeams();
            SyncScore();
        }

        void FlagMove()
        {
            // The stand's pose is the default; a non-null carrier overrides it.
            Vector3 pos = FlagStand.position;
            Quaternion rot = FlagStand.rotation;
            if(ActiveFlagCarrier != null)
            {
                pos = ActiveFlagCarrier.FlagHoldingPoint.position;
                rot = ActiveFlagCarrier.FlagHoldingPoint.rotation;
            }

            Flag.transform.position = pos;
            Flag.transform.rotation = rot;
        }

        public void SomeonePickedUpTheFlag(FlagHolder holder)
        {
            ActiveFlagCarrier = holder;
            Flag.Carried = true;
        }
        public void SomeoneDroppedTheFlag()
        {
            ActiveFlagCarrier = null;
            Flag.Carried = false;
        }

        public void SomeoneCapturedTheFlag(bool blue)
        {
            ActiveFlagCarrier = null;
            Flag.Carried = false;
            if(blue)
            {
                blueScore ++;
            }
            else
            {
                redScore ++;
            }
            // SyncScore returns early on non-master clients, so only the master's capture count is
            // pushed out.
            SyncScore();
        }

        public void SyncScore()
        {
            if(!PhotonNetwork.IsMasterClient)return;
            PV.RPC("RPCSyncScore", RpcTarget.Others, blueScore, redScore);
        }

        [PunRPC]
        void RPCSyncScore(int bs, int rs)
        {
            blueScore = bs;
            redScore = rs;
        }
    }
}
