/*
 * Runs a winner sequence on every client when HitThirteen is called. The winner's name fills
 * WinnerText and a win effect spawns on each dummy. Six seconds later each client resets every
 * dummy's score and respawns it at the world origin.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

namespace pelberia
{
    public class ScoreCheck : MonoBehaviour
    {
        public GameObject WinFX;
        public PhotonView PV;
        public Text WinnerText;
        private float winnerTimer;
        private bool winner;

        // Update is called once per frame
        void Update()
        {
            if(winner == true)
            {
                winnerTimer += Time.deltaTime;
                // After six seconds the winner flag clears before the resets, so they run only
                // once.
                if(winnerTimer > 6)
                {
                    winner = false;
                    OnlineDummy[] lots = GameObject.FindWithTag("Dummies").GetComponentsInChildren<OnlineDummy>();
                    foreach (OnlineDummy lot in lots)
                    {
                        lot.ResetScore();
                        lot.Respawn(Vector3.zero, Quaternion.identity);
                    }
                }
            }
            else
            {
                // Outside a win the text is cleared every frame.
                WinnerText.text = "";
            }
        }
        public void HitThirteen(string winnername)
        {
            // Ignored during an active win, so repeated calls do not restart the sequence.
            if(winner)return;
            PV.RPC("RPCHitThirteen", Photon.Pun.RpcTarget.Others, winnername);
            RPCHitThirteen(winnername);
        }

        [Photon.Pun.PunRPC]
        private void RPCHitThirteen(string name)
        {
            // The same guard on receivers drops duplicate RPCs that arrive while a win is already
            // showing.
            if(winner)return;
            winner = true;
            winnerTimer = 0;
            WinnerText.text = name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name + name;
            OnlineDummy[] lots = GameObject.FindWithTag("Dummies").GetComponentsInChildren<OnlineDummy>();
            foreach (OnlineDummy lot in lots)
            {
                // Each win effect is removed after 3 seconds.
                Destroy(Instantiate(WinFX, lot.transform.position, lot.transform.rotation), 3);
            }
        }
    }
}
