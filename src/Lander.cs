using UnityEngine;

/// <summary>
/// The lander craft; ClippingCheck and OnJoinedRoomInstantiate only name it as a type.
/// </summary>
public class Lander : MonoBehaviour
{
}
