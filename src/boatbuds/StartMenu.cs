/*
 * Drives a start menu. Start puts the game into menu mode: region picked, disconnected, chat and
 * player list hidden, cursor freed, witch reset and its rigidbody frozen. Until StartBoat is
 * called, Update only shows or hides the menu depending on GameControl's menuOpen. StartBoat
 * undoes menu mode, after which H toggles the chat and player list. BackToStart reloads scene 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace boatbuds
{
    public class StartMenu : MonoBehaviour
    {
        public GameObject StartMenuThings;
        public pelberia.ConnectThings Connect;
        public pelberia.PlayersInRoomList PlayerList;
        public pelberia.RoomChat Chat;
        public pelberia.RegionPicker Picker;

        public Selectable SelectThis;

        public Transform LocalWitch;

        public MouseLock Lock;
        public SpellbookGui Book;
        public GameObject Hearts;
        public SantaRocket Rocket;
        private bool Starting = true;
        public WitchMovement WitchMove;
        // Start is called before the first frame update
        void Start()
        {
            Picker.Change(0);
            Starting = true;
            StartMenuThings.SetActive(true);
            Connect.Active = false;
            Connect.Disconnect();
            Connect.ConnectInUpdate = false;
            Chat.IsVisible = false;
            PlayerList.ShowList = false;
            // Gives a menu control focus so keyboard or gamepad navigation works right away.
            SelectThis.Select();
            Lock.UnLockMouse();
            LocalWitch.GetComponent<WitchHealth>().Reset(false);
            // A kinematic rigidbody keeps the witch still behind the menu.
            WitchMove.Rb.isKinematic = true;
        }

        // Update is called once per frame
        void Update()
        {
            if (Starting)
            {
                if (GameControl.control.menuOpen)
                {
                    StartMenuThings.SetActive(false);
                } else
                {
                    StartMenuThings.SetActive(true);
                }
                return;
            }

            // Chat and list flip together, and both were set visible by StartBoat, so they stay in
            // step.
            if (Input.GetKeyDown(KeyCode.H))
            {
                Chat.IsVisible = !Chat.IsVisible;
                PlayerList.ShowList = !PlayerList.ShowList;
            }
        }

        public void BackToStart()
        {
            SceneManager.LoadScene(0);
        }

        public void StartBoat()
        {
            // Clearing Starting lets Update fall through to the H toggle.
            Starting = false;
            GameControl.control.CloseSparklingMenu();
            StartMenuThings.SetActive(false);
            Chat.IsVisible = true;
            PlayerList.ShowList = true;
            LocalWitch.GetComponent<WitchHealth>().Reset(false);
            Lock.LockMouse();
            WitchMove.Rb.isKinematic = false;
        }
    }
}
