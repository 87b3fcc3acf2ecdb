/*
 * Runs player movement for the locally owned body only; on other clients both update methods
 * return at once. Update refreshes Grounded through GroundCheck, and FixedUpdate turns the left
 * stick into a camera-relative push that is weaker in the air, then caps the body's speed.
 */
using UnityEngine;
using Rewired;
using Photon.Pun;



namespace boatbuds
{
    public class BudControl : MonoBehaviour
    {
        public PhotonView PV;
        public float MoveSpeed = 1f;
        public float SpeedLimit = 10f;
        public LayerMask GroundLayer;
        public Rigidbody Rb;
        private Player rewiredPlayer;
        private Vector3 stickDir;
        public bool Grounded;


        void Awake()
        {
            rewiredPlayer = ReInput.players.GetPlayer(0);
        }

        // Start is called before the first frame update
        void Start()
        {

        }

        void Update()
        {
            if (!PV.IsMine)
            {
                return;
            }
            GroundCheck();
        }

        void FixedUpdate()
        {
            if (!PV.IsMine)
            {
                return;
            }

            Vector3 leftStick = Vector3.zero;
            leftStick.x = rewiredPlayer.GetAxis("Horizontal");
            leftStick.y = rewiredPlayer.GetAxis("Vertical");

            // The camera's forward is flattened and renormalised, so looking up or down does not
            // weaken forward movement.
            Vector3 forwardVec = Camera.main.transform.transform.TransformDirection(Vector3.forward);
            forwardVec.y = 0f;
            forwardVec.Normalize();
            stickDir = leftStick.y * forwardVec + leftStick.x * Camera.main.transform.right;
            // Clamping keeps diagonals from being faster: a stick of (1, 1) gives length 1, not
            // about 1.41.
            stickDir = Vector3.ClampMagnitude(stickDir, 1f);
            stickDir.y = 0f;
            if (stickDir != Vector3.zero)
            {
                float moveMulti = 1f;

                if (!Grounded)
                {
                    // In the air only 10% of the push applies.
                    moveMulti = 0.1f;
                }

                // VelocityChange ignores mass, so full stick adds MoveSpeed units/s of velocity
                // each physics step.
                Rb.AddForce(stickDir * moveMulti * MoveSpeed, ForceMode.VelocityChange);
            }

            // The cap applies to the whole velocity, falls included.
            Rb.velocity = Vector3.ClampMagnitude(Rb.velocity, SpeedLimit);
        }

        void GroundCheck()
        {
            // Below y=1 the body is pushed up in proportion to depth: at y=0.5, diff is 0.5 and
            // the force is 50. It also counts as not grounded there.
            if (transform.position.y < 1f)
            {
                float diff = -transform.position.y + 1f;
                Rb.AddForce(Vector3.up * 100f * diff);
                Grounded = false;
                return;
            }

            RaycastHit hit;
            // The probe is a 0.2-radius sphere swept 1 unit down against GroundLayer only.
            if (Physics.SphereCast(transform.position, 0.2f, Vector3.down, out hit, 1f, GroundLayer))
            {
                Grounded = true;
            } else
            {
                Grounded = false;
            }
        }

        void GroundFloat()
        {
            RaycastHit hit;
            if (Physics.SphereCast(transform.position, 0.2f, Vector3.down, out hit, 0.75f, GroundLayer))
            {
                float distToGround = hit.distance;
                Rb.AddForce(Vector3.up * 50f / distToGround);
            }
        }
    }
}
