/*
 * Keeps a follower body steady on the ground. When its up axis is within 80° of world up and a
 * 1.5-unit ray from 0.5 above it hits Layer, it damps motion, turns toward RotTarget and presses
 * down.
 */
using UnityEngine;

public class Horse : MonoBehaviour
{
    public LayerMask Layer;
    private float downforce = 0.02f;
    public Transform RotTarget;
    public Rigidbody Rb;

    private void FixedUpdate()
    {
        if (Vector3.Angle(-transform.up, Vector3.down) > 80){return;}
        if(Physics.Raycast(transform.position + (transform.up * 0.5f), -transform.up, 1.5f, Layer)){
            if(RotTarget != null){
                Rb.angularVelocity *= 0.3f;
                Rb.velocity *= 0.98f;
                Rb.transform.rotation = Quaternion.Lerp(Rb.transform.rotation, RotTarget.rotation, Time.deltaTime * 3);
            } 
            float forceAdd = Rb.velocity.sqrMagnitude;
            // The downward impulse grows with squared speed; at speed 10 this is 0.02 × 100 = 2
            // along the body's down axis.
            Rb.AddForce(Rb.transform.up * downforce * -forceAdd, ForceMode.Impulse);
            
        }
    }

    
}
