using System.IO;
using System.Linq;
using Photon.Pun;
using pelberia;
using StandIns;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J12: ware events run by WareControl: the event's map, the finish, the stats' points, the winner.</summary>
public class WareTests {
	class Ware { public OnlineTests.Room Room; public WareControl Control; public WareStats Stats; public WareGoal Goal; public MapBuilder Builder; public Transform Camera; public Transform[] Starts; }

	static GameObject Child(GameObject parent, string name) {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// The ware scene: the online side (OnlineTests.Build) with a collider on the car, the main camera
	// (CameraTransition) under the car's CarCamera rig, the MapBuilder with the goal, and the
	// "WareControl" object (WareControl, SpeedRunLogger) with its stats board, one event and two starts.
	static Ware Build(int region) {
		var w = new Ware { Room = OnlineTests.Build(region) };
		w.Room.Car.gameObject.AddComponent<BoxCollider>();
		var rig = new GameObject("CameraRig");
		rig.AddComponent<CarCamera>().Target = w.Room.Car.transform;
		var cam = Child(rig, "Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<CameraTransition>();
		w.Camera = cam.transform;

		var piece = Host.Prefab("MapPiece");
		piece.AddComponent<MapPiece>().Pieces = new[] { Child(piece, "Road") };
		var builderGo = new GameObject("MapBuilder");
		w.Builder = builderGo.AddComponent<MapBuilder>();
		var saveLoad = builderGo.AddComponent<MapSaveLoad>();
		(w.Builder.MapPiecePrefab, w.Builder.MapSaveLoad, saveLoad.MapBuilder) = (piece, saveLoad, w.Builder);
		w.Goal = Child(builderGo, "Goal").AddComponent<WareGoal>();
		w.Goal.transform.position = new Vector3(0, 0, 100);
		w.Goal.ExplodeFX = Host.Prefab("ExplodeFX");

		var go = new GameObject("WareControl") { tag = "WareControl" };
		w.Control = go.AddComponent<WareControl>();
		go.AddComponent<SpeedRunLogger>();
		w.Control.PV = go.AddComponent<PhotonView>();
		(w.Control.EventWinnerText, w.Control.ClockText, w.Control.WinnerText) = (Child(go, "EventWinner").AddComponent<Text>(), Child(go, "Clock").AddComponent<Text>(), Child(go, "Winner").AddComponent<Text>());
		w.Control.TickSound = go.AddComponent<AudioSource>();
		(w.Control.LocalCar, w.Control.MapBuilder) = (w.Room.Car, w.Builder);
		(w.Control.GoFX, w.Control.WinCubePrefab) = (Host.Prefab("GoFX"), Host.Prefab("WinCubes"));
		w.Control.WinnerPillar = Child(go, "Pillar");
		w.Control.WinnerPillar.transform.position = new Vector3(0, 50, 0);
		w.Control.Starts = go.AddComponent<PlayerStarts>();
		w.Control.Starts.SpawnPoints = w.Starts = new[] { -5f, 5f }.Select(x => {
			var t = Child(go, "Start").transform;
			t.position = new Vector3(x, 1, 0);
			return t;
		}).ToArray();
		w.Stats = w.Control.Stats = Child(go, "Stats").AddComponent<WareStats>();
		w.Stats.WareCont = w.Control;
		w.Stats.StatMess = Child(w.Stats.gameObject, "StatMess");
		w.Stats.CarIcons = new[] { 0, 1 }.Select(i => {
			var icon = Child(w.Stats.StatMess, "Icon");
			Child(icon, "Name").AddComponent<TextMeshPro>();
			Child(icon, "Points").AddComponent<TextMeshPro>();
			return icon;
		}).ToArray();

		// The event's map, saved once from pieces as the game bundles it.
		w.Builder.SpawnNewPiece(new Vector3(0, 0, 50), Quaternion.identity).Active = false;
		saveLoad.SaveMap("Long Road", false);
		w.Builder.DeleteMapHolder();
		var ev = Child(go, "Event").AddComponent<WareEvent>();
		ev.EventMap = new TextAsset(File.ReadAllText(Path.Combine(Application.persistentDataPath, "Long Road.txt"))) { name = "Long Road" };
		ev.MapBuilder = w.Builder;
		var letters = Child(ev.gameObject, "Title");
		letters.AddComponent<Text>();
		letters.AddComponent<AudioSource>();
		ev.EventLetters = letters.AddComponent<LetterByLetter>();
		w.Control.Events = new[] { ev.gameObject };
		return w;
	}

	static void RunUntil(WareControl ware, WareControl.State state) {
		for (int i = 0; i < 2000 && ware.CurrentState != state; i++) Host.Frame();
		Assert.Equal(state, ware.CurrentState);
	}

	static void Finish(Ware w) {
		var contact = new ContactPoint(w.Goal.transform.position, Vector3.up);
		Host.Collide(w.Goal.gameObject, new Collision(w.Room.Car.GetComponent<Collider>(), Vector3.down, contact));
	}

	static string[] Log() => File.ReadAllLines(Path.Combine(Application.persistentDataPath, "SPDRUN-LOG.txt"));

	[Fact]
	public void EventsLoadTheMapTakeTheFinishAwardPointsAndCallTheWinner() {
		Ware w = Build(0);
		RunUntil(w.Control, WareControl.State.Event);
		Assert.Single(w.Builder.GetComponentsInChildren<MapPiece>());  // the event's map built once
		Assert.Equal(new[] { "v5 - RACE", "[START] - Long Road" }, Log());
		DummyCar mine = w.Room.Car.Dummy;
		Assert.True(w.Room.Car.Rb.isKinematic);  // held at its start for the countdown
		Assert.Contains(w.Starts, s => s.position == w.Room.Car.transform.position);

		Host.Run(2.5f);
		Assert.False(w.Room.Car.Rb.isKinematic);  // released
		Finish(w);
		Assert.Equal(w.Control.EventTimer, mine.Score);
		Host.Frame();
		Assert.StartsWith("[FINISH] - Long Road - ", Log().Last());
		Assert.Equal(15f, float.Parse(w.Control.ClockText.text), 0);  // the others' last 15 s
		Assert.StartsWith("MeMe", w.Control.EventWinnerText.text);

		RunUntil(w.Control, WareControl.State.Stats);
		Assert.Equal(10f, mine.WarePoints);  // once, not twice, on the master
		Assert.True(w.Stats.StatMess.activeSelf);
		Assert.True(w.Camera.localPosition.z < -5f);  // the camera pulled out for the stats
		Host.Run(1.5f);
		Assert.Equal("+10", w.Stats.CarIcons[0].GetComponentsInChildren<TextMeshPro>()[1].text);
		Assert.True(w.Camera.localPosition.z > -5f);  // and eased back in by the rig

		// Each event won adds 10; the icon passes the line after the ninth.
		Vector3 start = Vector3.zero;
		bool keptStart = false;
		for (int e = 2; e <= 9; e++) {
			RunUntil(w.Control, WareControl.State.Event);
			Assert.Equal((9999f, 0f), (mine.Score, mine.NewWarePoints));  // no finish nor new points yet this event
			keptStart |= w.Room.Car.transform.position == start;
			start = w.Room.Car.transform.position;
			Host.Run(2.5f);
			Finish(w);
			for (int i = 0; i < 1000 && w.Control.CurrentState == WareControl.State.Event; i++) Host.Frame();
		}
		RunUntil(w.Control, WareControl.State.Winner);
		Host.Run(1.1f);
		Assert.True(keptStart);  // with the bound i a start never stayed put
		Assert.True(w.Room.Car.WinnerCar);
		Assert.True(w.Camera.localPosition.z < -20f);  // pulled out wide over the pillar
		Assert.Equal("Can Me park the Perfect Park?!", w.Control.WinnerText.text);
		Assert.True(Vector3.Distance(w.Control.WinnerPillar.transform.position, w.Room.Car.transform.position) < 0.5f);  // on the pillar
		Assert.Equal(0f, mine.WarePoints);
		Assert.Empty(w.Builder.GetComponentsInChildren<MapPiece>());
	}
}
