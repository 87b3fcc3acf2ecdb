/*
 * Networked copy of a player, spawned by OnJoinedRoomInstantiate. On the owning client it follows
 * the local player's Rigidbody every physics step, picks a free colour and keeps the nickname
 * current. On other clients it steers a separate visible horse inside NotLocalThings toward a
 * position predicted from velocity and ping. Score, streak, colour and round participation travel
 * by RPCs, and where an RPC targets only the others, the public sender also applies the change
 * locally.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

namespace pelberia
{
    public class OnlineDummy : MonoBehaviour
    {
        public PhotonView PV;
        public Rigidbody LocalPlayerRb, MyRb, NotLocalHorseRb;
        public GameObject NotLocalThings;
        Vector3 velocity = Vector3.zero;
        public PingCheck Ping;
        public ClippingCheck clip;
        public int Score, Streak;
        public PlayerColour PColour;
        public int MyColour;
        bool canPickColour = true;
        float pickTimer;

        public DemonHealth LocalHealth, MyHealth;

        public Transform Carriage;
        float carriageSyncTimer;

        public bool ActiveInRound;

        public GameObject SpiritsFX;

        void Start()
        {
            // This copy's MyHealth is marked non-local; the player's own health is LocalHealth.
            MyHealth.Local = false; //i am not local
            foreach (var child in GetComponentsInChildren<SoundOnColli>())
            {
                child.enabled = false;
            }
            // All copies are gathered under the Dummies-tagged object, where other code searches
            // for them.
            transform.parent = GameObject.FindWithTag("Dummies").transform;
            if (PV.IsMine)
            {
                // The owner already sees its real player, so the remote visuals are hidden.
                NotLocalThings.SetActive(false);
                StartCoroutine(SelectAColour());
            }
            else
            {
                // On remote copies only this script moves the horse. Its own LeadingHorse, the
                // cannon and the leading are switched off, and NotLocalThings is moved beside the
                // copy; OnDestroy removes it because it is no longer a child.
                NotLocalHorseRb.GetComponent<LeadingHorse>().enabled = false; //turn off script
                NotLocalHorseRb.constraints = RigidbodyConstraints.FreezeRotationZ;
                NotLocalThings.GetComponentInChildren<CarriageCannon>().Dummy = this;
                NotLocalThings.GetComponentInChildren<CarriageCannon>().Active = false;
                NotLocalThings.GetComponentInChildren<LeadingHorse>().Active = false;
                NotLocalThings.SetActive(true);
                NotLocalThings.transform.parent = transform.parent;
            }
        }

        private void Update()
        {
            // Scores and streaks are floored at zero every frame.
            if (Score < 0) Score = 0;
            if (Streak < 0) Streak = 0;
        }

        private void FixedUpdate()
        {
            if (PV.IsMine)
            {
                // If the local player is gone, the copy is destroyed over the network for
                // everyone.
                if(LocalPlayerRb == null)
                {
                    PhotonNetwork.Destroy(PV);
                    return;
                }
                // Mirroring the local player's velocities and pose keeps the synced body matching
                // it.
                MyRb.velocity = LocalPlayerRb.velocity;
                MyRb.angularVelocity = LocalPlayerRb.angularVelocity;
                transform.position = LocalPlayerRb.transform.position;
                transform.rotation = LocalPlayerRb.transform.rotation;
                if(PV.Owner.NickName != GameControl.control.playerName)
                    PV.Owner.NickName = GameControl.control.playerName;
            }
            else
            {
                // Both values are in milliseconds: this client's own ping plus the one the owner
                // reported through PingCheck.
                float ping = Ping.ping + Ping.onlinePing;

                // Lead = average of speed along the facing and the actual velocity, times 0.28
                // plus 0.000098 per ms of ping. At 10 units/s straight ahead with 200 ms in total,
                // that is (10+10)*0.5*0.2996 ≈ 3.0 units, which ClippingCheck may then adjust.
                Vector3 forwardVelo = ((MyRb.transform.forward * MyRb.velocity.magnitude) + MyRb.velocity) * 0.5f * (.28f + (ping * 0.000098f));
                forwardVelo = clip.AdjustCheck(transform.position, forwardVelo, transform.rotation);
                Vector3 pos = transform.position + forwardVelo;

                Vector3 offset = pos - transform.position;
                // Adding the offset again doubles the lead, so in that example the target ends
                // about 6 units ahead.
                pos += offset;

                // Inside FixedUpdate deltaTime is the fixed step, so with a 0.02 s step the
                // smoothing time is 0.5 s.
                NotLocalHorseRb.transform.position = Vector3.SmoothDamp(NotLocalHorseRb.transform.position, pos,
                    ref velocity, Time.deltaTime * 25);

                float angleDif = Quaternion.Angle(NotLocalHorseRb.transform.rotation, transform.rotation);

                // The blend factor grows with the angle gap, 25 plus 0.1 per degree, so larger
                // turns are caught up faster.
                NotLocalHorseRb.transform.rotation =
                    Quaternion.Lerp(NotLocalHorseRb.transform.rotation, transform.rotation, Time.deltaTime * (25 + (angleDif * 0.1f)));

                // If the visible horse drifts more than 50 units from the synced position, it
                // snaps back onto it.
                if (Vector3.Distance(transform.position, NotLocalHorseRb.transform.position) > 50)
                    NotLocalHorseRb.transform.position = transform.position;

                // Half the synced velocities carry the horse between steps while SmoothDamp pulls
                // it toward the target.
                NotLocalHorseRb.velocity = MyRb.velocity * 0.5f;
                NotLocalHorseRb.angularVelocity = MyRb.angularVelocity * 0.5f;
                MyRb.centerOfMass = NotLocalHorseRb.centerOfMass;
            }
        }

        private void OnDestroy()
        {
            // NotLocalThings was unparented in Start, so it has to be destroyed explicitly.
            if (NotLocalThings != null)
                Destroy(NotLocalThings);
        }

        public void KilledSomeone(Vector3 killpos, string name)
        {
            // Sent to the others and applied here, so every copy counts the kill. The check below
            // sees the incremented score: 12 becomes 13 and calls HitThirteen.
            PV.RPC("RPCKilledSomeone", RpcTarget.Others, killpos);
            RPCKilledSomeone(killpos);

            if(Score >= 13)
                GameObject.FindWithTag("Control").GetComponentInChildren<ScoreCheck>().HitThirteen(name);
        }

        [PunRPC]
        private void RPCKilledSomeone(Vector3 pos)
        {
            Score++;
            Streak++;

            if (PV.IsMine)
            {
                // Only the owning client plays the kill song.
                YoutubeDownloader yt = GameObject.FindWithTag("Control").GetComponentInChildren<YoutubeDownloader>();
                yt.PlayMyKillSong();
            }
        }

        [PunRPC]
        public void Respawn(Vector3 pos, Quaternion rot)
        {
            // Acts only where LocalHealth has been assigned, which OnJoinedRoomInstantiate does on
            // the client that spawned this copy.
            if (LocalHealth != null)
            {
                LocalHealth.Respawn(pos, rot);
            }
        }

        public void SyncScore(bool force)
        {
            // Only the owner sends unless forced; receivers overwrite their own values.
            if (PV.IsMine || force)
                PV.RPC("RPCSyncScore", RpcTarget.Others, Score, Streak);
        }

        [PunRPC]
        private void RPCSyncScore(int sc, int st)
        {
            Score = sc;
            Streak = st;
        }

        public void ResetScore()
        {
            Score = 0;
            Streak = 0;
        }

        IEnumerator SelectAColour()
        {
            // Waits two real-time seconds so the copies already in the room are present before
            // their colours are read.
            yield return new WaitForSecondsRealtime(2); //wait for other dummies to load

            List<int> takenColours = new List<int>();
            // The list also includes this copy's own MyColour.
            foreach (var dum in GameObject.FindWithTag("Dummies").GetComponentsInChildren<OnlineDummy>())
            {
                takenColours.Add(dum.MyColour);
            }
            takenColours.Sort();

            // Scanning the sorted list finds the smallest untaken colour. For [0,0,1,3] the value
            // goes 0→1→2, skips 3 and ends at 2; duplicates do not advance it.
            int freeColour = 0;
            foreach (var colour in takenColours)
            {
                if (freeColour == colour)
                    freeColour++;
            }

            MyColour = freeColour;
            SyncColours();

            // The player name is then replaced by whatever NameCheck.IsThisTaken returns.
            GameControl.control.playerName = NameCheck.IsThisTaken(GameControl.control.playerName);
        }

        public void SyncColours()
        {
            // Only the owner with a live local player proceeds. It recolours the local player's
            // PlayerColour, then tells the other copies to apply the same index.
            if (!PV.IsMine || LocalPlayerRb == null)
                return;
            LocalPlayerRb.GetComponentInParent<PlayerColour>().Change(MyColour);

            PV.RPC("RPCSyncColours", RpcTarget.Others, MyColour);
        }

        [PunRPC]
        private void RPCSyncColours(int i)
        {
            MyColour = i;
            PColour.Change(i);
        }

        void CarriageSync()
        {
            carriageSyncTimer += Time.deltaTime;
            if (carriageSyncTimer > 2)
            {
                print("synced");
                carriageSyncTimer = 0;

                Vector3 offset = Carriage.position - LocalPlayerRb.transform.position;

                PV.RPC("RPCCarriageSync", RpcTarget.Others, offset);
            }
        }

        [PunRPC]
        private void RPCCarriageSync(Vector3 offset)
        {
            Carriage.position = NotLocalHorseRb.transform.position + offset;
        }

        public void ChangeActiveInRound(bool bb)
        {
            // Sent to the others and applied locally so all copies agree.
            PV.RPC("RPCChangeActiveInRound", RpcTarget.Others, bb);

            RPCChangeActiveInRound(bb);
        }

        [PunRPC]
        private void RPCChangeActiveInRound(bool b)
        {
            ActiveInRound = b;
        }
    }
}
