// Stand-in for Photon Realtime's types (players, rooms, options, callback interfaces) and ExitGames' Hashtable, written for this project from how src/ uses them.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon {
	public class Hashtable : Dictionary<object, object> {
		public new object this[object key] {
			get => TryGetValue(key, out object v) ? v : null;
			set => base[key] = value;
		}
	}
}

namespace Photon.Realtime {
	public class Player {
		public int ActorNumber { get; internal set; }
		public string NickName { get; set; }
		public bool IsLocal { get; }
		internal Player(int actor, string nick, bool local) { ActorNumber = actor; NickName = nick; IsLocal = local; }
		public override string ToString() => "#" + ActorNumber + " '" + NickName + "'";
	}

	/// <summary>
	/// Empty here, unlike Photon's RoomInfo, which carries the room's name, player count, open and
	/// visible flags and custom properties for room lists.
	/// </summary>
	public class RoomInfo { }

	public class Room : RoomInfo {
		internal Player master;
		internal string[] lobbyKeys;
		internal int nextActor = 1;
		public string Name { get; internal set; }
		public byte MaxPlayers { get; internal set; }
		/// <summary>
		/// IsOpen and IsVisible only store the value here, while Photon's setters also send the
		/// change to the server as a room property.
		/// </summary>
		public bool IsOpen { get; set; } = true;
		public bool IsVisible { get; set; } = true;
		public Hashtable CustomProperties { get; internal set; } = new Hashtable();
		public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
		public byte PlayerCount => (byte)Players.Count;

		internal Player Add(Player p) {
			p.ActorNumber = nextActor++;
			Players[p.ActorNumber] = p;
			if (master == null) master = p;
			return p;
		}
		// Removes the player; returns the new master if the master changed.
		internal Player Remove(Player p) {
			Players.Remove(p.ActorNumber);
			if (master != p) return null;
			master = null;
			foreach (Player o in Players.Values) if (master == null || o.ActorNumber < master.ActorNumber) master = o;
			return master;
		}
		// Whether JoinRandomRoom's filter finds this room: open, visible, not full, same max players, lobby properties equal.
		internal bool Matches(Hashtable expected, byte maxPlayers) {
			if (!IsOpen || !IsVisible || (MaxPlayers != 0 && PlayerCount >= MaxPlayers)) return false;
			if (maxPlayers != 0 && MaxPlayers != maxPlayers) return false;
			if (expected != null)
				foreach (var e in expected) {
					if (lobbyKeys != null && System.Array.IndexOf(lobbyKeys, e.Key) < 0) return false;
					if (!CustomProperties.TryGetValue(e.Key, out object v) || !Equals(v, e.Value)) return false;
				}
			return true;
		}
	}

	public class RoomOptions {
		public byte MaxPlayers;
		public bool IsOpen = true, IsVisible = true;
		public Hashtable CustomRoomProperties;
		public string[] CustomRoomPropertiesForLobby;
	}

	public class TypedLobby {
		public static readonly TypedLobby Default = new TypedLobby();
	}

	public enum DisconnectCause { None, DisconnectByClientLogic }

	public class AppSettings {
		public string FixedRegion;
	}

	public class RegionHandler { }
	public class FriendInfo { }
	public class TypedLobbyInfo { }

	public interface IConnectionCallbacks {
		void OnConnected();
		void OnConnectedToMaster();
		void OnDisconnected(DisconnectCause cause);
		void OnRegionListReceived(RegionHandler regionHandler);
		void OnCustomAuthenticationResponse(Dictionary<string, object> data);
		void OnCustomAuthenticationFailed(string debugMessage);
	}

	public interface IMatchmakingCallbacks {
		void OnFriendListUpdate(List<FriendInfo> friendList);
		void OnCreatedRoom();
		void OnCreateRoomFailed(short returnCode, string message);
		void OnJoinedRoom();
		void OnJoinRoomFailed(short returnCode, string message);
		void OnJoinRandomFailed(short returnCode, string message);
		void OnLeftRoom();
	}

	public interface ILobbyCallbacks {
		void OnJoinedLobby();
		void OnLeftLobby();
		void OnRoomListUpdate(List<RoomInfo> roomList);
		void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> lobbyStatistics);
	}

	public interface IInRoomCallbacks {
		void OnPlayerEnteredRoom(Player newPlayer);
		void OnPlayerLeftRoom(Player otherPlayer);
		void OnMasterClientSwitched(Player newMasterClient);
	}
}
