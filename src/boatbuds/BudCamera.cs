/*
 * Moves a camera rig (this transform) after a followed rigidbody, with a child camera transform
 * whose local offset sets zoom and angle. Each physics step FixedUpdate picks one of three modes:
 * fly the camera onto BookTarget, frame the follow body against TableTarget, or normal follow.
 * Normal follow runs CameraDistance, then moves the rig to a point ahead of the body's smoothed
 * velocity, then SnapCameraRot and LockOnThings. SnapCameraRot and LockOnThings share SnapAmt, so
 * the stick yaw picks up from wherever a lock-on left the rig. Awake must run first, since it
 * caches the input player and the camera's starting pose.
 */
using UnityEngine;
using Rewired;

namespace boatbuds
{
    public class BudCamera : MonoBehaviour
    {
        public LayerMask Layer;
        public Rigidbody FollowRb;
        public Rigidbody RocketRb;
        private Player rewiredPlayer;
        private Vector3 rbVelo;
        public Transform cameraTransform;
        private Vector3 startPos;
        private Quaternion startRot;
        public Transform LockOnTarget;
        public Transform BookTarget;
        public Transform TableTarget; 
        public Transform Rot;
        private bool hittingSomething;
        private float rotSpeed;
        private float bookTimer;

        public bool AutoLockOn = true;
        /// <summary>
        /// Accumulated yaw in degrees, driven by the camera stick and overwritten with the rig's
        /// yaw while locked on.
        /// </summary>
        public float SnapAmt;

        /// <summary>
        /// Fixed pitch in degrees used for every stick-driven rotation.
        /// </summary>
        public float XSnap;

        private float snapTimer;
        private float checkLockOnTimer;

        public bool SideScrolling;

        public bool Rocketing;

        /// <summary>
        /// Zoom scale applied to the offset templates in CameraDistance.
        /// </summary>
        private float zoomAmount = 2f;

        /// <summary>
        /// TTding's local pose is the camera offset template while SideScrolling; TTTding's is used
        /// otherwise.
        /// </summary>
        public Transform TTding;
        public Transform TTTding;

        void Awake()
        {
            rewiredPlayer = ReInput.players.GetPlayer(0);
            startPos = cameraTransform.localPosition;
            startRot = cameraTransform.localRotation;
        }



        void FixedUpdate()
        {
            if (BookTarget != null)
            {
                // bookTimer counts up only while BookTarget is set and is reset to 0 whenever it
                // is cleared.
                bookTimer += Time.deltaTime;
                // For the first half second only the position eases toward the book; after that
                // the camera locks exactly onto the book's position and rotation.
                if (bookTimer < 0.5f)
                {
                    // Frame-rate independent damping: with a 0.02 s step this is 1 - e^-0.06,
                    // about 0.058, so roughly 5.8% of the remaining gap closes each step. Inside
                    // FixedUpdate, Time.deltaTime returns the fixed step.
                    float dampFactor = 1f - Mathf.Exp(-3f * Time.deltaTime);
                    cameraTransform.position = Vector3.Lerp(cameraTransform.position, BookTarget.position, dampFactor);
                } else
                {
                    cameraTransform.position = BookTarget.position;
                    cameraTransform.rotation = BookTarget.rotation;
                }
                
            }
               else
                {
                bookTimer = 0f;

                if (TableTarget != null)
                {
                    float dampFactor = 1f - Mathf.Exp(-3f * Time.deltaTime);
                    float dampRotFactor = 1f - Mathf.Exp(-2f * Time.deltaTime);

                    // The look point lies 1/1.69 (about 59%) of the way from the followed body to
                    // the table, at the table's height. With the body at x=0 and the table at x=10
                    // it lands near x=5.92. FollowRb is read here before the null check further
                    // down, so it must be set whenever TableTarget is.
                    Vector3 lookpoint = FollowRb.position + ((TableTarget.position - FollowRb.position) / 1.69f);
                    lookpoint.y = TableTarget.position.y;
                    transform.position = Vector3.Lerp(transform.position, lookpoint, dampFactor);
                    transform.rotation = Quaternion.Lerp(transform.rotation, TableTarget.rotation, dampRotFactor);
                    // The child camera eases back to the rig's origin with no local rotation, so
                    // the view ends up matching the table's rotation.
                    cameraTransform.localPosition = Vector3.Lerp(cameraTransform.localPosition, Vector3.zero, dampFactor);
                    cameraTransform.localRotation = Quaternion.Lerp(cameraTransform.localRotation, Quaternion.Euler(0f, 0f, 0f), dampRotFactor);
                    // Returning here skips zoom, follow, stick rotation and lock-on for as long as
                    // a table target is set.
                    return;
                }


                // Zoom runs before the FollowRb check, so it still updates when there is no follow
                // target.
                CameraDistance();

                if (FollowRb == null)
                {
                    return;
                }

                    Rigidbody ting = FollowRb;
                // While Rocketing the rig follows RocketRb instead, which must then be assigned.
                if (Rocketing)
                {
                    ting = RocketRb;
                }

                // rbVelo is a smoothed velocity (lerp factor 0.06 at a 0.02 s step), so brief
                // jolts barely move the camera.
                rbVelo = Vector3.Lerp(rbVelo, ting.velocity, Time.deltaTime * 3f);
                // Leads by half a second of smoothed velocity: a body moving at 10 units/s puts
                // the look point 5 units ahead.
                Vector3 lookPos = ting.position + rbVelo * 0.5f;

                if (TableTarget != null)
                {
                    lookPos += (TableTarget.position - lookPos) / 2.29f;
                }
                float followFactor = 1f - Mathf.Exp(-5f * Time.deltaTime);
                transform.position = Vector3.Lerp(transform.position, lookPos, followFactor);

                // Past 30 units the rig teleports instead of easing, as after a respawn.
                if (Vector3.Distance(transform.position, lookPos) > 30f)
                {
                    transform.position = lookPos;
                }
                SnapCameraRot();
                LockOnThings();
            }
        }

