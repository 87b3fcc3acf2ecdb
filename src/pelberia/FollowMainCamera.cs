/*
 * Each frame copies the main camera's position and rotation onto this object, with each part
 * switchable. With zeroy set, the position is dropped to y = 0 and only the camera's horizontal
 * heading is kept, so the object stays level on the ground plane.
 */
using UnityEngine;

namespace pelberia
{
    public class FollowMainCamera : MonoBehaviour
    {
        public bool Pos = true;
        public bool Rot = true;
        public bool zeroy;

        private void Update()
        {
            if (Pos)
            {
                var pos = Camera.main.transform.position;
                if (zeroy) pos.y = 0;
                transform.position = pos;
            }
            if (Rot)
            {
                if (!zeroy)
                {
                    transform.rotation = Camera.main.transform.rotation;
                }
                else
                {
                    // The flattened forward keeps only the yaw; if the camera looks straight up or
                    // down, the flattened vector is zero and has no heading to take.
                    var forward = Camera.main.transform.forward;
                    forward.y = 0;
                    Quaternion rot = Quaternion.LookRotation(forward, Vector3.up);
                    transform.rotation = rot;
                }
            }
        }
    }
}
