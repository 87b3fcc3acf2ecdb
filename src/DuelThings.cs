/*
 * Runs a networked two-player duel. StartDuelThings connects to the "duel" level, swaps the base
 * map for the duel map and can lift the player and camera. While Active, Update moves from Wait to
 * Duel: once a second player is in, the master client closes the room and runs RPCStartDuel on
 * every client, which places each witch at a spawn point and starts a three-second countdown.
 * After that the master wins when the room drops below two players, a client loses when its witch
 * dies, and EndDuelThings returns the player to BackToBasePoint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using boatbuds;
using Photon.Pun;
using pelberia;
using UnityEngine;
using UnityEngine.UI;

public class DuelThings : MonoBehaviour
{
    public enum State
    {
        Wait,
        Duel,
        Win
    }

    public PhotonView PV;
    public bool Active;
    public State CurrentState;
    bool duelStarted;
    float waitTimer;

    public Text StateText;
    public WitchMovement LocalWitchMove;
    public WitchHealth LocalWitchHealth;
    public Transform[] SpawnPoints;
    public Transform BackToBasePoint;
    public ConnectThings Connect;
    public ShrinkingCubes ShrinkCubes;
    public GameObject BaseMap;
    public GameObject DuelMap;
    public AudioSource SpaceBGM;
    public AudioSource DuelBGM;

    private void Start()
    {
        BaseMap.SetActive(true);
        DuelMap.SetActive(false);
    }

    public void StartDuelThings(bool moveplayer)
    {
        Connect.Active = true;
        Connect.ConnectInUpdate = false;
        Connect.Connect("duel");
        Active = true;

        BaseMap.SetActive(false);
        DuelMap.SetActive(true);
        DuelMap.transform.position = transform.position;
        // A master left alone for 10 to 30 seconds reconnects to look for another room; see
        // Waiting.
        aloneRejoinTimer = UnityEngine.Random.Range(10f,30f);

        if (moveplayer)
        {
            // The camera is moved by the same 30 units as the witch, and clearing LockOnTarget
            // stops it following an earlier target.
            LocalWitchMove.transform.position += Vector3.up * 30;
            BudCamera cam = Camera.main.transform.GetComponentInParent<BudCamera>();
            cam.LockOnTarget = null;
            cam.transform.position += Vector3.up * 30;

            ClearArrows();
        }
    }

    float aloneRejoinTimer;

    private void Update()
    {
        // Once inactive the state falls back to Wait, so the next StartDuelThings begins from the
        // waiting stage.
        if (Active == false)
        {
            StateText.text = "";
            CurrentState = State.Wait;
            return;
        }

        switch (CurrentState)
        {
            case State.Wait:
                Waiting();
                break;
            case State.Duel:
                Dueling();
                break;
        }

        // Checked in every state while active, so a death during the countdown also counts as a
        // loss.
        if (LocalWitchHealth.Dead)
            YouLost();
    }

    private void Waiting()
    {
        StateText.text = "CONNECTING";

        if (PhotonNetwork.InRoom == false)
            return;

        StateText.text = "WAITING";

        // Only the master client counts the alone timer and decides when the duel starts.
        if (PhotonNetwork.IsMasterClient == false)
            return;

        aloneRejoinTimer -= Time.deltaTime;
        if (aloneRejoinTimer < 0)
        {
            // Connect skips the level it is already in, so the level is forgotten to leave this room.
            Connect.LevelName = "";
            StartDuelThings(false);
            return;
        }

        if (PhotonNetwork.CurrentRoom.PlayerCount > 1)
        {
               // Closing the room keeps further players out; RPCStartDuel runs by RPC on the
               // others and directly here, so both sides enter Duel.
               PhotonNetwork.CurrentRoom.IsOpen = false;
            PV.RPC(nameof(RPCStartDuel), RpcTarget.Others);
            RPCStartDuel();
        }
    }

    [PunRPC]
    void RPCStartDuel()
    {
        SpaceBGM.Stop();
        DuelBGM.Play();
        duelStarted = false;
        CurrentState = State.Duel;
        LocalWitchMove.Rb.isKinematic = true;
        waitTimer = 3;

        // The master takes spawn point 0 and the other client point 1, so SpawnPoints needs at
        // least two entries.
        if (PhotonNetwork.IsMasterClient)
            LocalWitchMove.transform.position = SpawnPoints[0].position;
        else
            LocalWitchMove.transform.position = SpawnPoints[1].position;

        StateText.text = "GET READY";
    }

    private void Dueling()
    {
        waitTimer -= Time.deltaTime;
        // duelStarted makes this setup run once, on the first frame after the three-second
        // countdown ends.
        if (waitTimer < 0 && duelStarted == false)
        {
            // Deactivating and reactivating the map fires OnDisable and then OnEnable on its
            // components.
            DuelMap.SetActive(false);
            LocalWitchMove.Weap.SyncedWeapon = -1;
            duelStarted = true;
            StateText.text = "";
            LocalWitchMove.Rb.isKinematic = false;
            LocalWitchHealth.ResetNoMove();
            DuelMap.SetActive(true);
            if (PhotonNetwork.IsMasterClient)
                ShrinkCubes.StartCubes();
        }

        if (PhotonNetwork.IsMasterClient == false)
            return;

        // With fewer than two players the opponent has left, so the master wins.
        if (PhotonNetwork.CurrentRoom.PlayerCount < 2)
            YouWon();
    }

    private void YouWon()
    {
        StateText.text = "WINNER";
        // The coroutine field is non-null while an end sequence runs, so calls on later frames
        // only update the text.
        if (coroutine != null)
            return;

        coroutine = EndDuelThings();
        StartCoroutine(coroutine);
    }

    private void YouLost()
    {
        StateText.text = "LOSS";
        if (coroutine != null)
            return;

        coroutine = EndDuelThings();
        StartCoroutine(coroutine);
    }

    IEnumerator coroutine;

    private IEnumerator EndDuelThings()
    {
        // A realtime wait, so the two seconds pass regardless of Time.timeScale.
        yield return new WaitForSecondsRealtime(2f);
        LocalWitchHealth.ResetNoMove();
        BaseMap.SetActive(true);
        DuelMap.SetActive(false);
        ShrinkCubes.StopCubes();
        Connect.Disconnect();
        // With Active false, Update clears the text and resets the state to Wait on the next
        // frame.
        Active = false;
        waitTimer = 2;
        LocalWitchMove.transform.position = BackToBasePoint.position;

        LocalWitchMove.Rb.isKinematic = false;
        // Impulses launch the witch 800 up and 100 back from the base point.
        LocalWitchMove.Rb.AddForce(Vector3.up * 800f, ForceMode.Impulse);
        LocalWitchMove.Rb.AddForce(Vector3.back * 100f, ForceMode.Impulse);
        LocalWitchMove.Butting = false;
        LocalWitchMove.ButtUp = false;
        LocalWitchMove.RotTarget = transform.rotation;
        BudCamera cam = Camera.main.transform.GetComponentInParent<BudCamera>();
        cam.LockOnTarget = null;
        cam.transform.position = BackToBasePoint.position;
        // Cleared so a later duel can run its own end sequence.
        coroutine = null;

        ClearArrows();
        SpaceBGM.Play();
        DuelBGM.Stop();
    }

    void ClearArrows()
    {
        // Destroys every Arrow under the object tagged TempDad; that object must exist for the
        // lookup to work.
        Arrow[] arrows = GameObject.FindWithTag("TempDad").GetComponentsInChildren<Arrow>();

        foreach (Arrow arrow in arrows)
        {
            Destroy(arrow.gameObject);
        }
    }
}
