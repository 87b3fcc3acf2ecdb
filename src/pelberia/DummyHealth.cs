/*
 * Shows a player's health as a bar scaled by current over max health, which turns smoothly toward
 * the main camera. It plays hit and death effects as values change. SyncHealth sends new values to
 * the other clients and applies them locally, each application spawning a hit effect. Update
 * spawns the death effect once when the ratio falls below 1% and rearms it when the ratio
 * recovers.
 */
using UnityEngine;

namespace pelberia
{
    public class DummyHealth : MonoBehaviour
    {
        public GameObject GotHitFx, DiedFx;
        public Photon.Pun.PhotonView photonView;
        /// <summary>
        /// Both start at 1, so the bar shows full until the first sync.
        /// </summary>
        private float hp, maxHealth = 1, currentHealth = 1;
        public Transform healthBar;
        public OnlineDummy onlineDummy;
        private float syncTimer;
        public TextMesh NameText;
        private bool dead;

        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            Quaternion withoutXRot = Quaternion.LookRotation(Camera.main.transform.position - transform.position);
            // Lerping at 4 times the frame delta turns the bar gradually toward the camera rather
            // than snapping.
            healthBar.rotation = Quaternion.Lerp(healthBar.rotation, withoutXRot, Time.deltaTime * 4f);
            hp = currentHealth / maxHealth;
            if(hp < 0.01f)
            {
                if(!dead)
                {
                    // The 0.01 clamp applies only on the frame the death effect fires; later
                    // frames use the raw ratio.
                    hp = 0.01f;
                    Destroy(Instantiate(DiedFx, transform.position, transform.rotation), 2);
                    dead = true;
                }
            }
            else
            {
                dead = false;
            }
            // Only x scales, so a ratio of 0.5 shows a half-width bar.
            healthBar.localScale = new Vector3(hp, 1, 1);
        }
        public void SyncHealth(float chp, float mhp)
        {
            photonView.RPC("RPCSyncHealth", Photon.Pun.RpcTarget.Others, chp, mhp);
            RPCSyncHealth(chp, mhp);
        }
        [Photon.Pun.PunRPC]
        private void RPCSyncHealth(float chp, float mhp)
        {
            currentHealth = chp;
            maxHealth = mhp;
            Destroy(Instantiate(GotHitFx, transform.position, transform.rotation), 2);
        }
    }
}
