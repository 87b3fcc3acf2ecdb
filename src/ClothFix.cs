/*
 * Turns the cloth off on any frame the object moved more than 3 units since the last frame, such
 * as a teleport, and turns it back on the next frame.
 */
using UnityEngine;
using UnityEngine.Events;

public class ClothFix : MonoBehaviour
{
    private Cloth cloth;
    private Vector3 checkPos;

    private void Start()
    {
        this.cloth = base.GetComponent<Cloth>();
    }

    private void Update()
    {
        if (Vector3.Distance(base.transform.position, this.checkPos) > 3f)
        {
            this.cloth.enabled = false;
        }
        else
        {
            this.cloth.enabled = true;
        }
        this.checkPos = base.transform.position;
    }
}
