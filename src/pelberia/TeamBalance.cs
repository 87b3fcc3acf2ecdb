using UnityEngine;

namespace pelberia
{
    public class TeamBalance : MonoBehaviour
    {
        public Transform BlueSpawn, RedSpawn;

        public void RandomizeTeams()
        {
        }
    }
}
