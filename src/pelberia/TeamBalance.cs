using UnityEngine;

namespace pelberia
{
    public class TeamBalance : MonoBehaviour
    {
        public Transform BlueSpawn, RedSpawn;

        // Shuffles the players' copies, then moves the first half to red and the rest to blue.
        public void RandomizeTeams()
        {
            Team[] teams = GameObject.FindWithTag("Dummies").GetComponentsInChildren<Team>();
            for (int i = teams.Length - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                Team swap = teams[i];
                teams[i] = teams[j];
                teams[j] = swap;
            }
            for (int i = 0; i < teams.Length; i++)
            {
                if (i < teams.Length / 2)
                    teams[i].MoveToRed();
                else
                    teams[i].MoveToBlue();
            }
        }
    }
}
