using System.Linq;
using Photon.Pun;
using pelberia;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J10: connecting to a room, the chat, the synced clock, this player's copy and the scoreboard.</summary>
public class OnlineTests {
	public class Room { public GameControl Game; public GameObject Control; public RoomChat Chat; public Online Online; public Racecar Car; public GameObject Prefab; public OnJoinedRoomInstantiate Spawn; public PlayersInRoomList List; }

	// The race scene's network side as it holds it: the Control object with Online and its "Chat"
	// child (RoomChat, RoomChatLogger, an input field), the "Dummies" holder, the local car, and the
	// connection object (ConnectThings, OnJoinedRoomInstantiate with the car-copy prefab, LateArrivals,
	// PlayersInRoomList). Not started: the caller adds what its mode needs, then runs frames.
	public static Room Build(int region, string level = "RACE") {
		var r = new Room { Game = Common.Control() };
		r.Game.SelectedRegion = region;
		r.Game.playerName = "Me";
		r.Control = r.Game.gameObject;
		var chat = new GameObject("Chat") { tag = "Chat" };
		chat.transform.SetParent(r.Control.transform);
		chat.AddComponent<PhotonView>();
		r.Chat = chat.AddComponent<RoomChat>();
		chat.AddComponent<RoomChatLogger>();
		new GameObject("ChatInput").AddComponent<InputField>().transform.SetParent(chat.transform);
		r.Online = r.Control.AddComponent<Online>();
		r.Online.photonView = r.Control.AddComponent<PhotonView>();
		r.Online.BrainCheat = new GameObject("BrainCheat");
		new GameObject("Dummies") { tag = "Dummies" };
		var car = new GameObject("Car");
		car.AddComponent<Rigidbody>();
		r.Car = car.AddComponent<Racecar>();
		r.Prefab = Host.Prefab("DummyCar");
		var pv = r.Prefab.AddComponent<PhotonView>();
		var copy = r.Prefab.AddComponent<DummyCar>();
		copy.PV = pv;
		copy.Ping = r.Prefab.AddComponent<PingCheck>();
		copy.Ping.photonView = pv;
		copy.GoalPartFX = Host.Prefab("GoalPart");
		Host.Register("DummyCar", r.Prefab);
		var net = new GameObject("Network");
		var connect = net.AddComponent<ConnectThings>();
		connect.LevelName = level;
		connect.ConnectInUpdate = true;
		var spawn = r.Spawn = net.AddComponent<OnJoinedRoomInstantiate>();
		spawn.PrefabToInstantiate = r.Prefab;
		spawn.LocalRb = r.Car.Rb;
		spawn.LocalCar = r.Car;
		net.AddComponent<LateArrivals>().LocalCar = r.Car;
		r.List = net.AddComponent<PlayersInRoomList>();
		return r;
	}

	static DummyCar[] Copies() => GameObject.Find("Dummies").GetComponentsInChildren<DummyCar>();

	[Fact]
	public void ConnectsOfflineAndOnlineSpawnsWiredCopyChatsSyncsClockDrawsList() {
		// Offline (region 0): an offline room at once, no "Connected" line, the copy spawned and wired.
		Room r = Build(0);
		Host.PhotonPing = 50;
		Host.Run(3f);
		Assert.True(PhotonNetwork.OfflineMode && PhotonNetwork.InRoom);
		Assert.Empty(r.Chat.Lines);
		DummyCar mine = Assert.Single(Copies());
		Assert.Same(mine, r.Car.Dummy);
		Assert.Same(r.Car, mine.LocalCar);
		Assert.True(Vector3.Distance(r.Car.transform.position, mine.transform.position) < 1f);  // it follows the car (a step behind)
		Assert.True(r.Online.CurrentTime > 3.04f);  // 3 s run, and the master's sync added the 50 ms ping
		Assert.Contains("Me - DNF - ", Host.Labels);

		// Online (region 3, US-East): no room with the level yet, so one is created; a second player joins.
		r = Build(3);
		Host.Run(6f);
		Assert.Equal(new[] { "Connecting to us...", "Connected to RACE : us" }, r.Chat.Lines);
		Assert.True(PhotonNetwork.IsMasterClient);
		Assert.Equal("RACE", PhotonNetwork.CurrentRoom.CustomProperties["Level"]);
		var other = Host.PhotonAddPlayer("Other");
		Host.PhotonInstantiateAs(other, "DummyCar", Vector3.zero, Quaternion.identity);
		r.Car.Dummy.Score = 12.5f;
		Host.Run(5f);
		Assert.Equal(2, Copies().Length);
		Assert.True(r.Car.Dummy != null && r.Car.Dummy.PV.IsMine);  // alive after the frames
		Assert.Contains(Host.PhotonSentRpcs, s => s.Method == "RPCSyncScore" && (float)s.Args[0] == 12.5f);
		Assert.Equal("Me - 12.500 - 0ms", Host.Labels.First(l => l.StartsWith("Me")));
		Assert.Contains("Other - DNF - 0ms", Host.Labels);
		Assert.Contains("Connected to RACE : us", Host.Labels);  // the chat draws its lines
	}