        void SnapCameraRot()
        {
            // While locked on, LockOnThings owns the rotation and the stick is ignored.
            if (LockOnTarget != null)
            {
                return;
            }
            float h = rewiredPlayer.GetAxis("CameraHorizontal");
            float v = rewiredPlayer.GetAxis("CameraVertical");

            // A full stick deflection turns the rig 200 degrees per second.
            SnapAmt += (h * 200f) * Time.deltaTime;

            Quaternion snapRot = Quaternion.Euler(XSnap, SnapAmt, 0f);

            // Turning is snappy (rate 8) while the stick is held and relaxes toward rate 4 once it
            // is released.
            if (h != 0f)
            {
                rotSpeed = 8f;
            } else
            {
                rotSpeed = Mathf.Lerp(rotSpeed, 4f, Time.deltaTime);
            }

            float dampFactor = 1f - Mathf.Exp(-rotSpeed * Time.deltaTime);
            transform.rotation = Quaternion.Slerp(transform.rotation, snapRot, dampFactor);

            if (TableTarget != null)
            {
                SnapAmt = 0f;
            }

        }
        void CameraDistance()
        {

            // The zoom axis is negated, and only deflections beyond ±0.69 change the zoom.
            float zoomer = -rewiredPlayer.GetAxis("Zoom");
            // Zoom changes 3 units per second and is held near 0.2 to 2.5; one step can overshoot
            // a bound slightly, since the check happens before the change.
            if (zoomer < -0.69f && zoomAmount > 0.2f)
            {
                zoomAmount -= Time.deltaTime * 3f;
            }

            if (zoomer > 0.69f && zoomAmount < 2.5f)
            {
                zoomAmount += Time.deltaTime * 3f;
            }

            float zoomHold = zoomAmount;

            // Rocketing pushes the camera out by adding 3 to the scale.
            if (Rocketing)
            {
                zoomHold += 3f;
            }


            if (TableTarget != null)
            {
                zoomHold = zoomAmount * 0.5f;
                if (zoomHold < 0.2f)
                {
                    zoomHold = 0.2f;
                }
            }

            // Only the y and z of the template are scaled, and x is forced to 0. With TTTding at
            // (0, 2, -5) and zoom 2 the target is (0, 4, -10); while rocketing the scale is 5,
            // giving (0, 10, -25).
            Vector3 newPos = new Vector3(0f, TTTding.localPosition.y * zoomHold, TTTding.localPosition.z * zoomHold);
            Quaternion newRot = TTTding.localRotation;

            if (SideScrolling)
            {
                newPos = new Vector3(0f, TTding.localPosition.y * zoomHold, TTding.localPosition.z * zoomHold);
                newRot = TTding.localRotation;
            }

            float dampFactor = 1f - Mathf.Exp(-5f * Time.deltaTime);
            cameraTransform.localPosition = Vector3.Lerp(cameraTransform.localPosition, newPos, dampFactor);
            cameraTransform.localRotation = Quaternion.Lerp(cameraTransform.localRotation, newRot, dampFactor);
        }

