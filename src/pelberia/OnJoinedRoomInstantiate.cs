/*
 * Spawns the local player's networked copy once per joined room and wires it to the local player's
 * objects. While enabled it is registered for Photon callbacks. OnJoinedRoom arms canSpawn, and
 * Update, once more than 0.1 s has passed in the room, instantiates PrefabToInstantiate through
 * Photon. It then gives whichever of DummyCar, OnlineDummy, DummyWitch, FlagHolder and Team the
 * copy carries the matching local references, and writes the copy back into those local objects.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

namespace pelberia
{
    public class OnJoinedRoomInstantiate : MonoBehaviour, IConnectionCallbacks, IMatchmakingCallbacks, ILobbyCallbacks
    {
        public GameObject PrefabToInstantiate;
        public bool canSpawn;
        float timer;
        public Rigidbody2D LocalRb2d;
        public Rigidbody LocalRb;
        public Racecar LocalCar;
        public Lander LocalLander;
        public WitchMovement LocalWitchMovement;
        public CarriageCannon LocalCannon;
        public DemonHealth LocalHealth;
        public Transform LocalHoldingPoint;

        void Start()
        {
        }

        public virtual void OnEnable()
        {
            // Registration is what makes OnJoinedRoom get called; OnDisable removes it so a
            // disabled or destroyed object receives no callbacks.
            PhotonNetwork.AddCallbackTarget(this);
        }

        public virtual void OnDisable()
        {
            PhotonNetwork.RemoveCallbackTarget(this);
        }

        public void OnJoinedRoom()
        {
            // Only arms the spawn; the instantiate itself happens in Update after a short delay.
            canSpawn = true;
        }

        public void OnConnected()
        {
        }

        void Update()
        {
            if (!canSpawn || !PhotonNetwork.InRoom)
                return;

            // The timer runs only while armed and in a room and is reset on spawn, so each join
            // waits a little over 0.1 s before spawning.
            timer += Time.deltaTime;

            if (timer > 0.1f)
            {
                timer = 0;
                // Disarming here means exactly one copy is spawned per join.
                canSpawn = false;

                Vector3 randomPos = Random.insideUnitSphere * 2;
                // Spawn point is 100 units below the origin plus a random offset of up to 2 units,
                // using this object's rotation.
                Vector3 pos = new Vector3(0, -100, 0);
                Quaternion rot = transform.rotation;

                // Photon looks the prefab up by name, so it must be loadable under
                // PrefabToInstantiate's name; the returned object is the instance owned by this
                // client, in interest group 0.
                var newScorpio = PhotonNetwork.Instantiate(PrefabToInstantiate.name, pos + randomPos, rot, 0);

                // Hand the copy the local player it mirrors, whichever kind the prefab is.
                var da = newScorpio.GetComponent<DummyCar>();
                if (da != null)
                {
                    da.LocalRb = LocalRb;
                    da.LocalCar = LocalCar;
                    // LocalCar must be assigned whenever the prefab carries a DummyCar, because it
                    // is written to here.
                    LocalCar.Dummy = da;
                }
                var od = newScorpio.GetComponent<OnlineDummy>();
                if (od != null)
                {
                    od.LocalPlayerRb = LocalRb;
                    od.LocalHealth = LocalHealth;
                    od.MyHealth.LocalHealth = LocalHealth;
                    // LocalHealth must be set for an OnlineDummy prefab. It receives the copy's
                    // PhotonView and the copy as both its local and parent dummy.
                    LocalHealth.PV = od.PV;
                    LocalHealth.LocalDummy = od;
                    LocalHealth.ParentDummy = od;
                    if (LocalCannon != null)
                    {
                        LocalCannon.Dummy = od;
                        // Shots go through the copy's remote cannon, which plays them on the other clients.
                        LocalCannon.photonView = od.NotLocalThings.GetComponentInChildren<CarriageCannon>(true).GetComponent<PhotonView>();
                    }
                }
                var dw = newScorpio.GetComponent<DummyWitch>();
                if (dw != null)
                {
                    dw.LocalWitchRb = LocalRb;
                    // LocalWitchMovement must be set for a DummyWitch prefab; LateArrivals later
                    // reads this link to reset the copy's HP.
                    LocalWitchMovement.DummyWitch = dw;
                }
                var holder = newScorpio.GetComponent<FlagHolder>();
                // Each FlagHolder link is made only when its local reference is set.
                if (holder != null && LocalHoldingPoint != null)
                    holder.FlagHoldingPoint = LocalHoldingPoint;
                if (holder != null && LocalHealth != null)
                    LocalHealth.LocalHolder = holder;
                var team = newScorpio.GetComponent<Team>();
                if (team != null)
                    team.LocalHealth = LocalHealth;
            }
        }



        /// <summary>
        /// These empty members only complete the three Photon callback interfaces; OnJoinedRoom is
        /// the only callback that acts.
        /// </summary>
        public void OnCustomAuthenticationResponse(Dictionary<string, object> data)
        {
        }

        public void OnCustomAuthenticationFailed(string debugMessage)
        {
        }

        public void OnConnectedToMaster()
        {
        }

        public void OnDisconnected(DisconnectCause cause)
        {
        }

        public void OnRegionListReceived(RegionHandler regionHandler)
        {
        }

        public void OnRoomListUpdate(List<RoomInfo> roomList)
        {
        }

        public void OnFriendListUpdate(List<FriendInfo> friendList)
        {
        }

        public void OnJoinedLobby()
        {
        }

        public void OnLeftLobby()
        {
        }

        public void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> lobbyStatistics)
        {
        }

        public void OnCreatedRoom()
        {
        }

        public void OnCreateRoomFailed(short returnCode, string message)
        {
        }

        public void OnJoinRoomFailed(short returnCode, string message)
        {
        }

        public void OnJoinRandomFailed(short returnCode, string message)
        {
        }

        public void OnLeftRoom()
        {
        }
    }
}
