using UnityEngine;

public class GateCheckpoint : MonoBehaviour
{
    public void ResetGate()
    {
    }
}
