/*
 * Runs a race loop of Wait, Race and Winner, where only the client flagged as master advances the
 * state and other clients follow through RPCs. Update checks the connection each frame. The master
 * runs MasterClientThings, a non-master only checks whether it has become master, and a
 * disconnected client falls back to Wait. ChangeState sends an RPC to the other clients and
 * applies the same change locally, so every client resets its timers, and entering Race starts the
 * RaceTimer on each. TextThings runs on every client and updates the winner text for the current
 * state.
 */
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;


namespace pelberia
{
    public class RaceControl : MonoBehaviour
    {
        public GameObject WinFX;
        public PhotonView PV;
        public State CurrentState;
        public float stateTimer;
        private RoomChat chat;
        /// <summary>
        /// Only ever set true by NotMasterClientThings and cleared on disconnect, so once a client
        /// becomes master it keeps the role while connected.
        /// </summary>
        public bool master;
        private float playerCheckTimer;
        private int playerCount;
        private bool tryingToStart;
        public Transform[] SpawnPoints;
        public Text WinnerText;
        public bool PlayerWaitingToJoin;
        string winnerString = "";

        public RaceTimer RaceTimer;

        public enum State
        {
            Wait,
            Race,
            Winner
        }
        void Start()
        {
            chat = GameObject.FindWithTag("Control").GetComponentInChildren<RoomChat>();
        }
        
        void Update()
        {
            
            if (PhotonNetwork.IsConnected)
            {
                if (master)
                {
                    MasterClientThings();
                } else
                {
                    NotMasterClientThings();
                }
            } else
            {
                master = false;
                CurrentState = State.Wait;
                stateTimer = 0f;
            }
            TextThings();
        }

        void NotMasterClientThings()
        {
            if (PhotonNetwork.IsMasterClient)
            {
                master = true;
            }


        }

        void MasterClientThings()
        {
            
            int minFirstPlayerCount = 1;

            switch (CurrentState)
            {
                
                case State.Wait:
                    playerCheckTimer += Time.deltaTime;
                    if (playerCheckTimer > 0.5f)
                    {
                        // Resetting to -0.5 rather than 0 spaces later checks a full second apart.
                        playerCheckTimer = -0.5f;
                        DummyCar[] playas = GameObject.Find("Dummies").GetComponentsInChildren<DummyCar>();
                        playerCount = playas.Length;
                        if (playerCount >= minFirstPlayerCount)
                        {
                            tryingToStart = true;
                            // The announced count is Floor(3.9 - stateTimer): 3 at the start, 2
                            // once a second has passed. It is re-sent at every check.
                            chat.photonView.RPC("AddLine", RpcTarget.All, "Starting "+ playerCount + " player race in: " + Mathf.Floor(3.9f - stateTimer) + "..");
                        } else
                        {
                            if (tryingToStart)
                            {
                                tryingToStart = false;
                                chat.photonView.RPC("AddLine", RpcTarget.All, "Countdown cancelled.");
                            }
                        }
                    }

                    // The countdown only advances while enough players are present; otherwise it
                    // restarts from zero.
                    if (playerCount >= minFirstPlayerCount)
                    {
                        stateTimer += Time.deltaTime;
                        if (stateTimer > 3f)
                        {
                            stateTimer = 0f;
                            playerCheckTimer = 0f;
                            ChangeState(State.Race, "");

                            DummyCar[] trullar;

                            // A Fisher–Yates shuffle, so each race hands out the spawn points in a
                            // random order. Car i takes SpawnPoints[i], so there must be at least
                            // as many spawn points as cars.
                            for (int i = SpawnPoints.Length - 1; i > 0; i--)
                            {
                                int ranpar = Random.Range(0, i + 1);
                                Transform temp = SpawnPoints[i];
                                SpawnPoints[i] = SpawnPoints[ranpar];
                                SpawnPoints[ranpar] = temp;
                            }

                            trullar = GameObject.Find("Dummies").GetComponentsInChildren<DummyCar>();
                            for (int i = 0; i < trullar.Length; i++)
                            {
                                // RpcTarget.Others excludes the sender, so the master also
                                // respawns each car directly.
                                trullar[i].PV.RPC("Respawn", RpcTarget.Others, SpawnPoints[i].position + Vector3.up * 0.5f, SpawnPoints[i].rotation);
                                trullar[i].Respawn(SpawnPoints[i].position, SpawnPoints[i].rotation);
                            }
                            GetComponentInParent<Online>().SyncTimer = 2f;
                        }
                    } else
                    {
                        stateTimer = 0f;
                    }

                    break;

                case State.Race:
                    stateTimer += Time.deltaTime;
                    // After 63 seconds in Race the master picks the winner.
                    if (stateTimer > 63f)
                    {
                        stateTimer = 0f;
                        float lowestTime = Mathf.Infinity;
                        DummyCar[] fasters = GameObject.Find("Dummies").GetComponentsInChildren<DummyCar>();
                        foreach (DummyCar scorer in fasters)
                        {
                            
                            // The lowest Score wins; 99.99 and 9999 (no finish) are skipped. On a
                            // tie, the first one found keeps the win.
                            if (scorer.Score < lowestTime && scorer.Score != 99.99f && scorer.Score != 9999f)
                            {
                                lowestTime = scorer.Score;
                                winnerString = scorer.PV.Owner.NickName;
                            }
                        }

                        // winnerString is cleared on entering Race, so it stays empty here only
                        // when no car has a valid score.
                        if (winnerString == "")
                        {
                            winnerString = "NOBODY WINS";
                            chat.photonView.RPC("AddLine", RpcTarget.All, winnerString);
                        } else
                        {
                            chat.photonView.RPC("AddLine", RpcTarget.All, winnerString + " is super speed!");
                        }
                        
                        // The winner's name travels with the state change, so every client shows
                        // the same text.
                        ChangeState(State.Winner, winnerString);
                    }


                    break;

                case State.Winner:
                    stateTimer += Time.deltaTime;
                    // Winner lasts 2 seconds; ChangeState resets stateTimer for the next Wait.
                    if (stateTimer > 2f)
                    {
                        ChangeState(State.Wait, "");
                    }
                    break;
            }
        }

