using UnityEngine;
using Photon.Pun;

namespace pelberia
{
    /// <summary>
    /// Tells the chat beside it that the client is on its way into an online room. ConnectThings
    /// clears connecting when it starts a connection and when the room is joined, so each attempt
    /// is told once.
    /// </summary>
    public class RoomChatLogger : MonoBehaviour
    {
        public bool connecting;
        RoomChat chat;

        void Start()
        {
            chat = GetComponent<RoomChat>();
        }

        void Update()
        {
            if (connecting || !PhotonNetwork.IsConnected || PhotonNetwork.InRoom || PhotonNetwork.OfflineMode)
                return;

            connecting = true;
            chat.AddLine("Connecting to " + PhotonNetwork.CloudRegion + "...");
        }
    }
}
