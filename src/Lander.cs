using UnityEngine;

public class Lander : MonoBehaviour
{
}
