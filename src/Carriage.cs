/*
 * While a ray cast 1.5 units down from half a unit above the pivot hits Layer, it pushes the body
 * downward with an impulse that grows with squared speed.
 */
using UnityEngine;

public class Carriage : MonoBehaviour {

    public LayerMask Layer;
    public Rigidbody Rb;
    float downforce = 0.03f;
    private void FixedUpdate()
    {
        if(Physics.Raycast(transform.position+(transform.up*0.5f),-transform.up,1.5f,Layer))
        {
            float mag = Rb.velocity.sqrMagnitude; 
            Rb.AddForce((Rb.transform.up*downforce)*-mag, ForceMode.Impulse);
        }
    }
}
