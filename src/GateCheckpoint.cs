using UnityEngine;

/// <summary>
/// A checkpoint gate of a built map. The first pass of the player's car makes the gate its respawn
/// point, which Racecar.ResetCar returns to; ResetGate re-arms the gate after a finish.
/// </summary>
public class GateCheckpoint : MonoBehaviour
{
    bool passed;

    private void OnTriggerEnter(Collider other)
    {
        Racecar racecar = other.GetComponentInParent<Racecar>();
        if (racecar != null && racecar.PlayerControl && !passed)
        {
            passed = true;
            racecar.RespawnPos = transform.position;
        }
    }

    public void ResetGate()
    {
        passed = false;
    }
}
