using UnityEngine;

public class BuildCamera : MonoBehaviour
{
    public Transform Target;
    public float RotDelay;

    public void Slow()
    {
    }
}
