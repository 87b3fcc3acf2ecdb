/*
 * Shows a race clock: StartRace, called on entering Race, sets a 3-second countdown. Update counts
 * down while the race state is Race, and at zero it releases the local car, gives it a downward
 * velocity of 5 and spawns the go effect. After that the clock counts up until Finished is set.
 * Once the countdown drops below 2, the master client sends its clock once through SyncTime so
 * other clients line up with it.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

namespace pelberia {
    public class RaceTimer : MonoBehaviour
    {
        public PhotonView PV;
        public RaceControl RaceCont;
        public Text ClockText;
        public float ClockTimer;
        public bool Finished;
        private bool countdownFinished;
        private bool timeSynced;
        public Racecar LocalCar;
        public GameObject GoFX;

        public void StartRace()
        {
            Finished = false;
            timeSynced = false;
            countdownFinished = false;
            ClockTimer = 3f;
        }

        void Update()
        {
            // Outside a race the clock text is blank and no counting happens.
            if (RaceCont.CurrentState != RaceControl.State.Race)
            {
                ClockText.text = "";
                return;
            }

            if (!countdownFinished)
            {
                ClockTimer -= Time.deltaTime;

                // The send happens once per race, guarded by timeSynced; it only fires on the
                // master client.
                if (ClockTimer < 2f && !timeSynced)
                {
                    if (PhotonNetwork.IsMasterClient)
                    {
                        SyncTime();
                    }
                }


                if (ClockTimer < 0f)
                {
                    // Clamping to 0 makes the count-up start from exactly zero.
                    ClockTimer = 0f;
                    countdownFinished = true;
                    LocalCar.Rb.isKinematic = false;
                    LocalCar.Rb.velocity = Vector3.down * 5f;
                    GameObject gg = Instantiate(GoFX, LocalCar.transform.position, LocalCar.transform.rotation);
                    Destroy(gg, 5f);
                }
            } else
            {
                if (!Finished)
                {
                    ClockTimer += Time.deltaTime;
                }
            }

            string clockPrint = ClockTimer.ToString("F2");
            // Values under 10 are zero-padded: 5.3 prints as "05.30".
            if (ClockTimer < 10f)
            {
                clockPrint = "0" + clockPrint;
            }

            ClockText.text = clockPrint;
        }
        
        void SyncTime()
        {
            timeSynced = true;
            float clockTime = ClockTimer;
            float syncTime = Online.Things.CurrentTime;

            PV.RPC("RPCSyncTime", RpcTarget.Others, clockTime, syncTime);

        }

        [PunRPC]
        void RPCSyncTime(float clocktime, float synctime)
        {
            // The clock takes the master's value less the time elapsed since the master sent. Sent
            // at 10.00 and received at 10.15 takes 0.15 off. A negative delay is treated as 0, so
            // the clock never moves back.
            float adjust = Online.Things.CurrentTime - synctime;

            if (adjust < 0f)
            {
                adjust = 0f;
            }

            ClockTimer = clocktime - adjust;
        }
    }
}
