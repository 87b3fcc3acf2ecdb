/*
 * Runs the build menu UI. Each time the menu is enabled, it focuses its first control, shows the
 * main page, fills in a map name and blocks chat until it is disabled. Save, submit, load and
 * clear hand off to MapSaveLoad or MapBuilder, then hide the menu. The load page lists the .txt
 * files in the persistent data folder as buttons, and ScrollHack eases the list toward a target
 * every frame.
 */
using System.IO;
using pelberia;
using UnityEngine;
using UnityEngine.UI;

public class MapBuildMenu : MonoBehaviour
{
    public Selectable MenuSelect;
    public MapSaveLoad MapSaveLoad;
    public MapBuilder MapBuilder;
    public InputField MapName;
    public GameObject NormalMenu;
    public GameObject LoadMenu;
    public GameObject LoadMenuContent;
    public GameObject LoadButtonPrefab;
    GameObject buttonHolder;
    public RoomChat Chat;
    public float CurrentButtonY;
    Vector2 scrollTarget;

    public RectTransform ScrollContentRect;


    // Use this for initialization
    void Awake()
    {
    }

    private void Update()
    {
        ScrollHack();
    }

    private void OnEnable()
    {
        // Returns before chat is blocked, so enabling the menu while a game menu is open changes
        // nothing.
        if (GameControl.control.menuOpen) return;
        MenuSelect.Select();
        NormalMenu.SetActive(true);
        LoadMenu.SetActive(false);
        // An empty name is replaced by a generated name plus " by " and the player's name.
        if (MapSaveLoad.MapName == "")
        {
            MapSaveLoad.MapName = GameControl.control.GetComponent<Braven>().GetAName() + " by " + GameControl.control.playerName;
        }
        MapName.text = MapSaveLoad.MapName;
        // Inactive children are included, so buttons on the hidden load page are cleared too;
        // FindMapFiles rebuilds them when that page opens.
        LoadMapButton[] loadMapButtons = GetComponentsInChildren<LoadMapButton>(true);
        foreach (LoadMapButton tLoadMapButton in loadMapButtons)
        {
            tLoadMapButton.DestroyMe();
        }
        Chat.CanChat = false;
    }

    private void OnDisable()
    {
        Chat.CanChat = true;
    }

    public void SaveMap()
    {
        // False means save only; SubmitMap passes true to also send the map.
        MapSaveLoad.SaveMap(MapName.text, false);
        gameObject.SetActive(false);
    }

    public void OpenLoadMenu()
    {
        NormalMenu.SetActive(false);
        LoadMenu.SetActive(true);
        FindMapFiles();
        CurrentButtonY = 0;
    }

    public void LoadMap(string mappath)
    {
        MapSaveLoad.LoadMap(mappath);
        gameObject.SetActive(false);
    }

    public void SubmitMap()
    {
        MapSaveLoad.SaveMap(MapName.text, true);
        gameObject.SetActive(false);
    }

    public void ClearMap()
    {
        MapSaveLoad.MapName = "";
        MapBuilder.DeleteMapHolder();
        gameObject.SetActive(false);
    }

    void FindMapFiles()
    {
        string path = Application.persistentDataPath + "/";
        DirectoryInfo info = new DirectoryInfo(path);
        FileInfo[] playerFileInfo = info.GetFiles("*.txt*");


        for (int i = 0; i < playerFileInfo.Length; i++)
        {
            GameObject newInfo = Instantiate(LoadButtonPrefab);
            newInfo.transform.SetParent(LoadMenuContent.transform, false);
            // The folder prefix and ".txt" are stripped for the label, so ".../Track.txt" shows as
            // "Track". Only the first button gets focus.
            string nicer = playerFileInfo[i].ToString().Replace(path, "");
            nicer = nicer.Replace(".txt", "");
            newInfo.GetComponentInChildren<Text>().text = nicer;
            if (i == 0) newInfo.GetComponent<Selectable>().Select();
        }
    }
    void ScrollHack()
    {
        // The target moves only when the row offset leaves the 0 to 370 band. For example, with
        // CurrentButtonY 500 the offset is 440; at content y 0, remY is 440, which is above 370,
        // so the target y becomes 70.
        float curPos = CurrentButtonY - 60;
        float remY = curPos - ScrollContentRect.localPosition.y;

        if (remY > 370)
        {
            Vector3 pos = ScrollContentRect.localPosition;
            pos.y = curPos - 370;
            scrollTarget = pos;
        }
        if (remY < 0)
        {
            Vector3 pos = ScrollContentRect.localPosition;
            pos.y = curPos + 0;
            scrollTarget = pos;
        }
        // Exponential easing that is independent of frame rate: at 60 fps, t is about 0.08 per
        // frame.
        float t = 1 - Mathf.Exp(-5 * Time.deltaTime);
        ScrollContentRect.localPosition = Vector2.Lerp(ScrollContentRect.localPosition, scrollTarget, t);
    }
}
