using System.Linq;
using Photon.Pun;
using pelberia;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J09: parking on a tower level's satellite scores and shows PERFECT PARK; the tower menu picks a
/// level, teleports the car there and joins that level's room.</summary>
public class ParkingTowerTests {
	class Tower { public OnlineTests.Room Room; public TowerControl Control; public Satellite[] Pads; public ParkedText Text; public Collider CarBody; }

	/// <summary>The tower scene online (region 3) in level "0"'s room: the car with its body collider, the
	/// PERFECT PARK texts under Control, the tower with two levels (each a spawn point and a satellite pad
	/// with its bullseye), the level menu (GUI, outlines, one entry per level).</summary>
	static Tower Build() {
		var t = new Tower { Room = OnlineTests.Build(3, "0") };
		t.CarBody = t.Room.Car.gameObject.AddComponent<BoxCollider>();
		var parked = new GameObject("Parked");
		parked.transform.SetParent(t.Room.Control.transform);
		t.Text = parked.AddComponent<ParkedText>();
		LetterByLetter Letters(string name) {
			var g = new GameObject(name);
			g.transform.SetParent(parked.transform);
			g.AddComponent<Text>();
			g.AddComponent<AudioSource>();
			return g.AddComponent<LetterByLetter>();
		}
		t.Text.ParkText = Letters("Park"); t.Text.PointsText = Letters("Points");
		t.Text.PowerText = Letters("Power"); t.Text.AccuracyText = Letters("Accuracy");

		var tower = new GameObject("Tower");
		t.Control = tower.AddComponent<TowerControl>();
		t.Pads = new Satellite[2];
		for (int i = 0; i < 2; i++) {
			var level = new GameObject("Level" + i).AddComponent<TowerLevel>();
			level.transform.SetParent(tower.transform);
			level.transform.position = new Vector3(0, 50 * (i + 1), 0);
			level.SpawnPoint = new GameObject("Spawn").transform;
			level.SpawnPoint.SetParent(level.transform);
			level.SpawnPoint.localPosition = new Vector3(10, 1, 0);
			var pad = new GameObject("Satellite");
			pad.transform.SetParent(level.transform);
			pad.transform.localPosition = Vector3.zero;
			pad.AddComponent<BoxCollider>();
			t.Pads[i] = pad.AddComponent<Satellite>();
			t.Pads[i].Bullseye = pad.transform;
			t.Pads[i].ExplodeFX = Host.Prefab("ExplodeFX");
		}
		t.Control.LocalCar = t.Room.Car;
		t.Control.TowerGUI = new GameObject("TowerGUI");
		t.Control.OutlineCurrent = new GameObject("OutlineCurrent");
		t.Control.OutlineSelected = new GameObject("OutlineSelected");
		t.Control.GUILevels = new[] { new GameObject("Entry0"), new GameObject("Entry1") };
		t.Control.GUILevels[1].transform.position = new Vector3(0, -30, 0);
		t.Control.Connect = Object.FindObjectOfType<ConnectThings>();
		Host.Run(6f);
		return t;
	}

	/// <summary>The car hits pad i at its given velocity, distance off the bullseye (as the physics engine reports it).</summary>
	static void Park(Tower t, int i, Vector3 velocity, float distance) {
		t.Room.Car.Rb.velocity = velocity;
		Vector3 at = t.Pads[i].Bullseye.position + new Vector3(0, 0, distance);
		Host.Collide(t.Pads[i].gameObject, new Collision(t.CarBody, new Vector3(0, 5, 0), new ContactPoint(at, Vector3.up)));
		t.Room.Car.Rb.velocity = Vector3.zero;
	}

	static string[] Texts(Tower t) => new[] { t.Text.ParkText, t.Text.PointsText, t.Text.PowerText, t.Text.AccuracyText }.Select(l => l.MyText.text).ToArray();

