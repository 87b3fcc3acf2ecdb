/*
 * Holds one tower level's number, spawn point and score.
 */
using UnityEngine;

public class TowerLevel : MonoBehaviour
{
    public int LevelNr;
    public Transform SpawnPoint;
    public float LevelScore;
}
