using UnityEngine;

namespace pelberia
{
    public class RoomChatLogger : MonoBehaviour
    {
        public bool connecting;
    }
}
