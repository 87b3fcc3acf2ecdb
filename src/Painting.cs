/*
 * Mounts a painting on the first surface behind it and shows one randomly chosen look.
 */
using UnityEngine;

public class Painting : MonoBehaviour
{

    public LayerMask Layer;
    public MeshRenderer[] PaintMeshes;

    // Use this for initialization
    void Start()
    {
        RaycastHit hit;
        // Casts up to 1000 units backwards on Layer; with no hit, the painting destroys itself.
        if (Physics.Raycast(transform.position, -transform.forward, out hit, 1000, Layer))
        {
            // Placed 0.75 units off the wall, the joint ties local (0,0,-0.5) to the world hit
            // point with all linear motion locked. It breaks above 10000 force or torque.
            Vector3 newPos = hit.point + transform.forward * 0.75f;
            transform.position = newPos;

            ConfigurableJoint newJoint = gameObject.AddComponent<ConfigurableJoint>();
            newJoint.breakForce = 10000;
            newJoint.breakTorque = 10000;
            newJoint.autoConfigureConnectedAnchor = false;
            newJoint.anchor = new Vector3(0, 0, -0.5f);
            newJoint.connectedAnchor = hit.point;
            newJoint.xMotion = ConfigurableJointMotion.Locked;
            newJoint.yMotion = ConfigurableJointMotion.Locked;
            newJoint.zMotion = ConfigurableJointMotion.Locked;

            PaintMeshes = GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mrb in PaintMeshes) mrb.enabled = false;
            // The integer Random.Range excludes its maximum, so the index is always a valid
            // renderer when at least one exists.
            int randy = Random.Range(0, PaintMeshes.Length);
            PaintMeshes[randy].enabled = true;
        }
        else
        {
            Destroy(gameObject);
        }
    }

}
