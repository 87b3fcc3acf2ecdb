/*
 * Starts a duel, lifting the player and camera, when the locally controlled witch enters this
 * trigger, and switches off that witch's buoy watering.
 */
using UnityEngine;

public class DuelStartTrigger : MonoBehaviour
{
    public DuelThings Duel;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("BulletHit"))
        {
            WitchMovement wit = other.GetComponent<WitchMovement>();

            if (wit != null)
                if (wit.PlayerControl)
                {
                    Duel.StartDuelThings(true);
                    wit.Buoy.Watering = false;
                }
        }
    }
}
