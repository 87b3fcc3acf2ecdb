/*
 * Lets the player step through ten region slots, 0 offline and 1 to 9 Photon regions, saving the
 * choice and setting Photon's fixed region from it. Update shows the count of players in rooms and
 * the ping while connected, blank text in offline mode, and dots while not yet connected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

namespace pelberia
{
    public class RegionPicker : MonoBehaviourPunCallbacks
    {
        public string CurrentRegion = "eu";
        public Text RegionText;
        public Text PlayersInRoomText;
        public Text YourPingText;

        public int SelectedRegion;

        void Start()
        {
            // Applies the saved region at start without moving it.
            Change(0);
        }

        void Update()
        {
            if (PhotonNetwork.IsConnected)
            {
                PlayersInRoomText.text = PhotonNetwork.CountOfPlayersInRooms.ToString();
                YourPingText.text = PhotonNetwork.GetPing().ToString() + "ms";
            }
            else
            {
                if (GameControl.control.SelectedRegion == 0) //offline
                {
                    PlayersInRoomText.text = "";
                    YourPingText.text = "";
                    return;
                }
                PlayersInRoomText.text = "..";
                YourPingText.text = "...";
            }
        }

        IEnumerator DisconnectWaitAndConnect()
        {
            // Disconnects and waits half a real-time second, then reconnects with the saved
            // settings unless slot 0 is chosen. The game version is built from the version string
            // and the active scene's build index.
            PhotonNetwork.Disconnect();
            yield return new WaitForSecondsRealtime(0.5f);
            if (SelectedRegion != 0)
            {
                PhotonNetwork.ConnectUsingSettings();
                PhotonNetwork.GameVersion = GameControl.control.Version + "." + SceneManagerHelper.ActiveSceneBuildIndex;
            }
        }

        public void Change(int plus)
        {
            // The saved region, numbered as ConnectThings numbers it, which reconnects when it changes.
            SelectedRegion = GameControl.control.SelectedRegion + plus;
            // Wraps both ways across 0..9: saved 9 plus 1 gives 0, and saved 0 minus 1 gives 9.
            if (SelectedRegion < 0)
                SelectedRegion = 9;
            if (SelectedRegion > 9)
                SelectedRegion = 0;

            // The new slot is stored and saved before it is applied.
            GameControl.control.SelectedRegion = SelectedRegion;
            GameControl.control.SaveSettings();
            // Maps the slot to a Photon region code and a label; slot 6 uses the asia code and is
            // labelled SINGAPORE.
            switch (SelectedRegion)
            {
                case 0://offline
                    CurrentRegion = "";
                    RegionText.text = "OFFLINE";
                    break;
                case 1:
                    CurrentRegion = "sa";
                    RegionText.text = "SOUTH AMERICA";
                    break;
                case 2:
                    CurrentRegion = "usw";
                    RegionText.text = "US-WEST";
                    break;
                case 3:
                    CurrentRegion = "us";
                    RegionText.text = "US-EAST";
                    break;
                case 4:
                    CurrentRegion = "eu";
                    RegionText.text = "EUROPE";
                    break;
                case 5:
                    CurrentRegion = "ru";
                    RegionText.text = "RUSSIA";
                    break;
                case 6:
                    CurrentRegion = "asia";
                    RegionText.text = "SINGAPORE";
                    break;
                case 7:
                    CurrentRegion = "kr";
                    RegionText.text = "KOREA";
                    break;
                case 8:
                    CurrentRegion = "jp";
                    RegionText.text = "JAPAN";
                    break;
                case 9:
                    CurrentRegion = "au";
                    RegionText.text = "AUSTRALIA";
                    break;
            }
            // FixedRegion tells Photon which region to use on the next settings-based connect.
            PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = CurrentRegion;
        }

        public void ChangeAllRegions(int plus)
        {
        }
    }
}
