/*
 * Drives a networked party loop of Waiting, Table, Game and Winner states. The master client
 * decides when states change through ChangeState. Every client receives the change by RPC, waits
 * out a two-second delay corrected for latency, then runs StartTable or StartMiniGame locally.
 * While a change is pending, the clock and the state handlers pause. Rounds alternate between the
 * betting table and mini-games until a winner is reported; the name is shown for five seconds,
 * then gold is reset and the loop returns to Waiting.
 */
using boatbuds;
using Photon.Pun;
using static pelberia.Online;
using UnityEngine;
using UnityEngine.UI;

public class PartyControl : MonoBehaviour
{
    public enum State
    {
        Waiting,
        Table,
        Game,
        Winner
    }

    public State CurrentState = State.Waiting;
    private State changeToState = State.Waiting;

    public PhotonView PV;
    public TableControl Table;
    public MiniGameControl Game;

    public float ClockTimer;
    public float ExtraTimer;
    public WitchMovement WitchMove;
    private float changeDelay;
    private bool changing;
    public int loadedGame;
    public BudCamera BudCam;
    private float winAmount;
    public Text ClockText;
    public Text WinnerText;
    private string winnerString = "";

    private void Start()
    {
        ClockTimer = 5;
    }

    private void Update()
    {
        if (PhotonNetwork.InRoom == false)
            return;

        ClockThings();
        ChangeThings();
        WinnerStringMess();

        if (changing)
            return;

        // The clock counts down and is clamped at zero; the state handlers compare it with zero to
        // decide when to move on.
        ClockTimer -= Time.deltaTime;
        ClockTimer = Mathf.Max(ClockTimer, 0);

        switch (CurrentState)
        {
            case State.Waiting:
                WaitingThings();
                break;
            case State.Table:
                TableThings();
                break;
            case State.Game:
                GameThings();
                break;
            case State.Winner:
                WinnerThings();
                break;
        }
    }

    private void ClockThings()
    {
        string s = ClockTimer.ToString("F2");
        // Pads one-digit times, so 5.5 shows as 05.50; Waiting and Winner show no clock.
        if (ClockTimer < 10)
        {
            s = "0" + s;
        }

        if (CurrentState == State.Waiting || CurrentState == State.Winner)
        {
            s = "";
        }

        ClockText.text = s;
    }

    private void WaitingThings()
    {
        if (PhotonNetwork.IsMasterClient == false)
            return;

        // Only the master, with at least two players in the room, ends the five-second wait and
        // opens the first table.
        if (PhotonNetwork.CurrentRoom.PlayerCount < 2)
            return;

        if (ClockTimer <= 0)
        {
            ChangeState(State.Table);
        }
    }

    private void TableThings()
    {
        winnerString = "";
        Table.ActiveTableThings();

        // Every client closes betting when the clock runs out. Only the master then waits more
        // than three extra seconds before starting the game, longer than the table's 2.25-second
        // payout sequence.
        if (ClockTimer <= 0)
        {
            Table.CloseBetting();

            if (PhotonNetwork.IsMasterClient == false)
                return;

            ExtraTimer += Time.deltaTime;

            if (ExtraTimer > 3)
            {
                ExtraTimer = 0;

                ChangeState(State.Game);
            }
        }
        else
        {
            // Reset while time remains, so the extra wait starts from zero at each table.
            ExtraTimer = 0;
        }
    }

    private void GameThings()
    {
        winnerString = "";
        Game.ActiveGameThings();

        if (PhotonNetwork.IsMasterClient == false)
            return;
        if (ClockTimer <= 0)
        {
            ChangeState(State.Table);
        }
    }

    private void WinnerThings()
    {
        if (ClockTimer <= 0)
            BackToWait();
    }

    public void ChangeState(State newState)
    {
        // A change already pending takes precedence; later requests are dropped until it
        // completes.
        if (changing)
            return;

        changing = true;
        ClockTimer = 0;

        float time = Things.CurrentTime;
        int nextGame = loadedGame;
        // Leaving a table advances to the next mini-game and wraps to the first: with three games
        // and loadedGame 2, nextGame becomes 3 and then 0.
        if (CurrentState == State.Table)
            nextGame++;
        if (nextGame >= Game.Games.Length)
            nextGame = 0;

        // The master's send time travels with the RPC so that receivers can subtract transit time.
        PV.RPC(nameof(RPCChangeState), RpcTarget.Others, newState, nextGame, time);
        RPCChangeState(newState, nextGame, time);
    }

