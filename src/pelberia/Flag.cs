/*
 * Shows one of two camera-facing markers on the flag while it is carried: the protect marker when
 * the carrier's team matches the local player's, the destroy marker otherwise, and neither when
 * nobody carries it.
 */
using UnityEngine;

namespace pelberia
{
    public class Flag : MonoBehaviour
    {
        public CTFMode CTF;
        public bool Carried;
        public GameObject Protecc;
        public GameObject Desstroy;

        // Update is called once per frame
        void Update()
        {
            if(CTF.ActiveFlagCarrier == null)
            {

                Protecc.SetActive(false);
                Desstroy.SetActive(false);
                return;
            }
            // The carrier counts as a teammate when either the blue flags or the red flags of the
            // two teams match.
            if(CTF.LocalTeam.Blue == CTF.ActiveFlagCarrier.Team.Blue ||
             CTF.LocalTeam.Red == CTF.ActiveFlagCarrier.Team.Red)
             {
                 Protecc.SetActive(true);
                 Desstroy.SetActive(false);
             }
             else
             {
                 Protecc.SetActive(false);
                 Desstroy.SetActive(true);
             }

             // Copying the camera's rotation keeps both markers facing the viewer.
             Protecc.transform.rotation = Camera.main.transform.rotation;
             Desstroy.transform.rotation = Camera.main.transform.rotation;
        }
    }
}
