/*
 * Gives a BulletHit-tagged entrant this trigger's gravity point and sets its fallback direction to
 * this trigger's down axis.
 */
using UnityEngine;

public class GravityTrigger : MonoBehaviour
{
    public Transform GravityPoint;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("BulletHit"))
        {
            GravityDirection g = other.GetComponent<GravityDirection>();
            g.ActiveGravityPoint = GravityPoint;
            g.Direction = -transform.up;
        }
    }
}