    [PunRPC]
    void RPCChangeState(State newState, int nr, float time)
    {
        changeToState = newState;
        float latency = Things.CurrentTime - time;
        if (latency < 0)
            latency = 0;

        loadedGame = nr;
        // Subtracts transit time so all clients switch together: sent at 100.0 and received at
        // 100.3, the delay is 1.7 seconds. A negative latency from clock skew counts as zero.
        changeDelay = 2 - latency;
        changing = true;
    }

    public void Winner(float amt, string winnername)
    {
        PV.RPC(nameof(RPCWinner), RpcTarget.Others, amt, winnername);
        RPCWinner(amt, winnername);
    }

    [PunRPC]
    void RPCWinner(float amt, string winnername)
    {
        // Keeps only the largest reported win this round, ignoring smaller later reports;
        // winAmount resets in BackToWait.
        if (amt < winAmount)
            return;
        winAmount = amt;

        Things.LocalChat(amt.ToString("F0"));
        Things.LocalChat(winnername);

        winnerString = winnername;
        // Cancels any pending state change and shows the winner for five seconds.
        changing = false;
        ClockTimer = 5;
        CurrentState = State.Winner;
        BudCam.TableTarget = null;
    }

    private void ChangeThings()
    {
        if (!changing)
            return;

        changeDelay -= Time.deltaTime;

        // The state switches only after the delay; StartTable or StartMiniGame then set the new
        // clock.
        if (changeDelay < 0)
        {
            changing = false;
            CurrentState = changeToState;

            switch (CurrentState)
            {
                case State.Table:
                    StartTable();
                    break;
                case State.Game:
                    StartMiniGame(loadedGame);
                    break;
            }
        }
    }

    private void BackToWait()
    {
        ClockTimer = 5;
        CurrentState = State.Waiting;
        // Every DummyWitch under the object tagged Dummies loses its gold, so the next party
        // starts from zero.
        foreach (DummyWitch dummyWitch in GameObject.FindWithTag("Dummies").GetComponentsInChildren<DummyWitch>())
        {
            dummyWitch.Gold = 0;
        }

        winAmount = 0;
        WitchMove.Rb.isKinematic = false;
        BudCam.TableTarget = null;
        Game.HideGames();
    }

    private void StartTable()
    {
        // The table lasts 22.22 seconds; the witch is stopped and unhooked and the camera is aimed
        // at the table.
        ClockTimer = 22.22f;
        WitchMove.Rb.velocity = Vector3.zero;
        WitchMove.Hook.UnHook();
        MoveDummiesToTable();
        BudCam.TableTarget = Table.TableTarget;
        BudCam.SideScrolling = false;
        Table.StartTable();
        Game.HideGames();
        Game.StartBox.SetActive(true);
    }

    private void MoveDummiesToTable()
    {
        // Only the owner of this PhotonView moves the dummies. Dummy i goes to PlayerPlaces[i], so
        // there must be at least as many places as dummies.
        if (PV.IsMine == false)
            return;

        DummyWitch[] dummies = GameObject.FindWithTag("Dummies").GetComponentsInChildren<DummyWitch>();

        for (int i = 0; i < dummies.Length; i++)
        {
            Vector3 pos = Table.PlayerPlaces[i].position;
            Quaternion rot = Table.PlayerPlaces[i].rotation;
            dummies[i].MoveLocalToPos(pos, rot);
        }
    }

    private void StartMiniGame(int i)
    {
        // Mini-games last 44.44 seconds.
        ClockTimer = 44.44f;
        Game.StartMiniGame(i);
        BudCam.TableTarget = null;
    }

    public void EndMiniGame()
    {
    }

    private void WinnerStringMess()
    {
        // Fills the winner text with many copies of the winner's name; it is blank whenever
        // winnerString is empty, as during Table and Game.
        string s = winnerString + winnerString + winnerString + winnerString + winnerString;
        WinnerText.text = s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s + s;
    }
}
