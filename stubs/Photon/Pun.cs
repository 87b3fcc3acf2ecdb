// Stand-in for Photon PUN 2 (PhotonNetwork, PhotonView, RPCs, callbacks), written for this project from how src/ uses it: one local client, the room driven by Host.Photon*.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Object = UnityEngine.Object;

namespace Photon.Pun {
	/// <summary>
	/// This stub has only three targets, while PUN 2's RpcTarget also has MasterClient and the
	/// buffered targets.
	/// </summary>
	public enum RpcTarget { All, Others, AllViaServer }

	[AttributeUsage(AttributeTargets.Method)]
	public class PunRPC : Attribute { }

	public class ServerSettings {
		public AppSettings AppSettings = new AppSettings();
	}

	public static class SceneManagerHelper {
		public static int ActiveSceneBuildIndex => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
	}

	public class PhotonView : MonoBehaviour {
		internal Player owner;       // null: a scene view, controlled by the master client
		internal GameObject root;    // the object PhotonNetwork.Instantiate made, null for scene views
		public int ViewID { get; set; }
		public Player Owner => owner;
		public bool IsMine => owner == null ? PhotonNetwork.IsMasterClient : owner.IsLocal;
		public void RPC(string methodName, RpcTarget target, params object[] parameters) => PhotonNetwork.Rpc(this, methodName, target, parameters ?? new object[0]);
	}

	public class MonoBehaviourPun : MonoBehaviour {
		public PhotonView photonView => GetComponent<PhotonView>();
	}

	public class MonoBehaviourPunCallbacks : MonoBehaviourPun, IConnectionCallbacks, IMatchmakingCallbacks, IInRoomCallbacks, ILobbyCallbacks {
		public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
		public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);
		public virtual void OnConnected() { }
		public virtual void OnConnectedToMaster() { }
		public virtual void OnDisconnected(DisconnectCause cause) { }
		public virtual void OnRegionListReceived(RegionHandler regionHandler) { }
		public virtual void OnCustomAuthenticationResponse(Dictionary<string, object> data) { }
		public virtual void OnCustomAuthenticationFailed(string debugMessage) { }
		public virtual void OnFriendListUpdate(List<FriendInfo> friendList) { }
		public virtual void OnCreatedRoom() { }
		public virtual void OnCreateRoomFailed(short returnCode, string message) { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnJoinRoomFailed(short returnCode, string message) { }
		public virtual void OnJoinRandomFailed(short returnCode, string message) { }
		public virtual void OnLeftRoom() { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnLeftLobby() { }
		public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
		public virtual void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> lobbyStatistics) { }
		public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
		public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
		public virtual void OnMasterClientSwitched(Player newMasterClient) { }
	}

	public static class PhotonNetwork {
		enum State { Disconnected, Connecting, OnMaster, Joining, Joined }
		const short NoRandomMatch = 32760, RoomExists = 32766;
		const string DefaultRegion = "eu";    // the region the stand-in server picks when FixedRegion is empty

		static State state;
		static bool offline;
		static string region;
		static int lastViewId;
		internal static Player local;
		internal static Room room;
		internal static int ping;
		internal static readonly List<Room> rooms = new List<Room>();   // the server's rooms (not the offline one)
		static readonly List<object> targets = new List<object>();
		static readonly Queue<Action> incoming = new Queue<Action>();   // server answers, dispatched next frame
		internal static readonly List<StandIns.SentRpc> sent = new List<StandIns.SentRpc>();
		internal static readonly List<GameObject> destroyed = new List<GameObject>();

		public static ServerSettings PhotonServerSettings { get; private set; }
		public static string GameVersion { get; set; }
		public static int SendRate { get; set; }
		public static int SerializationRate { get; set; }

		static PhotonNetwork() => Reset();

		internal static void Reset() {
			state = State.Disconnected;
			offline = false;
			region = null;
			lastViewId = 0;
			local = new Player(1, "", true);
			room = null;
			ping = 0;
			rooms.Clear(); targets.Clear(); incoming.Clear(); sent.Clear(); destroyed.Clear();
			PhotonServerSettings = new ServerSettings();
			GameVersion = null;
			SendRate = 30;
			SerializationRate = 10;
		}

