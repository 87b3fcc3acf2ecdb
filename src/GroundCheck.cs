/*
 * Each physics step casts a sphere of radius 0.1 along the gravity direction, up to Distance, to
 * set Grounded and the surface normal.
 */
using UnityEngine;

public class GroundCheck : MonoBehaviour
{
    public LayerMask GroundLayer;
    public bool Grounded;
    public float Distance = 0.7f;
    public Vector3 NormalDir;
    public GravityDirection GravDir;


    void FixedUpdate()
    {
        if (Physics.SphereCast(transform.position, 0.1f, GravDir.Direction, out RaycastHit hit, Distance, GroundLayer))
        {
            Grounded = true;
            NormalDir = hit.normal;
        }
        else
        {
            // NormalDir keeps its last value while airborne.
            Grounded = false;
        }
    }

}
