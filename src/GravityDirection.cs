/*
 * Applies custom gravity each physics step. The direction points at ActiveGravityPoint when one is
 * set and otherwise keeps its last value. The Rigidbody is accelerated 13.37 units/s² along it
 * regardless of mass, and witches not under local control are skipped.
 */
using UnityEngine;

public class GravityDirection : MonoBehaviour
{
    public Transform ActiveGravityPoint;
    public Vector3 Direction = Vector3.down;
    public Rigidbody Rb;
    public WitchMovement WitchMove;


    private void FixedUpdate()
    {
        if (WitchMove != null && WitchMove.PlayerControl == false)
            return;

        GetGravityDirection();
        ApplyGravity();
    }

    private void GetGravityDirection()
    {
        if (ActiveGravityPoint == null)
            return;
        Direction = (ActiveGravityPoint.position - transform.position).normalized;
    }

    private void ApplyGravity()
    {
        if (Rb == null)
            return;
        Rb.AddForce(Direction * 13.37f, ForceMode.Acceleration);
    }
}
