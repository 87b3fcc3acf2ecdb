/*
 * Manages the Photon connection for a level. On start it sets send rates and chooses offline mode
 * or a fixed cloud region from GameControl's selected region. Connect disconnects, waits briefly
 * and reconnects; on reaching the master server it joins a random room whose "Level" property
 * equals LevelName, creating one when none matches. Update retries the connection while
 * disconnected if ConnectInUpdate is set, and reloads the scene when the selected region changes
 * and the menu is closed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

namespace pelberia
{
    public class ConnectThings : MonoBehaviourPunCallbacks
    {
        public string LevelName = "";
        /// <summary>
        /// The same limit filters JoinRandomRoom and sizes rooms created in OnJoinRandomFailed.
        /// </summary>
        byte MaxPlayers = 7;
        RoomChat chat;
        RoomChatLogger logger;
        public GameObject preConnectingThings;
        /// <summary>
        /// Starting at 4.5 makes the first automatic retry come about half a second after start
        /// when ConnectInUpdate is set.
        /// </summary>
        public float timer = 4.5f;
        /// <summary>
        /// Cleared by Disconnect so a later OnConnectedToMaster does not join a room.
        /// </summary>
        public bool Active = true;
        public bool ConnectInUpdate = false;
        int sr;
        int syncedRegion;
        // Start is called before the first frame update
        void Start()
        {
            chat = GameObject.FindWithTag("Chat").GetComponent<RoomChat>();
            logger = GameObject.FindWithTag("Chat").GetComponent<RoomChatLogger>();
            
            // Both rates are set to 7 per second.
            PhotonNetwork.SendRate = 7;
            PhotonNetwork.SerializationRate = 7;
            // Region index 0 means play offline.
            if(GameControl.control.SelectedRegion == 0)
            {
                PhotonNetwork.OfflineMode = true;
            }

            // The region stored here is compared in Update to spot a later change of selection.
            syncedRegion = GameControl.control.SelectedRegion;

            RegionPick();
        }

        // Update is called once per frame
        void Update()
        {
            // Waiting for the menu to close means a change made in the menu triggers one reload
            // after it closes.
            if(syncedRegion != GameControl.control.SelectedRegion && !GameControl.control.menuOpen)
            {
                syncedRegion = GameControl.control.SelectedRegion;
                StartCoroutine(DisconnectWaitAndReload());
            }
            //Check if connected
            if(!PhotonNetwork.IsConnected)
            {
                timer += Time.deltaTime;
                // Connect resets timer to 0, so while disconnected a retry happens about every 5
                // seconds.
                if(timer > 5 && ConnectInUpdate)
                {
                    Connect(LevelName);
                }
            }
        }

        public void Connect(string ln)
        {
            // Already in a room for this level, so no reconnect is needed.
            if(PhotonNetwork.InRoom && LevelName == ln)return;
            timer = 0;
            logger.connecting = false;
            LevelName = ln;
            StartCoroutine(DisconnectWaitAndConnect());
        }
        IEnumerator DisconnectWaitAndConnect()
        {
            PhotonNetwork.Disconnect();
            
            // Realtime wait, so a time scale of zero does not stall the reconnect.
            yield return new WaitForSecondsRealtime(0.1f);
            if(GameControl.control.SelectedRegion == 0)
            {
                PhotonNetwork.OfflineMode = true;
            }
            else
            {
                PhotonNetwork.OfflineMode = false;
                PhotonNetwork.ConnectUsingSettings();
                // The game version combines the app version with the scene's build index, so
                // matchmaking keeps apart different versions and scenes.
                PhotonNetwork.GameVersion = GameControl.control.Version.ToString() + "." + SceneManagerHelper.ActiveSceneBuildIndex;
            }
        }

        IEnumerator DisconnectWaitAndReload()
        {
            PhotonNetwork.Disconnect();
            // Reloading the active scene runs Start again, which rereads the region and calls
            // RegionPick.
            AsyncOperation asyncLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            while (!asyncLoad.isDone)
            {
                yield return null;
            }
        }

        public void Disconnect()
        {
            Active = false;
            if(!PhotonNetwork.IsConnected)return;
            PhotonNetwork.Disconnect();
        }

        public override void OnConnectedToMaster()
        {
            if(!Active)return;
            ExitGames.Client.Photon.Hashtable roomProp = new ExitGames.Client.Photon.Hashtable();
            roomProp.Add("Level", LevelName);
            // Passing the "Level" property as the expected filter limits matches to rooms for the
            // same level.
            PhotonNetwork.JoinRandomRoom(roomProp, MaxPlayers);
            print(PhotonNetwork.CloudRegion);
        }

        public override void OnJoinRandomFailed(short returnCode, string message)
        {
            RoomOptions roomOptions = new RoomOptions();
            roomOptions.IsOpen = true;
            roomOptions.IsVisible = true;
            roomOptions.CustomRoomPropertiesForLobby = new[] { "Level" };
            roomOptions.MaxPlayers = MaxPlayers;
            ExitGames.Client.Photon.Hashtable roomProp = new ExitGames.Client.Photon.Hashtable(){{"Level", LevelName}};
            roomOptions.CustomRoomProperties = roomProp;
            
            // A null room name lets the server assign one; listing "Level" for the lobby is what
            // lets later JoinRandomRoom filters find this room.
            PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default, null);
        }

        public override void OnJoinedRoom()
        {
            timer = 0;
            if(preConnectingThings != null)preConnectingThings.SetActive(false);
            logger.connecting = false;
            // The connected message is shown only when playing online.
            if(GameControl.control.SelectedRegion != 0)
            {
                chat.AddLine("Connected to " + LevelName + " : " + PhotonNetwork.CloudRegion);
            }
        }
        

        /// <summary>
        /// Maps the selected region index to a Photon region code, for example 3 to "us", and 0 to
        /// an empty code. Any index outside 0–9 keeps "eu". The chosen code is stored as the fixed
        /// region used by the next ConnectUsingSettings.
        /// </summary>
        void RegionPick()
        {
            string enabler = "eu";
            switch(GameControl.control.SelectedRegion)
            {
                case 0:
                enabler = "";
                break;
                case 1:
                enabler = "sa";
                break;
                case 2:
                enabler = "usw";
                break;
                case 3:
                enabler = "us";
                break;
                case 4:
                enabler = "eu";
                break;
                case 5:
                enabler = "ru";
                break;
                case 6:
                enabler = "asia";
                break;
                case 7:
                enabler = "kr";
                break;
                case 8:
                enabler = "jp";
                break;
                case 9:
                enabler = "au";
                break;
            }
            PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = enabler;
        }
    }
}
