/*
 * Keeps a bounded chat log and draws its newest lines. A line typed and sent with Return goes to
 * every client through the AddLine RPC while in a room, and is added locally otherwise. AddLine
 * trims the log, and Update needs the child InputField that Start finds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

namespace pelberia
{
    /// <summary>
    /// The room's chat: holds the last lines, draws them while visible, and sends what the player
    /// types in its input field on Return (not while CanChat is off, e.g. in the build menu).
    /// </summary>
    public class RoomChat : MonoBehaviourPun
    {
        public bool IsVisible = true;
        public bool CanChat = true;
        public List<string> Lines = new List<string>();
        const int maxLines = 50;
        const int shownLines = 10;
        InputField input;

        void Start()
        {
            input = GetComponentInChildren<InputField>();
        }

        void Update()
        {
            if (input == null || !CanChat || !IsVisible)
                return;

            // An empty field sends nothing, and the field is cleared before sending.
            if (Input.GetKeyDown(KeyCode.Return) && input.text != "")
            {
                string line = GameControl.control.playerName + ": " + input.text;
                input.text = "";
                if (PhotonNetwork.InRoom)
                    photonView.RPC("AddLine", RpcTarget.All, line);
                else
                    AddLine(line);
            }
        }

        [PunRPC]
        public void AddLine(string line)
        {
            Lines.Add(line);
            // At most 50 lines are kept, so the 51st line pushes out the oldest.
            if (Lines.Count > maxLines)
                Lines.RemoveAt(0);
        }

        void OnGUI()
        {
            if (!IsVisible)
                return;

            var chatStyle = new GUIStyle(GUI.skin.textField);
            chatStyle.normal.textColor = Color.white;
            chatStyle.wordWrap = true;
            chatStyle.richText = true;

            GUILayout.BeginArea(new Rect(5, Screen.height - 310, 400, 300));
            // Only the last 10 lines are drawn: with 14 lines this draws indices 4 to 13, and with
            // fewer than 10 it draws them all from 0.
            for (int a = Mathf.Max(0, Lines.Count - shownLines); a < Lines.Count; a++)
            {
                GUILayout.Label(Lines[a], chatStyle);
            }
            GUILayout.EndArea();
        }
    }
}
