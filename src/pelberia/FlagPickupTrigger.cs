/*
 * Turns trigger contacts into flag events for its FlagHolder. Touching an uncarried flag picks it
 * up. Touching a capture zone of the holder's own team while holding scores a capture.
 */
using UnityEngine;

namespace pelberia
{
    public class FlagPickupTrigger : MonoBehaviour
    {
        public FlagHolder FlagHolder;

        // Update is called once per frame
        void Update()
        {

        }

        void OnTriggerEnter(Collider other)
        {
            if(FlagHolder == null) return;
            if(other.gameObject.CompareTag("Flag"))
            {
                // A flag already marked Carried cannot be taken by touching it.
                if(other.GetComponent<Flag>().Carried) return;
                FlagHolder.PickedUpFlag();
            }
            if(other.gameObject.CompareTag("CaptureZone") && FlagHolder.Holding)
            {
                Team team = other.GetComponent<Team>();
                // The zone counts as the holder's own when either team flag matches.
                if(team.Blue == FlagHolder.Team.Blue || team.Red == FlagHolder.Team.Red)
                {
                    // Holding is cleared at once, so another capture-zone contact before Update
                    // recomputes it does not score again.
                    FlagHolder.Holding = false;
                    FlagHolder.CapturedFlag();
                }
            }
        }
    }
}
