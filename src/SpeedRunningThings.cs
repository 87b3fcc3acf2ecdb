/*
 * Runs solo timed runs. The BuildMenu button toggles a map list whose buttons are built once from
 * Maps. Picking a map loads it, stores its name and starts a run; Rewind restarts while the menu
 * is closed. ClockThings counts down 1.5 s, releases the car and counts RunTimer until Finish.
 * Starts and finishes are logged through the SpeedRunLogger on this GameObject when a map name is
 * set.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using UnityEngine.SceneManagement;

public class SpeedRunningThings : MonoBehaviour
{
    public Racecar RunnerCar;
    private Player rewiredPlayer;
    public Selectable MenuSelect;
    public MapSaveLoad MapSaveLoad;
    public GameObject RunMenu, MenuContent, LoadButtonPrefab;
    private GameObject buttonHolder;
    public float CurrentButtonY;
    private Vector2 scrollTarget;
    public RectTransform ScrollContentRect;
    public TextAsset[] Maps;
    private bool built = false;
    public GameObject SelectToOpen;

    private float finishTime;
    public Text ClockText;
    private WareEvent currentEvent;

    public float RunTimer;
    private float clockTimer;
    private bool runFinished = false;
    private bool countdownFinished = false;
    public GameObject GoFX;
    private string currentMapName = "";

    public AudioSource TickSound;

    /// <summary>
    /// Keeps ClockThings idle until the first run has started.
    /// </summary>
    bool activeRun = false;
    SpeedRunLogger logger;
    void Awake()
    {
        rewiredPlayer = ReInput.players.GetPlayer(0);
        SelectToOpen.SetActive(true);
        logger = GetComponent<SpeedRunLogger>();
    }

    private void FixedUpdate()
    {
        if (rewiredPlayer.GetButtonDown("BuildMenu"))
        {
            if (!RunMenu.activeSelf)
            {
                OpenRunMenu();
            }
            else
            {
                CloseRunMenu();
            }
        }

        // Restarting is blocked while the menu is open.
        if(rewiredPlayer.GetButtonDown("Rewind") && RunMenu.activeSelf == false)
        {
            StartTimerAndMovePlayerToStart();
        }

       

        ClockThings();
        
    }

    private void ClockThings()
    {
        if (activeRun == false)
        {
            return;
        }

        if (!countdownFinished)
        {
            clockTimer -= Time.deltaTime;
           
            // Ticks while the timer sits in 0.9–1.0 s and in 0.4–0.5 s. The isPlaying check stops
            // a playing tick from being restarted every step inside a window.
            if(!TickSound.isPlaying)
            {
                if(clockTimer < 1f && clockTimer > 0.9f)
                {
                    TickSound.Play();
                }
                if(clockTimer < 0.5f && clockTimer > 0.4f)
                {
                    TickSound.Play();
                }
            }
            
            
            // Countdown crossed zero: the car leaves kinematic mode with a 5 units/s downward push
            // and a boost. The GO effect is destroyed after 5 s.
            if(clockTimer < 0f)
            {
                clockTimer = 5f;
                countdownFinished = true;
                RunTimer = 0f;
                RunnerCar.Rb.isKinematic = false;
                RunnerCar.Rb.velocity = Vector3.down * 5f;
                RunnerCar.StartBoost();
                Destroy(Instantiate(GoFX, RunnerCar.transform.position, RunnerCar.transform.rotation), 5f);
                if (currentEvent != null)
                {
                    currentEvent.EventLetters.MyText.text = "";
                }
            }
        }
        else
        {
            if(runFinished == false)
            {
                RunTimer += Time.deltaTime;
            }

            
            
        }

        // The display shows the countdown first and RunTimer afterwards, to three decimals;
        // 12.3456 shows as "12.346".
        string t1 = clockTimer.ToString("F3");
        if (countdownFinished == true)
        {
            t1 = RunTimer.ToString("F3");
        }

        ClockText.text = t1;
    }

    /// <summary>
    /// Only stops RunTimer from growing, so the clock stays frozen on the finish time until the
    /// next start.
    /// </summary>
    public void Finish()
    {
        runFinished = true;
        
        if (currentMapName != "")
        {
            logger.WriteToFile("[FINISH] - " + currentMapName + " - " + RunTimer.ToString("F3"), true);
        }
    }

    void StartTimerAndMovePlayerToStart()
    {
        // Sets a 1.5 s countdown. The car is held kinematic for the whole countdown and its trails
        // stop emitting before ResetCar moves it.
        clockTimer = 1.5f;
        activeRun = true;
        runFinished = false;
        countdownFinished = false;
        var trails = RunnerCar.GetComponentsInChildren<TrailRenderer>();
        foreach (var t in trails)
        {
            t.emitting = false;
        }
        RunnerCar.Rb.isKinematic = true;
        RunnerCar.ResetCar();
        // Re-arms parking, which WareGoal switches off when the car parks.
        RunnerCar.CanPark = true;

        if (currentMapName != "")
        {
            logger.WriteToFile("[START] - " + currentMapName, true);
        }
    }

    private void OpenRunMenu()
    {
        // Returns without opening while GameControl reports another menu open.
        if (GameControl.control.menuOpen == true)
        {
            return;
        }

        SelectToOpen.SetActive(false);
        RunMenu.SetActive(true);
        BuildMenu();
        // Gives the first selectable control focus so the menu can be driven without a mouse.
        RunMenu.GetComponentInChildren<Selectable>().Select();
        CurrentButtonY = 0;
    }
    void CloseRunMenu()
    {
        RunMenu.SetActive(false);
    }

    public void LoadMap(TextAsset textass)
    {
        MapSaveLoad.LoadMapFromTextAsset(textass);
        currentMapName = textass.name;
        // A gate of the old map is no respawn point on the new one.
        RunnerCar.RespawnPos = Vector3.zero;
        CloseRunMenu();
        StartTimerAndMovePlayerToStart();
    }

    /// <summary>
    /// The built flag makes later openings reuse the existing buttons. Each button carries its
    /// TextAsset for LoadMapButton, and the first one takes selection.
    /// </summary>
    private void BuildMenu()
    {
        if (built == true)
        {
            return;
        }

        built = true;

        for (int i = 0; i < Maps.Length; i++)
        {
            GameObject go = Instantiate(LoadButtonPrefab);
            go.transform.SetParent(MenuContent.transform, false);
            string name = Maps[i].name;

            go.GetComponentInChildren<Text>().text = name;
            go.GetComponent<LoadMapButton>().TextAss = Maps[i];
            if (i == 0)
            {
                go.GetComponent<Selectable>().Select();
            }
        }
    }
}
