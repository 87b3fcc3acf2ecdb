using UnityEngine;

/// <summary>
/// On the main camera under the CarCamera rig: throws the camera back and up from its rest pose,
/// and the rig, which eases the camera's local pose back to rest, swoops it in again. A short
/// pull-out when the stats show, a wide one over the winner's pillar.
/// </summary>
public class CameraTransition : MonoBehaviour
{
    public void StartTransition(bool winner)
    {
        float distance = winner ? 40f : 12f;
        transform.localPosition += new Vector3(0f, distance * 0.5f, -distance);
    }
}
