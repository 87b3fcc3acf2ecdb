using System.Linq;
using boatbuds;
using pelberia;
using Photon.Pun;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J16: the party board in a room: Waiting, Table (pots, bets, payout, a pawn roll), Game (a
/// mini-game shown), and a winner.</summary>
public class PartyTests {
	class Board { public PartyControl Party; public TableControl Table; public MiniGameControl Games; public WitchMovement Witch; public DummyWitch Dummy; public PawnControl Pawn; }

	public static Transform Point(string name, Vector3 at, Transform parent = null) {
		var t = new GameObject(name).transform;
		t.SetParent(parent);
		t.position = at;
		return t;
	}

	/// <summary>The witch's world (WitchMovementTests.World, Online's view, "Dummies") and the witch, standing at the origin.</summary>
	public static WitchMovement Witch() {
		WitchMovementTests.World();
		Online.Things.photonView = Online.Things.gameObject.AddComponent<PhotonView>();
		new GameObject("Dummies") { tag = "Dummies" };
		return WitchMovementTests.Witch(new Vector3(0, 0.5f, 0));
	}

	/// <summary>The boat camera rig, following body (zoom templates on its children).</summary>
	public static BudCamera BudCam(Rigidbody body) {
		var camObj = new GameObject("BudCam");
		camObj.SetActive(false);
		var cam = camObj.AddComponent<BudCamera>();
		cam.cameraTransform = Point("Camera", Vector3.zero, camObj.transform);
		cam.TTding = Point("TTding", new Vector3(0, 2, -5), camObj.transform);
		cam.TTTding = Point("TTTding", new Vector3(0, 3, -6), camObj.transform);
		cam.FollowRb = body;
		camObj.SetActive(true);
		return cam;
	}

	/// <summary>The witch's network copy prefab "WitchCopy" (its view, body, cross and the witch it shows when
	/// remote; add may add to it), spawned and handed the witch by OnJoinedRoomInstantiate on joining a room.</summary>
	public static void Copy(WitchMovement w, System.Action<GameObject> add = null) {
		GameObject p = Host.Prefab("WitchCopy");
		var dw = p.AddComponent<DummyWitch>();
		dw.PV = p.AddComponent<PhotonView>();
		dw.MyRb = p.AddComponent<Rigidbody>();
		dw.MyRb.useGravity = false;
		dw.Cross = Point("Cross", Vector3.zero, p.transform).gameObject;
		dw.Hearts = new GameObject[0];
		WitchMovement inner = WitchMovementTests.Witch(Vector3.zero, false);
		inner.gameObject.SetActive(false);
		inner.transform.SetParent(p.transform);
		dw.NotLocalThings = inner.gameObject;
		dw.WitchMove = inner; dw.WitchRb = inner.Rb; dw.WitchAnim = inner.WitchAnim; dw.Book = inner.Book;
		add?.Invoke(p);
		Host.Register("WitchCopy", p);
		var spawner = new GameObject("Spawner").AddComponent<OnJoinedRoomInstantiate>();
		spawner.PrefabToInstantiate = p;
		spawner.LocalRb = w.Rb;
		spawner.LocalWitchMovement = w;
	}

	/// <summary>Connects and creates a room (this client its master); her copy is spawned.</summary>
	public static void Join(WitchMovement w) {
		PhotonNetwork.ConnectUsingSettings();
		Host.Frame();
		PhotonNetwork.CreateRoom("party");
		WitchMovementTests.Run(0.3f, w);
	}

	/// <summary>The party scene: the witch and her boat camera, the table (places, dots, tipper, pots), the
	/// party with two mini-games and a start box, and the witch's copy (with her pawn) spawned on joining
	/// the room "party", made by this client. dots: how many dots the track has.</summary>
	static Board Build(int dots = 4) {
		var b = new Board { Witch = Witch() };

		BudCamera cam = BudCam(b.Witch.Rb);

		var tableObj = new GameObject("Table") { tag = "Table" };
		b.Table = tableObj.AddComponent<TableControl>();
		b.Table.PV = tableObj.AddComponent<PhotonView>();
		b.Table.TableTarget = Point("TableTarget", new Vector3(20, 2, 0), tableObj.transform);
		b.Table.PlayerPlaces = new[] { Point("Place0", new Vector3(18, 0.5f, 0)), Point("Place1", new Vector3(22, 0.5f, 0)) };
		b.Table.Dots = Enumerable.Range(0, dots).Select(i => Point("Dot" + i, new Vector3(20 + i, 1, 2), tableObj.transform)).ToArray();
		b.Table.Tipper = Point("Tipper", new Vector3(20, 1, 0), tableObj.transform);
		b.Table.TipA = Point("TipA", new Vector3(19, 1, 0), tableObj.transform);
		b.Table.TipB = Point("TipB", new Vector3(21, 1, 0), tableObj.transform);
		b.Table.GoldCoins = Host.Prefab("GoldCoins");

		var partyObj = new GameObject("Party");
		b.Party = partyObj.AddComponent<PartyControl>();
		b.Party.PV = partyObj.AddComponent<PhotonView>();
		b.Games = partyObj.AddComponent<MiniGameControl>();
		b.Games.Games = new[] { new GameObject("Game0"), new GameObject("Game1") };
		foreach (GameObject g in b.Games.Games) g.SetActive(false);
		b.Games.StartBox = new GameObject("StartBox");
		b.Party.Table = b.Table; b.Party.Game = b.Games; b.Party.WitchMove = b.Witch; b.Party.BudCam = cam;
		b.Party.ClockText = new GameObject("Clock").AddComponent<Text>();
		b.Party.WinnerText = new GameObject("Winner").AddComponent<Text>();
		b.Table.Party = b.Party;
		b.Witch.PartyCont = b.Party;

		// The copy carries the pawn with its two meshes.
		Copy(b.Witch, p => {
			var pawn = p.AddComponent<PawnControl>();
			pawn.PV = p.GetComponent<PhotonView>();
			pawn.Pawn = Point("Pawn", Vector3.zero, p.transform);
			pawn.LocalMesh = Point("LocalMesh", Vector3.zero, pawn.Pawn);
			pawn.NotLocalMesh = Point("NotLocalMesh", Vector3.zero, pawn.Pawn);
		});
		Join(b.Witch);
		b.Dummy = b.Witch.DummyWitch;
		b.Pawn = b.Dummy.GetComponent<PawnControl>();
		return b;
	}

	static void Run(float seconds, Board b) => WitchMovementTests.Run(seconds, b.Witch);
	static void Press(string action, Board b) { Host.SetButton(action, true); Run(0.04f, b); Host.SetButton(action, false); Run(0.04f, b); }
	static void RunUntil(PartyControl.State s, Board b) { for (int i = 0; i < 5000 && b.Party.CurrentState != s; i++) Run(0.02f, b); }
	static int Dot(Board b) => WitchMovementTests.Get<int>(b.Pawn, "currentDot");
	static System.Collections.Generic.List<string> Chat() => GameObject.FindWithTag("Chat").GetComponent<RoomChat>().Lines;

	[Fact]
	public void TableRoundTakesBetsPaysOutRollsAndStartsAMiniGame() {
		Board b = Build();
		Host.PhotonAddPlayer("Bud");
		RunUntil(PartyControl.State.Table, b);
		Assert.Equal(PartyControl.State.Table, b.Party.CurrentState);
		// At the table: pots seeded with 500 each (a coin each), the witch at her place, the camera on the table.
		Assert.Equal(500f, b.Table.APot); Assert.Equal(500f, b.Table.BPot);
		Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(t => t.name == "GoldCoins(Clone)"));
		Assert.True(Vector3.Distance(b.Table.PlayerPlaces[0].position, b.Witch.transform.position) < 0.5f);
		Assert.Same(b.Table.TableTarget, b.Party.BudCam.TableTarget);
		Assert.True(b.Games.StartBox.activeSelf);
		Assert.Equal(500f, b.Dummy.Gold);  // topped up before the table

		// "Jump" bets 250 on A (no roll while betting), sent to the others.
		Press("Jump", b);
		Assert.Equal(250f, b.Dummy.Gold);
		Assert.Equal(750f, b.Table.APot); Assert.Equal(250f, b.Table.PlayerAPot);
		Assert.Equal(0, Dot(b));
		Assert.Contains(Host.PhotonSentRpcs, s => s.Method == "RPCAddToPot" && (float)s.Args[0] == 250f && (bool)s.Args[1]);

		// Betting closes at zero; 2.25 s later the side the master picked pays out.
		bool a = (bool)Host.PhotonSentRpcs.Last(s => s.Method == "RPCAorB").Args[0];
		Run(b.Party.ClockTimer + 2.3f, b);
		float win = a ? 1250f * 250f / 252f : 0f;
		Assert.Equal(win.ToString("F0"), Chat().Last());
		Assert.Equal(250f + win, b.Dummy.Gold, 2);
		Assert.True(b.Table.CanRoll);

		// Now "Jump" rolls the pawn one or two dots, once.
		Press("Jump", b);
		int dot = Dot(b);
		Assert.InRange(dot, 1, 2);
		Assert.False(b.Table.CanRoll);
		Press("Jump", b);
		Assert.Equal(dot, Dot(b));
		Assert.Contains(Host.PhotonSentRpcs, s => s.Method == "RPCSyncCurrentDot" && (int)s.Args[0] == dot);
		Run(1f, b);
		Assert.True(Vector3.Distance(b.Table.Dots[dot].position, b.Pawn.Pawn.position) < 0.2f);

		// Table -> Game: the next mini-game shown, the others and the start box hidden, 44.44 s on the clock.
		RunUntil(PartyControl.State.Game, b);
		Assert.Equal(1, b.Party.loadedGame);
		Assert.True(b.Games.Games[1].activeSelf);
		Assert.False(b.Games.Games[0].activeSelf);
		Assert.False(b.Games.StartBox.activeSelf);
		Assert.Null(b.Party.BudCam.TableTarget);
		Assert.True(b.Party.ClockTimer > 44f);
	}

	[Fact]
	public void OnePlayerWaitsPassingTheLastDotWinsAndTheGamesWrap() {
		Board b = Build(dots: 1);
		Run(8f, b);
		Assert.Equal(PartyControl.State.Waiting, b.Party.CurrentState);
		Assert.Equal("", b.Party.ClockText.text);

		// A roll past the last dot makes a winner: the banner, the chat, the pawn back at the start.
		Host.PhotonAddPlayer("Bud");
		RunUntil(PartyControl.State.Table, b);
		Run(b.Party.ClockTimer + 2.3f, b);
		Press("Jump", b);
		Assert.Equal(PartyControl.State.Winner, b.Party.CurrentState);
		string name = GameControl.control.playerName;
		Assert.StartsWith(name + name, b.Party.WinnerText.text);
		Assert.Equal(new[] { "2", name }, Chat().TakeLast(2));
		Assert.Equal(0, Dot(b));
		Assert.Contains(Host.PhotonSentRpcs, s => s.Method == "RPCWinner" && s.Target == RpcTarget.Others);
		// 5 s later: back to waiting, the camera free, the games hidden.
		Run(5.1f, b);
		Assert.Equal(PartyControl.State.Waiting, b.Party.CurrentState);
		Assert.Null(b.Party.BudCam.TableTarget);
		Assert.All(b.Games.Games, g => Assert.False(g.activeSelf));

		// After the last mini-game, the next table leads to the first one.
		b.Party.loadedGame = 1;
		RunUntil(PartyControl.State.Game, b);
		Assert.Equal(0, b.Party.loadedGame);
		Assert.True(b.Games.Games[0].activeSelf);
		Assert.False(b.Games.Games[1].activeSelf);

		// That table's roll went unused: at the next table "Jump" only bets.
		RunUntil(PartyControl.State.Table, b);
		Press("Jump", b);
		Assert.Equal(250f, b.Table.PlayerAPot);
		Assert.Equal(PartyControl.State.Table, b.Party.CurrentState);
	}

	[Fact]
	public void TheBoatCameraLocksOnAndLetsGoOutOfRange() {
		WitchMovement w = Witch();
		BudCamera cam = BudCam(w.Rb);
		Transform rock = Point("Rock", new Vector3(100, 0.5f, 0));
		rock.gameObject.tag = "LockOnAble";
		WitchMovementTests.Run(0.5f, w);
		Assert.Same(rock, cam.LockOnTarget);

		// Sailed far away, the lock lets go and the stick turns the camera again.
		w.transform.position = new Vector3(-600, 0.5f, 0);
		WitchMovementTests.Run(0.1f, w);
		Assert.Null(cam.LockOnTarget);
		float yaw = cam.SnapAmt;
		Host.SetAxis("CameraHorizontal", 1f);
		WitchMovementTests.Run(0.5f, w);
		Assert.True(cam.SnapAmt > yaw + 50f, "turned: " + cam.SnapAmt);
	}
}
