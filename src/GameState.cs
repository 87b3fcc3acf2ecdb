/*
 * Switches the scene between House and DemonStreak by toggling object groups, cursor locking, the
 * network connection, chat and the player list. Start enters House. Entering DemonStreak connects
 * with "DEMONSTREAK" and respawns the local player at a random spawn point, while entering House
 * disconnects and resets the region picker to 0.
 */
using pelberia;
using UnityEngine;
using UnityEngine.UI;

public class GameState : MonoBehaviour
{
    public enum State { House, DemonStreak }
    public State CurrentState;
    public GameObject HouseThings;
    public GameObject DemonStreakThings;

    public ConnectThings Connect;
    public PlayersInRoomList PlayerList;
    public RoomChat Chat;
    public RegionPicker Picker;
    public MouseLock Lock;
    public DemonHealth LocalHealth;
    public Selectable SelectThis;
    public Transform LocalWitch;

    void Start()
    {
        StartHouse();
    }

    private void Update(){
    }

    public void ChangeState(State newState)
    {
        // The full setup runs on every call, even when the state is unchanged.
        CurrentState = newState;
        switch (CurrentState)
        {
            case State.House: 
            //reset things
            Lock.UnLockMouse();
            DemonStreakThings.SetActive(false);
            HouseThings.SetActive(true);
            Connect.Active = false;
            Connect.Disconnect();
            Connect.ConnectInUpdate = false;
            Chat.IsVisible = false;
            PlayerList.ShowList = false;
            // Gives SelectThis UI focus when returning to House.
            SelectThis.Select();
            Picker.Change(0);
            break;
            case State.DemonStreak:
            GameControl.control.CloseSparklingMenu();
            Lock.LockMouse();
            HouseThings.SetActive(false);
            DemonStreakThings.SetActive(true);
            Connect.Active = true;
            Connect.Connect("DEMONSTREAK");
            Connect.ConnectInUpdate = true;
            Chat.IsVisible = true;
            PlayerList.ShowList = true;
            LocalHealth.Respawn(Vector3.zero, Quaternion.identity);
            break;
        }
    }

    public void StartHouse()
    {
        ChangeState(State.House);
    }

    public void StartDemonStreak()
    {
        ChangeState(State.DemonStreak);
    }
}
