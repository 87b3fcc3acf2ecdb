/*
 * Each frame, turns RotateThis toward a rotation that leads this object's own by how far a lagging
 * copy trails it, with frame-rate-independent smoothing.
 */
using UnityEngine;

public class RotTest : MonoBehaviour
{
    public Transform RotateThis;
    private Quaternion refrot;

    void Update()
    {
        float posadap = 1-Mathf.Exp(-3*Time.deltaTime);
        float rotadap = 1-Mathf.Exp(-6*Time.deltaTime);
        Quaternion realrot = transform.rotation;
        Quaternion delayrot = refrot;
        // Applies the world-space change from the lagged rotation to the current rotation once
        // more, extrapolating ahead.
        Quaternion diffrot = (realrot * Quaternion.Inverse(delayrot) * realrot);
        refrot = Quaternion.Lerp(refrot, realrot, posadap);
        RotateThis.rotation = Quaternion.Lerp(RotateThis.rotation, diffrot, rotadap);
    }
}
