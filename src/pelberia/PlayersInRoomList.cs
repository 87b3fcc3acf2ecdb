/*
 * Builds a scoreboard from the DummyCar copies under the Dummies object and draws it with IMGUI.
 * Update rebuilds the list of name, score and ping four times a second while shown and in a room,
 * and empties it otherwise. OnGUI draws one label per entry.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using System.Linq;
using Photon.Realtime;

namespace pelberia
{
    public class PlayerINFO
    {
        public string PlayerName { get; set; }
        public float PlayerPing { get; set; }
        public float PlayerScore { get; set; }
    }

    public class PlayersInRoomList : MonoBehaviour
    {
        public Font chatFont;
        public Texture2D background;
        public Rect GuiRect = new Rect(0, 0, 250, 300);

        public List<PlayerINFO> Players = new List<PlayerINFO>();
        float scoreTimer;
        public bool ShowList = true;

        void Start()
        {
            
        }

        void Update()
        {
            // Clearing here means OnGUI draws nothing once hidden or out of a room.
            if(!ShowList || !PhotonNetwork.InRoom)
            {
                Players.Clear();
                return;
            }
            
            scoreTimer += Time.deltaTime;
            if (scoreTimer > 0.25f)
            {
                scoreTimer = 0;
                Players.Clear();
                // Inactive copies are included; entries without a PhotonView are skipped.
                var dums = GameObject.Find("Dummies").GetComponentsInChildren<DummyCar>(true);
                for (int a = 0; a < dums.Length; a++)
                {
                    DummyCar dum = dums[a];
                    if (dum.PV != null)
                    {
                        var team = dum.GetComponent<Team>();
                        float sco = dum.Score;
                        string str = dum.PV.Owner.NickName;
                        float pin = dum.Ping.onlinePing;
                        Players.Add(new PlayerINFO { PlayerScore = sco, PlayerName = str, PlayerPing = pin });
                    }
                }

                // Ascending order puts the lowest score first.
                Players = Players.OrderBy(w => w.PlayerScore).ToList();
            }
        }

        public void OnGUI()
        {
            if (!ShowList)
                return;

            GuiRect.width = Screen.width - 10;

            var chatStyle = new GUIStyle(GUI.skin.textField);

            chatStyle.normal.textColor = Color.white;
            chatStyle.normal.background = background;
            chatStyle.focused.background = background;
            chatStyle.hover.background = background;
            chatStyle.wordWrap = false;
            chatStyle.richText = true;
            chatStyle.font = chatFont;
            chatStyle.alignment = TextAnchor.MiddleLeft;
            // Integer division: 1280 px gives 10, which is raised by 69% of the gap to 15, adding
            // floor(3.45) = 3 for 13. At 1920 px it is already 15 and stays.
            int fontScale = Mathf.FloorToInt(Screen.width / (128));
            if(fontScale < 15)
                fontScale += Mathf.FloorToInt((15 - fontScale) * 0.69f);
            chatStyle.fontSize = fontScale;

            GUI.SetNextControlName("");

            GUILayout.BeginArea(GuiRect);

            for (int a = 0; a < Players.Count; a++)
            {
                var sco = Players[a].PlayerScore;

                string scc = sco.ToString("F3");
                // Pads single-digit scores, so 5.5 prints as 05.500; a score of exactly 9999 is
                // shown as DNF instead.
                if (sco < 10)
                    scc = "0" + scc;

                if (sco == 9999)
                    scc = "DNF";

                string pings = Players[a].PlayerPing.ToString("F0") + "ms";
                // The ping column is left empty when the saved region is 0.
                if (GameControl.control.SelectedRegion == 0) //offline
                    pings = "";

                string str = Players[a].PlayerName + " - " + scc + " - " + pings;

                // Each label is one seventh of the screen width.
                int wid = (Screen.width) / 7;
                
                GUILayout.Label(str, chatStyle, GUILayout.Width(wid));
            }

            GUILayout.EndArea();
        }
    }
}
