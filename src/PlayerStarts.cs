/*
 * Holds spawn point transforms assigned in the Inspector.
 */
using UnityEngine;

public class PlayerStarts : MonoBehaviour
{

	public Transform[] SpawnPoints;
}