        void TextThings()
        {
            switch (CurrentState)
            {
                
                case State.Wait:
                    // No text is shown while waiting.
                    WinnerText.text = "";

                    break;

                case State.Race:
                    playerCheckTimer += Time.deltaTime;
                    if (playerCheckTimer > 0.5f)
                    {
                        int playersinround = 0;
                        playerCheckTimer = 0f;
                        OnlineDummy[] strrr = GameObject.Find("Dummies").GetComponentsInChildren<OnlineDummy>();
                        foreach (OnlineDummy ch in strrr)
                        {
                            if (ch.ActiveInRound)
                            {
                                playersinround++;
                            }
                        }
                    }

                    // During a race the text is cleared unless a player is waiting to join.
                    if (!PlayerWaitingToJoin)
                    {
                        WinnerText.text = "";
                    }
                    break;

                case State.Winner:
                    // Fills the text with the winner's name repeated end to end.
                    WinnerText.text = winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString;

                    break;
            }
        }

        public void SyncCurrentState()
        {
            // Only the master sends, and only during Race.
            if (master && (CurrentState == State.Race))
            {
                PV.RPC("RPCSyncCurrentState", RpcTarget.Others, CurrentState);
            }
        }

        [PunRPC]
        public void RPCSyncCurrentState(State newState)
        {
            CurrentState = newState;
        }

        public void ChangeState(State newState, string strr)
        {
            // The same arguments go to the other clients and to the local call, so every client
            // takes the same path.
            PV.RPC("RPCChangeState", RpcTarget.Others, newState, strr, Online.Things.CurrentTime);
            RPCChangeState(newState, strr, Online.Things.CurrentTime);
        }


        [PunRPC]
        public void RPCChangeState(State newState, string strr, float time)
        {
            CurrentState = newState;
            // Both timers restart, so the new state counts from zero on every client.
            playerCheckTimer = 0f;
            stateTimer = 0f;
            winnerString = strr;

            switch (CurrentState)
            {
                case State.Race:
                    RaceTimer.StartRace();
                    PlayerWaitingToJoin = false;
                    // Clearing the name means the next race end starts from an empty winner.
                    winnerString = "";
                    break;
                case State.Winner:
                    // The effect appears 20 units in front of the main camera and is destroyed
                    // after 8 seconds.
                    GameObject winfx = Instantiate(WinFX, Camera.main.transform.position + (Camera.main.transform.forward * 20f), Camera.main.transform.rotation);
                    Destroy(winfx, 8f);
                    break;
            }
        }
    }
}
