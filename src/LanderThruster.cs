using UnityEngine;

public class LanderThruster : MonoBehaviour
{
    public float Throttle;
}
