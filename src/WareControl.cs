/*
 * Drives a networked series of events over Photon. Only the master client advances the Wait, Event
 * and Stats states on timers, broadcasting each change by RPC and applying it locally. Every
 * client runs its own countdown per event, which the master aligns with a time sync. The master
 * accepts the first reported finish and broadcasts it, which starts a 15 s closing clock. Stats
 * then awards falling points to finishers, and SomeoneWon ends the cycle in the Winner state.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.UI;
using Rewired;
using System.Linq;

public class WareControl : MonoBehaviour
{
    public PhotonView PV;
    public State CurrentState;
    public Text EventWinnerText, ClockText, WinnerText;
    public WareStats Stats;
    public GameObject[] Events;
    /// <summary>
    /// Starts at -1 so the first StartEvent's increment picks event 0.
    /// </summary>
    private int selectedEvent = -1;
    /// <summary>
    /// Negative start delays the first event: Wait needs stateTimer above 2, so from -2 it takes
    /// about 4 s.
    /// </summary>
    private float stateTimer = -2f;
    private WareEvent currentEvent;
    public float EventTimer;
    private float clockTimer;
    private float finishTime;
    private bool someoneFinishedEvent = false;
    private bool countdownFinished = false;
    private bool timeSynced = false;
    private string winnerString = "";
    public bool WinnerWait = false;
    public Racecar LocalCar;
    public GameObject WinnerPillar;
    public GameObject GoFX;

    /// <summary>
    /// Holds the spawned win-cube instance so the next RPCStartEvent can destroy it.
    /// </summary>
    private GameObject WinnerCubesPrefab;
    public GameObject WinCubePrefab;

    public AudioSource TickSound;

    public enum State
    {
        Wait,
        Event,
        Stats,
        Winner
    }

    /// <summary>
    /// When not -1, every StartEvent forces this event index.
    /// </summary>
    public int TestEvent = -1;

    public PlayerStarts Starts;
    public MapBuilder MapBuilder;
    SpeedRunLogger logger;
    private void Start()
    {
        WinnerPillar.SetActive(false);
        logger = GetComponent<SpeedRunLogger>();
    }

    void FixedUpdate()
    {
        // Order matters: state changes come first, so the clock, texts and winner staging see the
        // new state in the same step.
        MasterClientThings();
        EventThings();
        TextThings();
        WinnerThings();
    }

    private void MasterClientThings()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            // There is no Winner case, so the master stops cycling once SomeoneWon has run.
            switch (CurrentState)
            {
                case State.Wait:
                    stateTimer += Time.deltaTime;
                    if (stateTimer > 2f)
                    {
                        StartEvent();
                    }

                    break;
                case State.Event:
                    // stateTimer grows only after a finish, so an event with no finisher never
                    // moves on to Stats.
                    if (someoneFinishedEvent)
                    {
                        stateTimer += Time.deltaTime;
                    }

                    // The 15 s matches the closing clock set in RPCEventReallyFinished;
                    // RPCSyncTime may add the sync delay on top.
                    if (stateTimer > 15f)
                    {
                        ShowStats();
                    }

                    break;
                case State.Stats:
                    stateTimer += Time.deltaTime;
                    if (stateTimer > 2.5f)
                    {
                        StartEvent();
                    }
                    break;

            }
        }
    }

    private void EventThings()
    {
        if (CurrentState != State.Event)
        {
            ClockText.text = "";
            return;
        }

        bool showClock = false;

        // Countdown phase; clockTimer starts at 2 from RPCStartEvent.
        if (countdownFinished == false)
        {
            showClock = true;
            clockTimer -= Time.deltaTime;


            if (!TickSound.isPlaying)
            {
                if (clockTimer < 1f && clockTimer > 0.9f)
                {
                    TickSound.Play();
                }
                if (clockTimer < 0.5f && clockTimer > 0.4f)
                {
                    TickSound.Play();
                }
            }




            // Once per event, at 1.5 s, the master broadcasts its clock so every client trims its
            // countdown by the delivery delay.
            if (clockTimer < 1.5f && timeSynced == false)
            {
                if (PhotonNetwork.IsMasterClient)
                {
                    SyncTime();
                }
            }
            // GO: the local car leaves kinematic mode with a 5 units/s downward push and a boost,
            // and EventTimer starts from 0.
            if (clockTimer < 0f)
            {
                showClock = false;
                clockTimer = 5f;
                countdownFinished = true;
                EventTimer = 0f;
                LocalCar.Rb.isKinematic = false;
                LocalCar.Rb.velocity = Vector3.down * 5f;
                LocalCar.StartBoost();
                Destroy(Instantiate(GoFX, LocalCar.transform.position, LocalCar.transform.rotation), 5f);
                if (currentEvent != null)
                {
                    currentEvent.EventLetters.MyText.text = "";
                }
            }
        }
        else
        {
            // Running phase: EventTimer times the local run. After the first finish the clock
            // shows the 15 s closing count, held at 0 once it runs out.
            EventTimer += Time.deltaTime;
            if (someoneFinishedEvent)
            {
                showClock = true;
                clockTimer -= Time.deltaTime;
                if (clockTimer < 0f)
                {
                    clockTimer = 0f;
                }
            }
        }
        if (showClock)
        {
            ClockText.text = clockTimer.ToString("F3");
        }
        else
        {
            ClockText.text = "";
        }

    }

    public void StartEvent()
    {
        stateTimer = 0f;
        someoneFinishedEvent = false;

        selectedEvent++;
        // Cycles through the events; with 3 events the order is 0, 1, 2, 0.
        if (selectedEvent >= Events.Length)
        {
            selectedEvent = 0;
        }
        if (TestEvent != -1)
        {
            selectedEvent = TestEvent;
        }

        // Others receive the index by RPC, and the master applies it directly rather than waiting
        // for its own RPC.
        PV.RPC("RPCStartEvent", RpcTarget.Others, selectedEvent);
        RPCStartEvent(selectedEvent);

        //Find DummyCars
        var dummies = GameObject.Find("Dummies").GetComponentsInChildren<DummyCar>();

        //Shuffle Starts
        Transform[] tempStarts = Starts.SpawnPoints;
        // It reorders Starts.SpawnPoints itself, since the array is not copied.
        for (int i = tempStarts.Length - 1; i > 0; i--)
        {
            // Fisher–Yates shuffle that swaps each slot with a random one at or below it. Each
            // dummy then takes the spawn point at its own index, so there must be at least as many
            // spawn points as dummies.
            int rnd = Random.Range(0, i + 1);
            var temp = tempStarts[i];

            tempStarts[i] = tempStarts[rnd];
            tempStarts[rnd] = temp;
        }

        //Randomize DummyCars to Starts
        for (int i = 0; i < dummies.Length; i++)
        {
            dummies[i].PV.RPC("Respawn", RpcTarget.Others, (tempStarts[i].position + Vector3.up * 0.5f), tempStarts[i].rotation);
            dummies[i].Respawn(tempStarts[i].position, tempStarts[i].rotation);
        }

        var online = GameObject.FindWithTag("Control").GetComponent<pelberia.Online>();
        online.SyncTimer = 2;
    }

    [PunRPC]
    private void RPCStartEvent(int eventnr)
    {
        // Drops indices outside Events, for example one sent by a client with a different Events
        // array.
        if (eventnr < 0 || eventnr >= Events.Length)
        {
            return;
        }
        selectedEvent = eventnr;
        WinnerPillar.SetActive(false);
        Stats.ShowStats = false;
        stateTimer = 0f;
        CurrentState = State.Event;
        currentEvent = Events[eventnr].GetComponent<WareEvent>();
        currentEvent.StartEvent();
        timeSynced = false;
        countdownFinished = false;
        someoneFinishedEvent = false;
        // Infinity lets the first reported finish time pass the check in RPCFinishCheck.
        finishTime = Mathf.Infinity;
        clockTimer = 2f;
        winnerString = "";
        if(WinnerCubesPrefab != null)
        {
            Destroy(WinnerCubesPrefab);
        }
        // Only the owner of this PhotonView logs the start, so the log gets one line per event
        // rather than one per RPC.
        if(PV.IsMine)
        {
            var name = currentEvent.EventMap.name;
            if (name != "")
            {
                logger.WriteToFile("[START] - " + name, false);
            }
        }
    }

    /// <summary>
    /// Master-only push of the current event to everyone. Receivers already on that index ignore
    /// it. Any other client enters the event straight in the running phase, with countdown and time
    /// sync marked done.
    /// </summary>
    public void SyncEvent()
    {
        if (PhotonNetwork.IsMasterClient == false)
        {
            return;
        }
        PV.RPC("RPCSyncEvent", RpcTarget.All, selectedEvent);
    }

    [PunRPC]
    private void RPCSyncEvent(int eventnr)
    {
        if (selectedEvent == eventnr)
        {
            return;
        }
        if (eventnr < 0 || eventnr >= Events.Length)
        {
            return;
        }
        Stats.ShowStats = false;
        selectedEvent = eventnr;
        CurrentState = State.Event;
        currentEvent = Events[selectedEvent].GetComponent<WareEvent>();
        currentEvent.StartEvent();
        timeSynced = true;
        countdownFinished = true;
        someoneFinishedEvent = false;
        finishTime = Mathf.Infinity;
        winnerString = "";
    }

    private void ShowStats()
    {
        stateTimer = 0f;
        // Broadcast first, then apply locally, the same pattern as StartEvent.
        PV.RPC("RPCShowStats", RpcTarget.Others);
        RPCShowStats();
    }

    [PunRPC]
    private void RPCShowStats()
    {
        stateTimer = 0f;
        Camera.main.transform.GetComponent<CameraTransition>().StartTransition(false);
        Stats.StatMess.SetActive(true);
        Stats.ShowStats = true;
        CurrentState = State.Stats;
        winnerString = "";
        // Includes inactive dummies. A score of 9999 marks a dummy with no finish, so it gets no
        // points.
        var dummies = GameObject.Find("Dummies").GetComponentsInChildren<DummyCar>(true);
        List<DummyCar> finishers = new List<DummyCar>();
        for (int i = 0; i < dummies.Length; i++)
        {
            var dum = dummies[i];
            if (dummies[i].Score != 9999f)
            {
                var score = dummies[i].Score;
                finishers.Add(dummies[i]);
            }
        }
        // The lowest score ranks first and earns 10 points; each later rank earns 0.8 of the one
        // before: 10, 8, 6.4, 5.12.
        finishers = finishers.OrderBy(w => w.Score).ToList();
        float points = 10f;
        foreach (var t in finishers)
        {
            t.NewWarePoints = points;
            t.WarePoints = t.WarePoints + points;
            points = points * 0.8f;
        }
    }

    public void EventFinished(string name, float time)
    {
        // The master checks directly. Other clients send to All, but RPCFinishCheck returns at
        // once on non-master clients, so only the master acts on it.
        if (PhotonNetwork.IsMasterClient)
        {
            RPCFinishCheck(name, time);
        }
        else
        {
            PV.RPC("RPCFinishCheck", RpcTarget.All, name, time);
        }

        if(PV.IsMine)
        {
            var n = currentEvent.EventMap.name;
            if (n != "")
            {
                logger.WriteToFile("[FINISH] - " + n + " - " + time.ToString("F3"), false);
            }
        }
        
    }

    [PunRPC]
    private void RPCFinishCheck(string name, float time)
    {
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }

        // Only the first accepted report counts. Once someoneFinishedEvent is set, every later
        // report is ignored, including a faster one.
        if (someoneFinishedEvent || (time > finishTime))
        {
            return;
        }

        finishTime = time;
        PV.RPC("RPCEventReallyFinished", RpcTarget.Others, name);
        // After the winner broadcast, SyncTime trims each client's 15 s closing clock by its
        // delivery delay.
        RPCEventReallyFinished(name);
        SyncTime();
    }

    [PunRPC]
    private void RPCEventReallyFinished(string name)
    {
        someoneFinishedEvent = true;
        winnerString = name;
        clockTimer = 15f;
    }
    private void SyncTime()
    {
        timeSynced = true;

        var oldtime = pelberia.Online.Things.CurrentTime;

        PV.RPC("RPCSyncTime", RpcTarget.All, oldtime);
    }

    [PunRPC]
    private void RPCSyncTime(float synctime)
    {
        // The delay is the receiver's Online.Things.CurrentTime minus the sender's. It is clamped
        // at 0 so a clock that lags cannot add time. Example: sent at 100.00 and received at
        // 100.08 takes 0.08 s off clockTimer. On the sender itself the gap is about 0.
        var diff = (pelberia.Online.Things.CurrentTime - synctime);

        if (diff < 0f)
        {
            diff = 0f;
        }

        clockTimer -= diff;
        stateTimer += diff;
    }

    public void SomeoneWon(string winrname)
    {
        // Ignored once the Winner state is reached, so a second claim cannot restart the staging.
        if (CurrentState == State.Winner)
        {
            return;
        }
        PV.RPC("RPCSomeoneWon", RpcTarget.Others, winrname);
        RPCSomeoneWon(winrname);
    }

    [PunRPC]
    private void RPCSomeoneWon(string wnr)
    {
        Destroy(Instantiate(GoFX, Camera.main.transform.parent.position, Camera.main.transform.parent.rotation), 5f);
        WinnerWait = true;
        winnerString = wnr;
        CurrentState = State.Winner;
        // Zeroing stateTimer and setting WinnerWait gives WinnerThings its 1 s delay before
        // staging.
        stateTimer = 0;
        MapBuilder.DeleteMapHolder();
    }

    private void WinnerThings()
    {
        if (CurrentState != State.Winner || WinnerWait == false)
        {
            return;
        }

        stateTimer += Time.deltaTime;
        // Runs once, because clearing WinnerWait makes later calls return at the top.
        if (stateTimer > 1)
        {
            WinnerWait = false;
            EventWinnerText.text = "";
            WinnerText.text = "Can " + winnerString + " park the Perfect Park?!";
            Stats.ShowStats = false;
            WinnerPillar.SetActive(true);
            LocalCar.Rb.velocity *= 0;
            LocalCar.Rb.angularVelocity *= 0;
            Destroy(Instantiate(GoFX, LocalCar.transform.position, LocalCar.transform.rotation), 5f);

            //Remove WarePoints
            if (LocalCar.Dummy != null)
            {
                LocalCar.Dummy.WarePoints = 0;
                LocalCar.Dummy.NewWarePoints = 0;
            }


            //Move LocalCAr
            if (LocalCar.WinnerCar == false)
            {
                // Cars that did not win land around the pillar. Example: a pillar at (0, 10, 0)
                // gives about (-40, 11, 80), spread within 20 units horizontally, with y forced to
                // 1 above the pillar and yaw 180.
                Vector3 pos = WinnerPillar.transform.position;
                pos += Vector3.left * 40f;
                pos += Vector3.forward * 80f;
                pos += Random.insideUnitSphere * 20f;
                pos.y = WinnerPillar.transform.position.y + 1f;
                LocalCar.transform.position = pos;
                LocalCar.transform.rotation = Quaternion.Euler(0, 180, 0);
            }
            else
            {
                LocalCar.transform.position = WinnerPillar.transform.position;
                LocalCar.transform.rotation = WinnerPillar.transform.rotation;
            }


            //Camera
            Camera.main.transform.GetComponent<CameraTransition>().StartTransition(true);
            Destroy(Instantiate(GoFX, LocalCar.transform.position, LocalCar.transform.rotation), 5f);

            WinnerCubesPrefab = Instantiate(WinCubePrefab, WinnerPillar.transform.position, WinnerPillar.transform.rotation);

        }
    }

    private void TextThings()
    {
        // Stops once the winner is staged, so the WinnerText set in WinnerThings is not wiped; in
        // every other state WinnerText is cleared each step.
        if (CurrentState == State.Winner && WinnerWait == false)
        {
            return;
        }
        // The banner is the current winner name repeated back to back.
        EventWinnerText.text = winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString + winnerString;
        WinnerText.text = "";
    }
}
