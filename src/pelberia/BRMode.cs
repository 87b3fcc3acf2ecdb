/*
 * Runs a last-player-standing round loop over Photon. The master client counts the OnlineDummy
 * children of "Dummies" and starts a five-second countdown once at least two are present. It then
 * shuffles the spawn points, respawns everyone and polls every half second until one or no players
 * are still active in the round. Every state change goes through ChangeState, which sends
 * RPCChangeState to other clients and runs it locally, so all clients reset their timers and store
 * the winner string, then start the KillWall or spawn the win effect. TextThings runs on every
 * client to show the live count or the winner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using TMPro;

namespace pelberia
{
    public class BRMode : MonoBehaviour
    {
        public enum State {Wait, Game, Winner};
        public GameObject WinFX;
        public PhotonView PV;
        public State CurrentState;
        public float stateTimer;
        /// <summary>
        /// Found in Start under the object tagged "Control"; round announcements go out through its
        /// PhotonView to all clients.
        /// </summary>
        RoomChat chat;
        /// <summary>
        /// Becomes true in NotMasterClientThings once this client is the master client, and is
        /// cleared only in the disconnected branch of Update.
        /// </summary>
        public bool master;
        /// <summary>
        /// Used by the Wait polling in MasterClientThings and by the active-count refresh in
        /// TextThings; RPCChangeState zeroes it on every state change.
        /// </summary>
        private float playerCheckTimer;
        private int playerCount;
        /// <summary>
        /// Set once a countdown line has been announced, so "Countdown cancelled." is sent only
        /// once when the count drops below the minimum.
        /// </summary>
        private bool tryingToStart;
        public Transform[] SpawnPoints;
        public Text WinnerText;
        public Text ActivePlayersText;
        /// <summary>
        /// Written by RPCChangeState on every client and read by TextThings for the Winner display.
        /// </summary>
        string winnerString = "";
        public KillWall Wall;
        public GameObject MiscThings;
        GameObject currentMisc;
        /// <summary>
        /// While true, TextThings leaves WinnerText untouched during Game; RPCChangeState clears it
        /// when a Game starts.
        /// </summary>
        public bool PlayerWaitingToJoin;

        // Start is called before the first frame update
        void Start()
        {
            chat = GameObject.FindWithTag("Control").GetComponentInChildren<RoomChat>();
        }

        // Update is called once per frame
        void Update()
        {
            if(PhotonNetwork.IsConnected)
            {
                if(!master)
                {
                    NotMasterClientThings();
                }
                else
                {
                    MasterClientThings();
                }
            }
            else
            {
                // Without a connection the loop falls back to Wait with a zero timer, so the next
                // connection starts from a fresh state.
                master = false;
                CurrentState = State.Wait;
                stateTimer = 0;
            }
            TextThings();
            if(CurrentState == State.Wait)
            {
                // Resetting every frame while waiting keeps the wall inactive and at its start
                // position until RPCChangeState starts it.
                Wall.ResetWall();
            }
        }

        void NotMasterClientThings()
        {
            if(PhotonNetwork.IsMasterClient)
            {
                master = true;
            }
        }

        void MasterClientThings()
        {
            int minPlayers = 2;
            switch(CurrentState)
            {
                case State.Wait:
                    playerCheckTimer += Time.deltaTime;
                    // Reset to -0.5 rather than 0, so after the first check at 0.5 s the dummies
                    // are recounted roughly once per second.
                    if(playerCheckTimer > 0.5f)
                    {
                        playerCheckTimer = -0.5f;
                        OnlineDummy[] dummies = GameObject.Find("Dummies").GetComponentsInChildren<OnlineDummy>();
                        playerCount = dummies.Length;
                        if(playerCount >= minPlayers)
                        {
                            tryingToStart = true;
                            // The seconds shown are Floor(5.9 - stateTimer): with stateTimer 0
                            // this shows 5, and with 1.2 it shows 4, counting down toward the
                            // start at more than 5 s.
                            chat.photonView.RPC("AddLine", RpcTarget.All, "Starting "+playerCount+" player game in: "+Mathf.Floor(5.9f-stateTimer)+"..");
                        }
                        else if(tryingToStart)
                        {
                            tryingToStart = false;
                            chat.photonView.RPC("AddLine", RpcTarget.All, "Countdown cancelled.");
                        }
                    }

                    // Uses the count from the last poll, so the countdown keeps running every
                    // frame between polls and stops at once when a poll finds too few players.
                    if(playerCount >= minPlayers)
                    {
                        stateTimer += Time.deltaTime;
                        if(stateTimer > 5)
                        {
                            stateTimer = 0;
                            playerCheckTimer = 0;
                            // The state change is sent before the respawns, so clients are already
                            // in Game when the Respawn RPCs arrive in the usual send order.
                            ChangeState(State.Game, "");
                            
                            // In-place Fisher–Yates shuffle: each index from the end swaps with a
                            // random index at or below it, so every ordering of the spawn points
                            // is equally likely.
                            for(int i = SpawnPoints.Length - 1; i > 0; i--)
                            {
                                int j = Random.Range(0, i + 1);
                                Transform temp = SpawnPoints[i];
                                SpawnPoints[i] = SpawnPoints[j];
                                SpawnPoints[j] = temp;
                            }
                            // Dummy i takes spawn point i, so there must be at least as many spawn
                            // points as dummies for the indexing to stay in range.
                            OnlineDummy[] lots = GameObject.Find("Dummies").GetComponentsInChildren<OnlineDummy>();
                            for (int i = 0; i < lots.Length; i++)
                            {
                                // Other clients receive the position raised by 0.5 units, while
                                // the local call uses the spawn point's own position.
                                lots[i].PV.RPC("Respawn", RpcTarget.Others, SpawnPoints[i].position + Vector3.up * 0.5f, SpawnPoints[i].rotation);
                                lots[i].Respawn(SpawnPoints[i].position, SpawnPoints[i].rotation);
                                lots[i].ChangeActiveInRound(true);
                            }
                        }
                    }
                    else
                    {
                        stateTimer = 0;
                    }
                break;
                case State.Game:
                    stateTimer += Time.deltaTime;
                    // Survivors are recounted every half second rather than every frame.
                    if(stateTimer > 0.5f)
                    {
                        stateTimer = 0;
                        List<OnlineDummy> liveLanders = new List<OnlineDummy>();
                        OnlineDummy[] lots = GameObject.Find("Dummies").GetComponentsInChildren<OnlineDummy>();
                        foreach (OnlineDummy lot in lots)
                        {
                            if(lot.ActiveInRound)
                            {
                                liveLanders.Add(lot);
                            }
                        }
                        // Exactly one active dummy wins, gets 2 points, has its score synced and
                        // is announced; with two or more active the round continues.
                        if(liveLanders.Count == 1)
                        {
                            winnerString = liveLanders[0].PV.Owner.NickName;
                            liveLanders[0].Score += 2;
                            liveLanders[0].SyncScore(true);
                            chat.photonView.RPC("AddLine", RpcTarget.All, winnerString + " revels in glory!");
                            ChangeState(State.Winner, winnerString);
                        }
                        else if(liveLanders.Count == 0)
                        {
                            // When no dummy is active, the same tie text is both announced in chat
                            // and shown as the winner string.
                            winnerString = "TIE TIE TIE";
                            chat.photonView.RPC("AddLine", RpcTarget.All, winnerString);
                            ChangeState(State.Winner, winnerString);
                        }
                    }
                break;
                case State.Winner:
                    stateTimer += Time.deltaTime;
                    // The winner display lasts six seconds, then ChangeState returns every client
                    // to Wait.
                    if(stateTimer > 6)
                    {
                        ChangeState(State.Wait, "");
                    }
                break;
                default: 
                break;
            }
        }

        void TextThings()
        {
            switch(CurrentState)
            {
                case State.Wait:
                    ActivePlayersText.text = "";
                    WinnerText.text = "";
                break;
                case State.Game:
                    // During Game, the master's MasterClientThings advances only stateTimer, so
                    // this half-second refresh is the only thing using playerCheckTimer then.
                    playerCheckTimer += Time.deltaTime;
                    if(playerCheckTimer > 0.5f)
                    {
                        playerCheckTimer = 0;
                        int activePlayers = 0;
                        OnlineDummy[] lots = GameObject.Find("Dummies").GetComponentsInChildren<OnlineDummy>();
                        foreach (OnlineDummy lot in lots)
                        {
                            if(lot.ActiveInRound)
                            {
                                activePlayers ++;
                            }
                        }
                        // The active count comes from the same ActiveInRound flag the master uses
                        // to decide the winner.
                        ActivePlayersText.text = activePlayers.ToString("F0");
                    }
                    if(!PlayerWaitingToJoin)
                    {
                        WinnerText.text = "";
                    }

                break;
                case State.Winner:
                    ActivePlayersText.text = "";
                    // Fills the text with the winner string repeated many times in a row.
                    WinnerText.text = winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString;
                break;
                default: 
                break;
            }
        }

        /// <summary>
        /// Only the master in a running Game sends this, passing the wall's current height so
        /// receivers can match it.
        /// </summary>
        public void SyncCurrentState()
        {
            if(master && CurrentState == State.Game)
            {
                PV.RPC("RPCSyncCurrentState", RpcTarget.Others, CurrentState, Wall.transform.position.y);
            }
        }

        [PunRPC]
        public void RPCSyncCurrentState(State newState, float wally)
        {
            CurrentState = newState;

            Wall.transform.position = new Vector3(0, wally, 0);
            Wall.Active = true;
        }

        /// <summary>
        /// Both the RPC and the local call pass the same Online.Things.CurrentTime value, so
        /// KillWall.StartWall on each client measures the delay from one shared start time.
        /// </summary>
        public void ChangeState(State newState, string strr)
        {
            PV.RPC("RPCChangeState", RpcTarget.Others, newState, strr, Online.Things.CurrentTime);
            RPCChangeState(newState, strr, Online.Things.CurrentTime);
        }

        [PunRPC]
        public void RPCChangeState(State newState, string strr, float time)
        {
            CurrentState = newState;
            playerCheckTimer = 0;
            stateTimer = 0;
            winnerString = strr;
            switch(CurrentState)
            {
                default:
                break;
                case State.Game:
                    // StartWall moves the wall ahead by the time elapsed since the sender's
                    // timestamp, so clients that receive this late catch up.
                    Wall.StartWall(time);
                    PlayerWaitingToJoin = false;
                break;
                case State.Winner:
                    GameObject win = Instantiate(WinFX, Vector3.zero, Quaternion.identity);
                    // The win effect is placed at the world origin and removed after 8 seconds.
                    Destroy(win, 8);
                break;
                case State.Wait:
                break;
            }
        }
    }
}
