/*
 * Runs a Santa rocket round as a state machine shared over Photon. Wait opens the lid until the
 * witch steps close, Fly carries her along an arched path for 16 seconds to the current target,
 * and Deliver parks there for about 67 seconds before flying on to the next target. Only the
 * master client decides transitions: ChangeState broadcasts the new state, the target and a send
 * time, and every client switches after the same half-second delay minus latency. RPCWinner can
 * interrupt any state to show a winner's name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using Photon.Realtime;
using Rewired;
using static pelberia.Online;
using boatbuds;

public class SantaRocket : MonoBehaviour
{
    public enum State {
        Wait,
        Fly,
        Deliver,
        Winner
    }
    public State CurrentState;
    private State changeToState;
    public PhotonView PV;
    public Transform RocketLid;
    public Transform OpenLid;
    public Transform CloseLid;
    public Transform Spinny;
    public float ClockTimer;
    public float ExtraTimer;
    public Transform[] FlyTargets;
    public int CurrentTarget;
    private float flyTime = 16f;
    public WitchMovement WitchMove;
    public BudCamera BudCam;
    public ParticleSystem FirePart;
    private float changeDelay;
    private bool changing;
    private string winnerString = "";
    private float winAmount;
    public Text ClockText;
    public Text WinnerText;
    public Text DeliveryText;
    private Vector3 startPos;
    private IEnumerator coroutine;
    private bool Moving;
    private DeliveryScoreboard deviScore;
    private Vector3 lastPos;
    private Vector3 currentPos;
    private Vector3 moveDir;
    public int DeliveryCount;
    public YoutubeDownloader Youtube;
    public GameObject LaunchFX;
    private void Awake() {
        startPos = transform.position;
        deviScore = GetComponent<DeliveryScoreboard>();
    }
    private void Start() {
        ClockTimer = 2f;
        var fireEmission = FirePart.emission;
        fireEmission.enabled = false;
    }
    private void Update() {
        // Outside a room nothing runs, not even the clock text.
        if (!PhotonNetwork.InRoom) {
            return;
        }
        ClockThings();
        ChangeThings();
        WinnerStringMess();
        // While a change is pending, the clock and the state handlers pause, but the text updates
        // above keep running.
        if (changing) {
            return;
        }
        ClockTimer -= Time.deltaTime;
        ClockTimer = Mathf.Max(ClockTimer, 0f);
        switch (CurrentState) {
            case State.Wait:
                Waiting();
                break;
            case State.Fly:
                Flying();
                break;
            case State.Deliver:
                Delivering();
                break;
            case State.Winner:
                Winnering();
                break;
        }
    }

    private void ClockThings() {
        string timstr = ClockTimer.ToString("F2");
        // Pads to two digits before the decimal point, so 5.3 reads "05.30"; only the Deliver
        // state shows the clock.
        if (ClockTimer < 10) {
            timstr = "0" + timstr;
        }
        if (CurrentState == State.Wait || CurrentState == State.Winner || CurrentState == State.Fly) {
            timstr = "";
        }
        ClockText.text = timstr;
    }
    /// <summary>
    /// Applies only on this client; nothing is sent to the others.
    /// </summary>
    public void Reset() {
        if (coroutine != null) {
            StopCoroutine(coroutine);
        }
        CurrentState = State.Wait;
        transform.position = startPos;
        transform.rotation = Quaternion.Euler(0f,0f,0f);
        changing = false;
        ClockTimer = 2f;
        BudCam.Rocketing = false;
        BudCam.SideScrolling = false;
        deviScore.ResetScore();
    }
    private void Waiting() {
        float step = 1f - Mathf.Exp(-5f * Time.deltaTime);
        RocketLid.localRotation = Quaternion.Lerp(RocketLid.localRotation, OpenLid.localRotation, step);
        if (!PhotonNetwork.IsMasterClient) {
            return;
        }
        float dist = Vector3.Distance(transform.position, WitchMove.transform.position);
        // The starting clock of 2 s keeps the rocket waiting at least that long, and the witch
        // must also be within 2.25 units.
        if (ClockTimer <= 0f && dist < 2.25f) {
            ChangeState(State.Fly);
        }
    }
    /// <summary>
    /// Runs on every client once ChangeThings applies the Fly state, so CurrentTarget already holds
    /// the target sent in the RPC when Move reads it.
    /// </summary>
    private void StartFly() {
        GameObject fx = Instantiate(LaunchFX, transform.position, transform.rotation);
        Destroy(fx, 5f);
        ClockTimer = flyTime;
        WitchMove.Rb.isKinematic = true;
        WitchMove.Hook.UnHook();
        BudCam.Rocketing = true;
        BudCam.SideScrolling = false;
        var fireEmission = FirePart.emission;
        fireEmission.enabled = true;
        DummyWitch[] dummies = GameObject.FindWithTag("Dummies").GetComponentsInChildren<DummyWitch>();
        foreach (var item in dummies) {
            item.Hidden = true;
        }
        deviScore.ResetScore();
        if (coroutine != null) {
            StopCoroutine(coroutine);
        }
        coroutine = Move();
        StartCoroutine(coroutine);
    }
    private void Flying() {
        float step = 1f - Mathf.Exp(-5f * Time.deltaTime);
        RocketLid.localRotation = Quaternion.Lerp(RocketLid.localRotation, CloseLid.localRotation, step);
        WitchMove.transform.position = transform.position + transform.up * 2f;
        winnerString = "";
        Vector3 targetPos = FlyTargets[CurrentTarget].position;
        Quaternion targetRot = FlyTargets[CurrentTarget].rotation;
        // Far from the target, the rocket faces backward along its last-frame motion, and the -90
        // degree pitch then points its up axis along its travel. Within 120 units it eases toward
        // the target's rotation instead.
        if (Vector3.Distance(transform.position, targetPos) > 120f) {
            currentPos = transform.position;
            moveDir = lastPos - currentPos;
            lastPos = transform.position;
            targetRot = Quaternion.LookRotation(moveDir, Vector3.up);
            targetRot *= Quaternion.Euler(-90f, 0f, 0f);
        }
        float turnStep = 1f - Mathf.Exp(-2.5f * Time.deltaTime);
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, turnStep);
        Spinny.Rotate(Vector3.up * 400f * Time.deltaTime, Space.Self);
        // Delivery text from the last stop clears once less than a quarter of the flight, 4 s,
        // remains.
        if (ClockTimer < flyTime * 0.25f) {
            DeliveryText.text = "";
        }
        if (!PhotonNetwork.IsMasterClient) {
            return;
        }
        if (ClockTimer <= 0f) {
            ChangeState(State.Deliver);
        }
    }
    private void StartDeliver() {
        DeliveryCount = 0;
        ClockTimer = 66.99f;
        Vector3 witchpos = transform.position + transform.up * 2f;
        // Normalising and then zeroing y leaves a horizontal offset of at most one unit; each
        // client rolls its own offset.
        Vector3 randomOffset = Random.insideUnitSphere.normalized * 1f;
        randomOffset.y = 0f;
        WitchMove.transform.position = witchpos + randomOffset;
        WitchMove.XmasPresent.SetActive(true);
        DummyWitch[] dummies = GameObject.FindWithTag("Dummies").GetComponentsInChildren<DummyWitch>();
        foreach (var item in dummies) {
            item.Hidden = false;
            item.EndHookLocal();
            item.XmasPresentToggle(true);
        }
        WitchMove.Rb.isKinematic = false;
        BudCam.Rocketing = false;
        BudCam.SideScrolling = false;
        var fireEmission = FirePart.emission;
        fireEmission.enabled = false;
    }
    private void Delivering() {
        Vector3 targetPos = FlyTargets[CurrentTarget].position;
        Quaternion targetRot = FlyTargets[CurrentTarget].rotation;
        float step = 1f - Mathf.Exp(-5f * Time.deltaTime);
        RocketLid.localRotation = Quaternion.Lerp(RocketLid.localRotation, OpenLid.localRotation, step);
        Spinny.rotation = Quaternion.Lerp(Spinny.rotation, Quaternion.Euler(0f,270f,0f), step);
        float settleStep = 1f - Mathf.Exp(-3f * Time.deltaTime);
        transform.position = Vector3.Lerp(transform.position, targetPos, settleStep);
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, settleStep);
        winnerString = "";
        if (!PhotonNetwork.IsMasterClient) {
            return;
        }
        if (ClockTimer <= 0f) {
            // Going back to Fly from Deliver makes ChangeState advance the target.
            ChangeState(State.Fly);
        }
    }
    public void ChangeState(State newState) {
        // Repeat calls are ignored while a change is pending.
        if (changing) {
            return;
        }
        changing = true;
        ClockTimer = 0f;
        float now = Things.CurrentTime;
        int nextTarget = CurrentTarget;
        // The target advances only when leaving Deliver; with three targets, leaving Deliver at
        // index 2 wraps around to 0.
        if (CurrentState == State.Deliver) {
            nextTarget += 1;
        }
        if (nextTarget >= FlyTargets.Length) {
            nextTarget = 0;
        }
        PV.RPC("RPCChangeState", RpcTarget.Others, newState, nextTarget, now);
        // The sender applies the same RPC locally after broadcasting it to the others, so it takes
        // the same path as every receiver.
        RPCChangeState(newState, nextTarget, now);
    }
    [PunRPC]
    private void RPCChangeState(State newState, int nr, float time) {
        changeToState = newState;
        // A negative clock difference counts as no delay; a message that arrives 0.2 s late waits
        // 0.3 s.
        float timediff = Things.CurrentTime - time;
        if (timediff < 0f) {
            timediff = 0f;
        }
        CurrentTarget = nr;
        changeDelay = 0.5f - timediff;
        changing = true;
    }
    private void ChangeThings() {
        if (!changing) {
            return;
        }
        changeDelay -= Time.deltaTime;
        if (changeDelay < 0f) {
            changing = false;
            // Checked before CurrentState is overwritten, so the delivery result shows whenever
            // Deliver ends.
            if (CurrentState == State.Deliver) {
                ShowDeliveryText();
            }
            CurrentState = changeToState;
            // Wait and Winner have no start step.
            switch (CurrentState) {
                case State.Fly:
                    StartFly();
                    break;
                case State.Deliver:
                    StartDeliver();
                    break;
            }
        }
    }
    private void ShowDeliveryText() {
        string deliveryString = "xmas cancelled";
        if (DeliveryCount > 0) {
            deliveryString = "XMAS SAVED! \n GOOD SANTA! \n +" + DeliveryCount.ToString() + " SANTA POINTS!";
        }
        DeliveryText.text = deliveryString;
    }
    private void BackToWait() {

    }
    private void Winnering() {
        if (ClockTimer <= 0f) {
            BackToWait();
        }
    }
    public void Winner(float amt, string winnername) {
        PV.RPC("RPCWinner", RpcTarget.Others, amt, winnername);
        RPCWinner(amt, winnername);
    }
    [PunRPC]
    private void RPCWinner(float amt, string winnername) {
        // An amount lower than the best seen so far is ignored; an equal amount replaces the name.
        if (amt < winAmount) {
            return;
        }
        winAmount = amt;
        Things.LocalChat(amt.ToString("F0"));
        Things.LocalChat(winnername);
        winnerString = winnername;
        // Cancels any pending state change and holds the Winner state on a 5 s clock.
        changing = false;
        ClockTimer = 5f;
        CurrentState = State.Winner;
    }
    private void WinnerStringMess() {
        // Fills the winner text with many copies of the name; the text is empty whenever
        // winnerString is, which Fly and Deliver clear every frame.
        string text = winnerString + winnerString + winnerString + winnerString + winnerString;
        WinnerText.text = text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text + text;
    }
    private IEnumerator Move() {
        Moving = true;
        Vector3 startPoint = transform.position;
        Vector3 endPoint = FlyTargets[CurrentTarget].position;
        // This is a quadratic Bezier whose control point is raised above the midpoint by 0.4 of
        // the distance. The curve peaks halfway to that point, so a 100-unit flight arcs 20 units
        // above the straight line.
        Vector3 centerPoint = (startPoint + endPoint) / 2;
        centerPoint += Vector3.up * Vector3.Distance(startPoint, endPoint) / 2.5f;
        float timeElapsed = 0;
        do {
            timeElapsed += Time.deltaTime;
            float lerpTime = timeElapsed / flyTime;
            // Vector3.Lerp clamps t to the range 0 to 1, so a last frame that overshoots still
            // ends exactly on endPoint.
            transform.position = Vector3.Lerp(Vector3.Lerp(startPoint, centerPoint, lerpTime), Vector3.Lerp(centerPoint, endPoint, lerpTime), lerpTime);
            yield return null;
        } while (timeElapsed < flyTime);
        Moving = false;
    }
}