		// Runs the server answers that arrived before this frame; answers to calls made meanwhile wait for the next one.
		internal static void Dispatch() {
			for (int n = incoming.Count; n > 0 && incoming.Count > 0; n--) incoming.Dequeue()();
		}
		static void Answer(Action a) {
			if (offline) a();
			else incoming.Enqueue(a);
		}
		internal static void Raise<T>(Action<T> call) {
			foreach (object t in targets.ToArray())
				if (t is T x && !(t is Object o && o == null) && targets.Contains(t)) call(x);
		}
		internal static void Later<T>(Action<T> call) => incoming.Enqueue(() => Raise(call));

		public static void AddCallbackTarget(object target) { if (!targets.Contains(target)) targets.Add(target); }
		public static void RemoveCallbackTarget(object target) => targets.Remove(target);

		public static bool IsConnected => state >= State.OnMaster;
		public static bool InRoom => room != null;
		public static bool IsMasterClient => offline || (room != null && room.master == local);
		public static Room CurrentRoom => room;
		public static string CloudRegion => IsConnected && !offline ? region : null;
		/// <summary>
		/// PUN measures the round trip to the server, while this stub returns whatever the host set
		/// (0 after Reset).
		/// </summary>
		public static int GetPing() => ping;
		public static int CountOfPlayersInRooms => IsConnected && !offline ? rooms.Sum(r => r.PlayerCount) : 0;

		public static bool OfflineMode {
			get => offline;
			set {
				if (value == offline) return;
				if (value && state != State.Disconnected) {
					Debug.LogError("PhotonNetwork.OfflineMode can't be set while connected.");
					return;
				}
				if (!value) { Disconnect(); return; }
				offline = true;
				state = State.OnMaster;
				Raise<IConnectionCallbacks>(c => c.OnConnectedToMaster());
			}
		}

		public static bool ConnectUsingSettings() {
			if (offline) Disconnect();
			if (state != State.Disconnected) {
				Debug.LogWarning("ConnectUsingSettings: the client is already connected or connecting.");
				return false;
			}
			state = State.Connecting;
			string fixedRegion = PhotonServerSettings.AppSettings.FixedRegion;
			// With no fixed region, PUN pings the regions and connects to the best one, while this
			// stub takes DefaultRegion without pinging.
			region = string.IsNullOrEmpty(fixedRegion) ? DefaultRegion : fixedRegion;
			incoming.Enqueue(() => {
				state = State.OnMaster;
				Raise<IConnectionCallbacks>(c => c.OnConnected());
				Raise<IConnectionCallbacks>(c => c.OnConnectedToMaster());
			});
			return true;
		}

		public static void Disconnect() {
			if (state == State.Disconnected) return;
			bool wasOffline = offline, wasInRoom = room != null;
			LeaveRoomNow();
			offline = false;
			state = State.Disconnected;
			incoming.Clear();
			Action raise = () => {
				if (wasInRoom) Raise<IMatchmakingCallbacks>(c => c.OnLeftRoom());
				Raise<IConnectionCallbacks>(c => c.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
			};
			if (wasOffline) raise();
			else incoming.Enqueue(raise);
		}

		// Leaves the room at once: its networked objects are destroyed, the server's room forgets this client.
		static void LeaveRoomNow() {
			if (room == null) return;
			foreach (GameObject go in NetworkObjects(null)) Object.Destroy(go);
			if (rooms.Contains(room)) {
				room.Remove(local);
				if (room.PlayerCount == 0) rooms.Remove(room);
			}
			room = null;
		}

		// Roots of the objects PhotonNetwork.Instantiate made, all of them or those of one owner.
		internal static List<GameObject> NetworkObjects(Player owner) {
			var list = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects())
				foreach (PhotonView v in go.GetComponents<PhotonView>())
					if (v.root != null && (owner == null || v.owner == owner) && !list.Contains(v.root)) list.Add(v.root);
			return list;
		}

		public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers) {
			if (state != State.OnMaster) {
				Debug.LogError("JoinRandomRoom failed: the client is not connected to the master server or is in a room.");
				return false;
			}
			state = State.Joining;
			Answer(() => {
				if (offline) {
					EnterRoom(new Room { Name = "offline room" }, false);
					return;
				}
				Room found = rooms.FirstOrDefault(r => r.Matches(expectedCustomRoomProperties, expectedMaxPlayers));
				if (found == null) {
					state = State.OnMaster;
					Raise<IMatchmakingCallbacks>(c => c.OnJoinRandomFailed(NoRandomMatch, "No match found"));
				}
				else EnterRoom(found, false);
			});
			return true;
		}