	[Fact]
	public void RegionPickerShowsAndChangesTheSavedRegionThatTheConnectionJoins() {
		GameControl game = Common.Control();
		game.SelectedRegion = 3;
		Common.Chat(game).gameObject.AddComponent<RoomChatLogger>();
		Online.Things.photonView = game.gameObject.AddComponent<PhotonView>();
		RegionPicker picker = null;
		Host.AddScene("house", () => {  // the connection and the picker, rebuilt on each load
			var net = new GameObject("Network");
			net.AddComponent<ConnectThings>().ConnectInUpdate = true;
			picker = net.AddComponent<RegionPicker>();
			(picker.RegionText, picker.PlayersInRoomText, picker.YourPingText) = (new GameObject("Region").AddComponent<Text>(), new GameObject("Players").AddComponent<Text>(), new GameObject("Ping").AddComponent<Text>());
		});
		Host.LoadScene(1);
		Host.Run(3f);
		Assert.Equal(("US-EAST", "us"), (picker.RegionText.text, PhotonNetwork.CloudRegion));

		picker.Change(1);  // the arrow: saved, and the scene reloads on the new region
		Assert.Contains("\"SelectedRegion\":4", System.IO.File.ReadAllText(Application.persistentDataPath + game.settingSaveString));
		Host.Run(3f);
		Assert.Equal(("EUROPE", "eu"), (picker.RegionText.text, PhotonNetwork.CloudRegion));
		picker.Change(-4);
		Host.Run(3f);
		Assert.Equal("OFFLINE", picker.RegionText.text);
		Assert.True(PhotonNetwork.OfflineMode && PhotonNetwork.InRoom);
	}

	[Fact]
	public void HorseCopyIsHandedTheLocalHorseHealthAndCannonAndStaysAlive() {
		Room r = Build(0);
		new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		var prefab = Host.Prefab("HorseCopy");
		var od = prefab.AddComponent<OnlineDummy>();
		od.PV = prefab.AddComponent<PhotonView>();
		od.MyRb = prefab.AddComponent<Rigidbody>();
		od.Ping = prefab.AddComponent<PingCheck>();
		od.Ping.photonView = od.PV;
		od.NotLocalThings = new GameObject("NotLocalThings");
		od.NotLocalThings.transform.SetParent(prefab.transform);
		var remoteCannon = new GameObject("RemoteCannon");  // the remote cannon, on its own view
		remoteCannon.SetActive(false);
		remoteCannon.transform.SetParent(od.NotLocalThings.transform);
		remoteCannon.AddComponent<CarriageCannon>();
		remoteCannon.AddComponent<PhotonView>();
		od.MyHealth = prefab.AddComponent<DemonHealth>();
		od.MyHealth.PV = od.PV;
		od.MyHealth.HealthBar = od.NotLocalThings.transform;
		Host.Register("HorseCopy", prefab);
		var horse = new GameObject("Horse");
		horse.transform.position = new Vector3(5, 1, 5);
		horse.AddComponent<PlayerColour>().ThingsToColour = new Renderer[0];
		var rb = horse.AddComponent<Rigidbody>();
		rb.isKinematic = true;
		var health = horse.AddComponent<DemonHealth>();
		health.HealthBar = new GameObject("Bar").transform;
		health.RbsToDisable = new[] { rb };
		var cannonObject = new GameObject("Cannon");
		cannonObject.SetActive(false);
		var cannon = cannonObject.AddComponent<CarriageCannon>();
		r.Spawn.PrefabToInstantiate = prefab;
		r.Spawn.LocalRb = rb;
		r.Spawn.LocalHealth = health;
		r.Spawn.LocalCannon = cannon;
		Host.Run(4f);

		OnlineDummy mine = GameObject.Find("Dummies").GetComponentInChildren<OnlineDummy>();
		Assert.NotNull(mine);  // not destroyed on its first FixedUpdate
		Assert.Empty(Host.PhotonDestroyed);
		Assert.True(Vector3.Distance(horse.transform.position, mine.transform.position) < 0.01f);
		Assert.Same(health, mine.LocalHealth);
		Assert.Same(health, mine.MyHealth.LocalHealth);
		Assert.Same(mine, health.LocalDummy);
		Assert.Same(mine, cannon.Dummy);
		Assert.Contains(Host.PhotonSentRpcs, s => s.Method == "RPCSyncHealth" && s.View == mine.PV);
		Assert.Contains(Host.PhotonSentRpcs, s => s.Method == "RPCSyncColours" && s.View == mine.PV);
	}

	[Fact]
	public void ChatSendsTypedLinesOnlyWhileItCanChatAndDrawsOnlyWhileVisible() {
		Room r = Build(0);
		Host.Run(1f);
		var input = r.Chat.GetComponentInChildren<InputField>();
		input.text = "hi";
		r.Chat.CanChat = false;  // the build menu is open
		Host.PressKey(KeyCode.Return);
		Host.Frame();
		Host.ReleaseKey(KeyCode.Return);
		Assert.Empty(r.Chat.Lines);
		r.Chat.CanChat = true;
		Host.PressKey(KeyCode.Return);
		Host.Frame();
		Assert.Equal(new[] { "Me: hi" }, r.Chat.Lines);
		Assert.Equal("", input.text);
		Assert.Contains(Host.PhotonSentRpcs, s => s.Method == "AddLine" && s.Target == RpcTarget.All);
		Assert.Contains("Me: hi", Host.Labels);
		r.Chat.IsVisible = false;
		Host.Frame();
		Assert.DoesNotContain("Me: hi", Host.Labels);
	}
}
