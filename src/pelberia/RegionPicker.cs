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
            SelectedRegion += plus;
            if (SelectedRegion < 0)
                SelectedRegion = 8;
            if (SelectedRegion > 8)
                SelectedRegion = 0;

            GameControl.control.SaveSettings();
            switch (SelectedRegion)
            {
                case 0://offline
                    CurrentRegion = "";
                    RegionText.text = "OFFLINE";
                    break;
                case 1:
                    CurrentRegion = "eu";
                    RegionText.text = "EUROPE";
                    break;
                case 2:
                    CurrentRegion = "ru";
                    RegionText.text = "RUSSIA";
                    break;
                case 3:
                    CurrentRegion = "asia";
                    RegionText.text = "SINGAPORE";
                    break;
                case 4:
                    CurrentRegion = "jp";
                    RegionText.text = "JAPAN";
                    break;
                case 5:
                    CurrentRegion = "au";
                    RegionText.text = "AUSTRALIA";
                    break;
                case 6:
                    CurrentRegion = "sa";
                    RegionText.text = "SOUTH AMERICA";
                    break;
                case 7:
                    CurrentRegion = "usw";
                    RegionText.text = "US-WEST";
                    break;
                case 8:
                    CurrentRegion = "us";
                    RegionText.text = "US-EAST";
                    break;
            }
            PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = CurrentRegion;
        }

        public void ChangeAllRegions(int plus)
        {
        }
    }
}
