/*
 * Watches the room's player count and, whenever it differs from the last value seen, pushes the
 * local player's state again so a newcomer catches up. It resets the dummy witch's HP and synced
 * weapon to -1, then resends the battle-royale state, the car dummy's score and the ware event,
 * each only when its reference is set.
 */
using UnityEngine;
using Photon.Pun;

namespace pelberia
{
    public class LateArrivals : MonoBehaviourPunCallbacks
    {
        public CTFMode CTF;
        public BRMode BrMode;
        public int PlayerCount;
        public WitchMovement LocalWitchMove;
        public Racecar LocalCar;
        public WareControl WareCont;

        void Update()
        {
            if (!PhotonNetwork.InRoom)
                return;

            // PlayerCount starts at 0 unless set in the inspector, so this also runs on the first
            // frame in a room; a player leaving changes the count and triggers it too.
            if (PlayerCount != PhotonNetwork.CurrentRoom.PlayerCount)
            {
                PlayerCount = PhotonNetwork.CurrentRoom.PlayerCount;
                var dums = GameObject.FindWithTag("Dummies").GetComponentsInChildren<DummyWitch>();
                foreach (var d in dums)
                {
                }

                if (LocalWitchMove != null)
                {
                    if (LocalWitchMove.DummyWitch != null)
                        LocalWitchMove.DummyWitch.DummyHp = -1;
                }

                if (LocalWitchMove != null)
                    LocalWitchMove.Weap.SyncedWeapon = -1; //so new player doesnt have laser unexpectedly

                if (BrMode != null)
                {
                    BrMode.SyncCurrentState();
                }

                if(LocalCar != null)
                {
                    if (LocalCar.Dummy != null)
                        LocalCar.Dummy.SyncScore();
                }

                if(WareCont != null)
                    WareCont.SyncEvent();
            }
        }
    }
}
