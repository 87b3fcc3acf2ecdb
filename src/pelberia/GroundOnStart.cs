/*
 * Once at start, casts a ray straight down up to 1000 units against groundLayer and moves the
 * object onto the hit point; if nothing is hit, the object is destroyed.
 */
using UnityEngine;

namespace pelberia
{
    public class GroundOnStart : MonoBehaviour
    {
        public LayerMask groundLayer;

        private void Start()
        {
            if (Physics.Raycast(transform.position, Vector3.down, out var hit, 1000, groundLayer))
            {
                var h = hit.point;
                transform.position = h;
            }
            else
                Destroy(gameObject);
        }
    }
}