		public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null, string[] expectedUsers = null) {
			if (state != State.OnMaster) {
				Debug.LogError("CreateRoom failed: the client is not connected to the master server or is in a room.");
				return false;
			}
			roomOptions = roomOptions ?? new RoomOptions();
			var r = new Room {
				Name = roomName ?? (offline ? "offline room" : Guid.NewGuid().ToString()),
				MaxPlayers = roomOptions.MaxPlayers, IsOpen = roomOptions.IsOpen, IsVisible = roomOptions.IsVisible,
				lobbyKeys = roomOptions.CustomRoomPropertiesForLobby ?? new string[0],
			};
			if (roomOptions.CustomRoomProperties != null)
				foreach (var e in roomOptions.CustomRoomProperties) r.CustomProperties[e.Key] = e.Value;
			state = State.Joining;
			Answer(() => {
				if (!offline && rooms.Any(x => x.Name == r.Name)) {
					state = State.OnMaster;
					Raise<IMatchmakingCallbacks>(c => c.OnCreateRoomFailed(RoomExists, "A game with the specified id already exist."));
					return;
				}
				if (!offline) rooms.Add(r);
				EnterRoom(r, true);
			});
			return true;
		}

		static void EnterRoom(Room r, bool created) {
			r.Add(local);
			room = r;
			state = State.Joined;
			if (created) Raise<IMatchmakingCallbacks>(c => c.OnCreatedRoom());
			Raise<IMatchmakingCallbacks>(c => c.OnJoinedRoom());
		}

		/// <summary>
		/// The group argument is ignored here, while PUN puts the new object into that interest
		/// group.
		/// </summary>
		public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0) {
			if (room == null) {
				Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
				return null;
			}
			return Spawn(local, prefabName, position, rotation);
		}

		// Clones the Resources prefab with its views owned by owner, set up before the clone's Awake and OnEnable.
		internal static GameObject Spawn(Player owner, string prefabName, Vector3 position, Quaternion rotation) {
			GameObject prefab = Resources.Load<GameObject>(prefabName);
			if (prefab == null) {
				Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
				return null;
			}
			bool wasActive = prefab.active;
			prefab.active = false;
			GameObject go;
			try { go = Object.Instantiate(prefab, position, rotation); }
			finally { prefab.active = wasActive; }
			foreach (PhotonView v in go.GetComponentsInChildren<PhotonView>(true)) {
				v.owner = owner;
				v.root = go;
				v.ViewID = owner.ActorNumber * 1000 + ++lastViewId;
			}
			go.SetActive(wasActive);
			return go;
		}

		public static void Destroy(PhotonView targetView) {
			if (targetView == null) return;
			GameObject go = targetView.root;
			if (go == null || targetView.owner != local) {
				Debug.LogError("Failed to network-destroy " + targetView.name + ": not instantiated by PhotonNetwork, or not under this client's control.");
				return;
			}
			destroyed.Add(go);
			Object.Destroy(go);
		}

		// PhotonView.RPC: runs at once here when the target includes this client, records what goes to the others.
		internal static void Rpc(PhotonView view, string method, RpcTarget target, object[] args) {
			// Nothing reaches another client in this stub: the call is only recorded in sent,
			// whereas PUN sends it over the network.
			sent.Add(new StandIns.SentRpc { View = view, Method = method, Target = target, Args = (object[])args.Clone() });
			// AllViaServer runs here at once, while in PUN the sender runs it only when the server
			// sends it back.
			if (target == RpcTarget.All || target == RpcTarget.AllViaServer) Invoke(view, method, args);
		}

		static void Invoke(PhotonView view, string method, object[] args) {
			bool found = false;
			foreach (MonoBehaviour mb in view.GetComponents<MonoBehaviour>()) {
				MethodInfo m = FindRpc(mb.GetType(), method, args);
				if (m == null) continue;
				found = true;
				try { m.Invoke(mb, args); }
				catch (TargetInvocationException e) {
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
			if (!found) Debug.LogError("PhotonView with ID " + view.ViewID + " has no [PunRPC] method \"" + method + "\" that takes " + args.Length + " argument(s) of these types.");
		}
		static MethodInfo FindRpc(Type type, string name, object[] args) {
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && Attribute.IsDefined(m, typeof(PunRPC), true) && Fits(m.GetParameters(), args)) return m;
			return null;
		}
		static bool Fits(ParameterInfo[] ps, object[] args) {
			if (ps.Length != args.Length) return false;
			for (int i = 0; i < ps.Length; i++) {
				Type p = ps[i].ParameterType;
				if (args[i] == null ? p.IsValueType : !p.IsInstanceOfType(args[i])) return false;
			}
			return true;
		}
	}
}
