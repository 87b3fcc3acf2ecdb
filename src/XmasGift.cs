/*
 * Keeps the delivery scoreboard. DeliveryComplete sends a name and time to the other clients by
 * RPC and applies them here. Each client adds the entry, re-sorts the list by time from highest to
 * lowest and raises the rocket's delivery count. OnGUI draws the list in a top-left box one sixth
 * of the screen wide.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;

public class ScoreboardInfo
{
    public string SantaName { get; set; }
    public float SantaTime { get; set; }
}

public class DeliveryScoreboard : MonoBehaviour
{
    public PhotonView PV;
    Rect GuiRect = new Rect(5, 5, 250, 300);
    public List<ScoreboardInfo> DeliveryList = new List<ScoreboardInfo>();
    public Font ChatFont;
    public Texture2D Background;
    SantaRocket rocket;

    private void Start()
    {
        rocket = GameObject.Find("SantaRocket").GetComponent<SantaRocket>();
    }

    public void ResetScore()
    {
        DeliveryList.Clear();
    }

    public void DeliveryComplete(string name, float time)
    {
        PV.RPC(nameof(RPCDeliveryComplete), RpcTarget.Others, name, time);
        RPCDeliveryComplete(name, time);
    }

    [PunRPC]
    void RPCDeliveryComplete(string name, float time)
    {
        DeliveryList.Add(new ScoreboardInfo()
        {
            SantaName = name,
            SantaTime = time
        });

        // Replaced by a new sorted list, so the highest time is at the top.
        DeliveryList = DeliveryList.OrderByDescending(w => w.SantaTime).ToList();
        rocket.DeliveryCount++;
    }

    private void OnGUI()
    {
        GuiRect.width = Screen.width / 6;

        GUIStyle style = new GUIStyle(GUI.skin.textField);
        style.normal.textColor = Color.white;
        style.normal.background = Background;
        style.focused.background = Background;
        style.hover.background = Background;
        style.wordWrap = false;
        style.richText = false;
        style.font = ChatFont;
        style.alignment = TextAnchor.MiddleLeft;
        // Screen.width / 128 is integer division, and sizes under 15 move 69% of the way toward
        // 15: at width 1280 the size is 10 + floor(3.45) = 13.
        int fontSize = Mathf.FloorToInt(Screen.width / 128);
        if (fontSize < 15)
            fontSize += Mathf.FloorToInt((15 - fontSize) * 0.69f);
        style.fontSize = fontSize;

        GUI.SetNextControlName("");
        GUILayout.BeginArea(GuiRect);

        for (int i = 0; i < DeliveryList.Count; i++)
        {
            string s = DeliveryList[i].SantaTime.ToString("F2");
            // Times under 10 get a leading zero, so 9.5 shows as 09.50.
            if (DeliveryList[i].SantaTime < 10)
            {
                s = "0" + s;
            }
            GUILayout.Label($"{DeliveryList[i].SantaName}" + " - " + s, style);
        }

        GUILayout.EndArea();
    }
}
