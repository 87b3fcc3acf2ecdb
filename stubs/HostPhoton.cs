// The host's part for Photon (not a Photon API), written for this project: plays the game server and the remote players around the one local PUN client.
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace StandIns {
	// One PhotonView.RPC call as it went to the other clients.
	public class SentRpc {
		public PhotonView View;
		public string Method;
		public RpcTarget Target;
		public object[] Args;
		public override string ToString() => Method + "(" + string.Join(", ", Args) + ") -> " + Target;
	}

	public static partial class Host {
		// What GetPing answers, in milliseconds.
		public static int PhotonPing { get => PhotonNetwork.ping; set => PhotonNetwork.ping = value; }
		// Every RPC this client sent (each target here reaches the others), oldest first.
		public static List<SentRpc> PhotonSentRpcs => PhotonNetwork.sent;
		// Objects this client network-destroyed with PhotonNetwork.Destroy.
		public static List<GameObject> PhotonDestroyed => PhotonNetwork.destroyed;

		// Opens a room on the server, made by a remote player (its master), for JoinRandomRoom to find.
		public static Room PhotonOpenRoom(string name, Hashtable props = null, int maxPlayers = 0, string creator = "Remote") {
			if (PhotonNetwork.rooms.Any(r => r.Name == name)) throw new InvalidOperationException("A room named " + name + " is already open.");
			var room = new Room { Name = name, MaxPlayers = (byte)maxPlayers };
			if (props != null) foreach (var e in props) room.CustomProperties[e.Key] = e.Value;
			room.Add(new Player(0, creator, false));
			PhotonNetwork.rooms.Add(room);
			return room;
		}

		// A remote player joins the local client's room; OnPlayerEnteredRoom arrives next frame.
		public static Player PhotonAddPlayer(string nick) {
			Room room = PhotonNetwork.CurrentRoom;
			if (room == null || PhotonNetwork.OfflineMode) throw new InvalidOperationException("The local client is not in an online room.");
			Player p = room.Add(new Player(0, nick, false));
			PhotonNetwork.Later<IInRoomCallbacks>(c => c.OnPlayerEnteredRoom(p));
			return p;
		}

		// A remote player leaves: its networked objects are destroyed; OnPlayerLeftRoom (and OnMasterClientSwitched) arrive next frame.
		public static void PhotonRemovePlayer(Player p) {
			if (p.IsLocal) throw new InvalidOperationException("The local player leaves with PhotonNetwork.Disconnect.");
			Room room = PhotonNetwork.rooms.FirstOrDefault(r => r.Players.ContainsValue(p));
			if (room == null) throw new InvalidOperationException(p + " is in no room.");
			Player master = room.Remove(p);
			if (room != PhotonNetwork.CurrentRoom) {
				if (room.PlayerCount == 0) PhotonNetwork.rooms.Remove(room);
				return;
			}
			foreach (GameObject go in PhotonNetwork.NetworkObjects(p)) UnityEngine.Object.Destroy(go);
			PhotonNetwork.Later<IInRoomCallbacks>(c => c.OnPlayerLeftRoom(p));
			if (master != null) PhotonNetwork.Later<IInRoomCallbacks>(c => c.OnMasterClientSwitched(master));
		}

		// What a remote player's PhotonNetwork.Instantiate makes here: a clone whose PhotonViews it owns (IsMine false).
		public static GameObject PhotonInstantiateAs(Player owner, string prefabName, Vector3 pos, Quaternion rot) {
			Room room = PhotonNetwork.CurrentRoom;
			if (room == null || !room.Players.ContainsValue(owner)) throw new InvalidOperationException(owner + " is not in the local client's room.");
			return PhotonNetwork.Spawn(owner, prefabName, pos, rot);
		}
	}
}
