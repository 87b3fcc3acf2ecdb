/*
 * Pairs a network-synced proxy (this object and SyncRb) with a separate visible body, PlayerRb. On
 * the owning client the proxy copies the body's velocity and pose each physics step; on other
 * clients the visible body is steered toward a point extrapolated from the proxy's velocity,
 * stretched further as ping rises. Start moves both objects under the "Dummies" object and points
 * the owner's camera at PlayerRb.
 */
using UnityEngine;
using Photon.Pun;

namespace boatbuds
{
    public class OnlineBud : MonoBehaviour
    {
        public PhotonView PV;
        public Rigidbody SyncRb;
        public Rigidbody PlayerRb;
        public pelberia.PingCheck Ping;
        private Vector3 velocity;
        public pelberia.ClippingCheck clip;

        void Start()
        {
            transform.parent = GameObject.FindWithTag("Dummies").transform;
            // PlayerRb becomes a sibling rather than a child, so it is not destroyed along with
            // this object; OnDestroy removes it explicitly.
            PlayerRb.transform.parent = transform.parent; 
            if (PV.IsMine)
            {
                Camera.main.GetComponentInParent<BudCamera>().FollowRb = PlayerRb;
            }
        }

        void FixedUpdate()
        {
            if (PV.IsMine)
            {
                SyncRb.velocity = PlayerRb.velocity;
                SyncRb.angularVelocity = PlayerRb.angularVelocity;
                transform.position = PlayerRb.transform.position;
                transform.rotation = PlayerRb.transform.rotation;
                // Keeps the Photon nickname in step with the local player name whenever the two
                // differ.
                if (PV.Owner.NickName != GameControl.control.playerName)
                {
                    PV.Owner.NickName = GameControl.control.playerName;
                }
            } else
            {
                float newping = Ping.ping + Ping.onlinePing;
                // The lead grows with the combined ping: at a total of 100 it is 0.28 + 0.0098 =
                // 0.2898 of a second's velocity.
                float SyncAmount = 0.28f + newping * 0.000098f;
                Vector3 velo = SyncRb.velocity * SyncAmount;
                velo = clip.AdjustCheck(transform.position, velo, transform.rotation);

                Vector3 newPos = transform.position + velo;
                Vector3 newPosDiff = newPos - transform.position;
                // Adding the difference again doubles the lead: a velo of (1, 0, 0) puts the
                // target 2 units ahead.
                newPos += newPosDiff;
                PlayerRb.transform.position = Vector3.SmoothDamp(PlayerRb.transform.position, newPos, ref velocity, Time.deltaTime * 25f);


                float rotDiff = Quaternion.Angle(PlayerRb.transform.rotation, transform.rotation);

                // Past 20 units the body stops easing and jumps straight to the proxy.
                if (Vector3.Distance(transform.position, PlayerRb.transform.position) > 20f)
                {
                    PlayerRb.transform.position = transform.position;
                }

                // The body runs at half the proxy's velocity, with the SmoothDamp above doing the
                // rest of the catching up.
                PlayerRb.velocity = SyncRb.velocity * 0.5f;
                PlayerRb.angularVelocity = SyncRb.angularVelocity * 0.5f;

                Quaternion lookrot = Quaternion.LookRotation(PlayerRb.velocity, Vector3.up);
                PlayerRb.transform.rotation = Quaternion.Lerp(PlayerRb.transform.rotation, lookrot, Time.deltaTime * 3f);
            }
        }

        void OnDestroy()
        {
            if (PlayerRb != null)
            {
                Destroy(PlayerRb.gameObject);
            }
        }
    }
}
