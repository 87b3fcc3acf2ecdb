using UnityEngine;

public class Racecar : MonoBehaviour
{
    public Rigidbody Rb;
    public bool Grounded;
    public Vector3 VeloMemory;
    public bool PlayerControl = true;
    public bool CanPark = true;
    public Vector3 RespawnPos;
    public DummyCar Dummy;
    public bool WinnerCar;

    public void StartBoost()
    {
    }

    public void ResetCar()
    {
    }
}
