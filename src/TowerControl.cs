/*
 * Lets the player jump between tower levels. Start numbers the child TowerLevel components in
 * hierarchy order. The Select button toggles the GUI, and the vertical axis steps a wrapping
 * selection with a 0.2 s repeat. Honk moves LocalCar to the chosen level's spawn point, calls
 * Connect with the level number as text and hides the GUI. The selection wraps over GUILevels but
 * also indexes Levels, so Levels needs at least as many entries as GUILevels.
 */
using UnityEngine;
using Rewired;
using pelberia;

public class TowerControl : MonoBehaviour
{
    private Player rewiredPlayer;
    public Racecar LocalCar;
    public TowerLevel[] Levels;
    public int CurrentLevel;

    public GameObject TowerGUI;
    public GameObject OutlineCurrent;
    public GameObject OutlineSelected;
    public GameObject[] GUILevels;
    private bool showGui;
    private int selected;
    private float moveTimer;

    public ConnectThings Connect;

    void Awake()
    {
        rewiredPlayer = ReInput.players.GetPlayer(0);
    }

    // Start is called before the first frame update
    void Start()
    {
        // LevelNr follows the order GetComponentsInChildren returns, so the first child level is
        // 0.
        Levels = GetComponentsInChildren<TowerLevel>();
        var i = 0;
        foreach (var l in Levels)
        {
            l.LevelNr = i;
            i++;
           
        }
    }

    // Update is called once per frame
    void Update()
    {
        GUIThings();
    }

    private void GUIThings()
    {
        if (rewiredPlayer.GetButtonDown("Select"))
        {
            showGui = !showGui;
        }
        var Hontk = rewiredPlayer.GetButtonDown("Honk");
        var v = rewiredPlayer.GetAxis("Vertical");

        if (showGui == false)
        {
            TowerGUI.SetActive(false);

            return;
        }

        moveTimer -= Time.deltaTime;
        // Releasing the stick zeroes the timer, so the next push moves at once; holding it repeats
        // every 0.2 s.
        if (v == 0f)
        {
            moveTimer = 0f;
        }
        if (moveTimer < 0f && v != 0f)
        {
            moveTimer = 0.2f;
            if (v > 0)
            {
                selected++;
            }
            else
            {
                selected--;
            }

            var max = GUILevels.Length - 1;

            // Wraps both ways: with 4 GUI levels, stepping down from 0 gives 3 and stepping up
            // from 3 gives 0.
            if (selected < 0)
            {
                selected = max;
            }
            if (selected > max)
            {
                selected = 0;
            }
        }

        // Honk acts only while the GUI is shown, because the hidden case has already returned.
        if (Hontk == true)
        {
            CurrentLevel = selected;
            LocalCar.transform.position = Levels[CurrentLevel].SpawnPoint.position;
            LocalCar.transform.rotation = Levels[CurrentLevel].SpawnPoint.rotation;
            Connect.Connect(CurrentLevel.ToString());
            showGui = false;
        }
        TowerGUI.SetActive(true);
        OutlineSelected.transform.position = GUILevels[selected].transform.position;

    }
}
