using UnityEngine;

public class CameraTransition : MonoBehaviour
{
    public void StartTransition(bool winner)
    {
    }
}