	[Fact]
	public void ParkScoresAndShowsItThenTheTowerMenuTeleportsAndJoinsTheLevel() {
		Tower t = Build();
		Assert.Equal("0", PhotonNetwork.CurrentRoom.CustomProperties["Level"]);

		// Speed² 4000 at 2.25 from the bullseye: 1778 points, 50% power, 100% accuracy, typed out letter by letter.
		Park(t, 1, new Vector3(0, -60, -20), 2.25f);
		Host.Frame();
		Assert.True(t.Text.ParkText.MyText.text.Length < 12);
		Host.Run(1f);
		Assert.Equal(new[] { "PERFECT PARK", "1778", "POWER: 50%", "ACCURACY: 100%" }, Texts(t));
		Assert.Equal(4000f / 2.25f, t.Control.Levels[1].LevelScore, 2);
		Assert.Equal(1, t.Control.CurrentLevel);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), x => x.name == "ExplodeFX(Clone)");
		Host.Run(4.5f);
		Assert.All(Texts(t), s => Assert.Equal("", s));

		// "Select" opens the menu, "Vertical" moves the outline to level 1, "Honk" teleports and joins its room.
		Host.PhotonOpenRoom("Tower 1", new ExitGames.Client.Photon.Hashtable { { "Level", "1" } }, 7);
		Host.SetButton("Select", true); Host.Frame(); Host.SetButton("Select", false);
		Host.SetAxis("Vertical", 1f); Host.Frame(); Host.SetAxis("Vertical", 0f); Host.Frame();
		Assert.True(t.Control.TowerGUI.activeSelf);
		Assert.Equal(t.Control.GUILevels[1].transform.position, t.Control.OutlineSelected.transform.position);
		Host.SetButton("Honk", true); Host.Frame(); Host.SetButton("Honk", false);
		Assert.Equal(t.Control.Levels[1].SpawnPoint.position, t.Room.Car.transform.position);
		Host.Run(3f);
		Assert.False(t.Control.TowerGUI.activeSelf);
		Assert.Equal("Tower 1", PhotonNetwork.CurrentRoom.Name);
		Assert.Equal("Connected to 1 : us", t.Room.Chat.Lines.Last());
	}

	[Fact]
	public void OneScorePerApproachAndTheBestIsKeptOnTheLevelAndTheDummy() {
		Tower t = Build();
		DummyCar dummy = t.Room.Car.Dummy;
		Park(t, 0, new Vector3(0, -60, -20), 2.25f);
		float first = t.Control.Levels[0].LevelScore;
		Assert.Equal(first, dummy.Score);  // the first park reaches the copy, whatever its score
		// Still on the pad: a second hit does not score.
		Park(t, 0, new Vector3(0, -60, -20), 0.25f);
		Assert.Equal(first, t.Control.Levels[0].LevelScore);
		// Off the pad and back: the better park (16000) is kept on the level and on the dummy, which sends it.
		Host.Trigger(t.Pads[0].gameObject, t.CarBody, "OnTriggerExit");
		Park(t, 0, new Vector3(0, -60, -20), 0.25f);
		Assert.Equal(16000f, t.Control.Levels[0].LevelScore, 1);
		Assert.Equal(16000f, dummy.Score, 1);
		Host.Run(0.1f);
		Assert.Contains(Host.PhotonSentRpcs, s => s.Method == "RPCSyncScore" && (float)s.Args[0] > 15999f);
		// A worse one later keeps the best.
		Host.Trigger(t.Pads[0].gameObject, t.CarBody, "OnTriggerExit");
		Park(t, 0, new Vector3(0, -60, -20), 1f);
		Assert.Equal(16000f, t.Control.Levels[0].LevelScore, 1);
		Assert.Equal(16000f, dummy.Score, 1);
		Assert.Equal("4000", t.Text.PointsText.fullText);
		// A car the player does not drive scores nothing on screen or on the level.
		t.Room.Car.PlayerControl = false;
		Host.Trigger(t.Pads[1].gameObject, t.CarBody, "OnTriggerExit");
		Park(t, 1, new Vector3(0, -60, -20), 0.25f);
		Assert.Equal(0f, t.Control.Levels[1].LevelScore);
		Assert.Equal(0, t.Control.CurrentLevel);
	}
}
