/*
 * Holds a reference to an OnlineDummy so other components can reach it through this object.
 */
using UnityEngine;
using Photon.Pun;

namespace pelberia
{
    public class DummyFetch : MonoBehaviour
    {

        public OnlineDummy Dummy;
    }
}