        void LockOnThings()
        {
            // A target beyond the 500-unit search range is dropped, and the stick takes the yaw again.
            if (LockOnTarget != null && Vector3.Distance(FollowRb.transform.position, LockOnTarget.position) > 500f)
            {
                LockOnTarget = null;
            }
            if (LockOnTarget != null)
            {

                // The height difference is removed so the lock-on only turns the rig in yaw.
                Vector3 rockDir = LockOnTarget.position - transform.position;
                rockDir.y = 0f;
                Quaternion rockRot = Quaternion.LookRotation(rockDir, Vector3.up);

                float dampspeed = 1.5f;
                // With botTest set, the turn rate rises from 1.5 to 6.5.
                if (GameControl.control.botTest)
                {
                    dampspeed += 5f;
                }

                float dampFactor = 1f - Mathf.Exp(-dampspeed * Time.deltaTime);
                transform.rotation = Quaternion.Lerp(transform.rotation, rockRot, dampFactor);
                // Copying the yaw into SnapAmt means that when the lock ends, stick control
                // resumes from the current heading without snapping back.
                SnapAmt = transform.rotation.eulerAngles.y;

                // The search timer restarts from zero on every locked step, so a new search waits
                // a full quarter second after the lock ends.
                checkLockOnTimer = 0f;
                return;
            }

            // With no target, a search runs every 0.25 s instead of every step.
            checkLockOnTimer += Time.deltaTime;
            if (checkLockOnTimer > 0.25f)
            {
                checkLockOnTimer = 0f;
                DoTheLockOn();
            }
        }

        void DoTheLockOn()
        {
            // If a target is already held, this call only clears it. From LockOnThings it is
            // called only when no target is held, so there it always searches.
            if (LockOnTarget != null)
            {
                LockOnTarget = null;
                return;
            }

            // Picks the nearest object tagged "LockOnAble" within 500 units of FollowRb. The
            // strict comparison keeps the first one found on a tie, and if none is in range the
            // target becomes null.
            GameObject[] LockOnAbles = GameObject.FindGameObjectsWithTag("LockOnAble");
            float mydist = 500f;
            Transform chosenOne = null;
            foreach (GameObject lockables in LockOnAbles)
            {
                float thisDist = Vector3.Distance(FollowRb.transform.position, lockables.transform.position);
                if (thisDist < mydist)
                {
                    mydist = thisDist;
                    chosenOne = lockables.transform;
                }
            }

            LockOnTarget = chosenOne;
        }

        void CameraRot()
        {
            Transform lookThing = Camera.main.transform;

            Vector3 lookDir = FollowRb.transform.position - lookThing.position;


            float lookDist = Vector3.Distance(lookThing.position, FollowRb.transform.position);
            RaycastHit hit;
            float ballRad = Mathf.Clamp(lookDist * 0.1f, 0.1f, 1.5f);
            if (Physics.SphereCast(lookThing.position, ballRad, lookDir.normalized, out hit, lookDist * 0.7f, Layer, QueryTriggerInteraction.Ignore))
            {
                hittingSomething = true;
            } else
            {
                if (hittingSomething)
                {
                    rotSpeed = 0f;
                }
                hittingSomething = false;
            }

            float rotAmount = 0f;

            rotSpeed = Mathf.Lerp(rotSpeed, 1f, Time.deltaTime * 0.5f);
            Rot.localRotation = Quaternion.Lerp(Rot.localRotation, Quaternion.Euler(rotAmount, 0f, 0f), (1f - Mathf.Exp(-rotSpeed * 2f * Time.deltaTime)));
        }
    }
}
