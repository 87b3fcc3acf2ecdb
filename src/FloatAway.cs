/*
 * Pushes the body upward with an acceleration that grows by 0.0369 per second, and destroys the
 * object once it strays 400 units from its start height or the force passes 7, after about 190
 * seconds.
 */
using UnityEngine;

public class FloatAway : MonoBehaviour
{
    private Rigidbody rb;
    private float floatForce = 0;
    private float startY;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        startY = transform.position.y;
        
    }

    void FixedUpdate()
    {
        floatForce += Time.deltaTime * 0.0369f;
        rb.AddForce(Vector3.up * floatForce, ForceMode.Acceleration);
        if(transform.position.y > startY + 400 || transform.position.y < startY - 400 || floatForce > 7){Destroy(gameObject);}
    }
}
