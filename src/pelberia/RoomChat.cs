using UnityEngine;
using Photon.Pun;

namespace pelberia
{
    public class RoomChat : MonoBehaviourPun
    {
        public bool IsVisible = true;
        public bool CanChat = true;

        [PunRPC]
        public void AddLine(string line)
        {
        }
    }
}
