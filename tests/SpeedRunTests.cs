using System.IO;
using pelberia;
using StandIns;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>J08: a speed run on a bundled map: menu, countdown, release, gate, rewind, finish and its log.</summary>
public class SpeedRunTests {
	// The Control object with its chat, a map builder whose piece types are a road, a gate and a goal,
	// and the player's car.
	static (MapBuilder, Racecar) RunnerScene() {
		GameControl game = Common.Control();
		Host.AddScene("runnerscene", null);
		Host.LoadScene(1);
		Common.Chat(game);
		new GameObject("EventSystem").AddComponent<EventSystem>();

		GameObject piece = Host.Prefab("MapPiece");
		GameObject gate = Child(piece, "Gate"), goal = Child(piece, "Goal");
		gate.AddComponent<BoxCollider>().isTrigger = true;
		gate.AddComponent<GateCheckpoint>();
		goal.AddComponent<BoxCollider>();
		goal.AddComponent<WareGoal>().ExplodeFX = Host.Prefab("ExplodeFX");
		piece.AddComponent<MapPiece>().Pieces = new[] { Child(piece, "Road"), gate, goal };
		var mapGo = new GameObject("Map");
		MapBuilder builder = mapGo.AddComponent<MapBuilder>();
		MapSaveLoad saveLoad = mapGo.AddComponent<MapSaveLoad>();
		(builder.MapPiecePrefab, builder.MapSaveLoad, saveLoad.MapBuilder, saveLoad.MapName) = (piece, saveLoad, builder, "");

		var carGo = new GameObject("Car");
		carGo.transform.position = new Vector3(0, 1, -10);
		carGo.AddComponent<Rigidbody>();
		Racecar car = carGo.AddComponent<Racecar>();
		Child(carGo, "Body").AddComponent<BoxCollider>();
		Host.Frame();
		return (builder, car);
	}

	static GameObject Child(GameObject parent, string name) {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// A road, a gate and a goal in a row, spawned by the builder.
	static void BuildRoad(MapBuilder builder) {
		for (int i = 0; i < 3; i++) {
			builder.CurrentPieceNr = i;
			builder.SpawnNewPiece(new Vector3(0, 0, 50 * i), Quaternion.identity).Active = false;
		}
		Host.Frame();
	}

	static Collider Body(Racecar car) => car.GetComponentInChildren<Collider>();
	static void Finish(GameObject goal, Racecar car) =>
		Host.Collide(goal, new Collision(Body(car), Vector3.forward * 20, new ContactPoint(goal.transform.position, Vector3.up)));

	static void Press(string action) {
		Host.SetButton(action, true);
		Host.Frame();
		Host.SetButton(action, false);
	}

	[Fact]
	public void RunOnBundledMapCountsDownReleasesRewindsToGateAndLogsFinish() {
		(MapBuilder builder, Racecar car) = RunnerScene();
		// The bundled map is one saved through MapSaveLoad.
		BuildRoad(builder);
		builder.MapSaveLoad.SaveMap("Canyon", false);
		var canyon = new TextAsset(File.ReadAllText(Path.Combine(Application.persistentDataPath, "Canyon.txt"))) { name = "Canyon" };
		builder.DeleteMapHolder();

		var runGo = new GameObject("SpdRunThings");
		runGo.SetActive(false);
		SpeedRunningThings run = runGo.AddComponent<SpeedRunningThings>();
		runGo.AddComponent<SpeedRunLogger>();
		run.RunMenu = Child(runGo, "RunMenu");
		run.RunMenu.SetActive(false);
		run.MenuContent = Child(run.RunMenu, "Content");
		run.LoadButtonPrefab = Host.Prefab("LoadButton");
		run.LoadButtonPrefab.AddComponent<Button>();
		run.LoadButtonPrefab.AddComponent<LoadMapButton>();
		Child(run.LoadButtonPrefab, "Label").AddComponent<Text>();
		(run.RunnerCar, run.MapSaveLoad, run.Maps, run.SelectToOpen) = (car, builder.MapSaveLoad, new[] { canyon }, Child(runGo, "SelectToOpen"));
		(run.ClockText, run.TickSound, run.GoFX) = (Child(runGo, "Clock").AddComponent<Text>(), runGo.AddComponent<AudioSource>(), Host.Prefab("GoFX"));
		runGo.SetActive(true);
		Host.Frame();
		car.transform.position = new Vector3(40, 0, 40);

		// The menu lists the bundled map; submitting its button loads it and holds the car at the start.
		Press("BuildMenu");
		Assert.True(run.RunMenu.activeSelf);
		Assert.Equal("Canyon", EventSystem.current.currentSelectedGameObject.GetComponentInChildren<Text>().text);
		Host.Submit();
		Host.Frame();
		Assert.False(run.RunMenu.activeSelf);
		Assert.Equal(3, builder.GetComponentsInChildren<MapPiece>().Length);
		Assert.Equal(new Vector3(0, 1, -10), car.transform.position);
		Host.Run(1f);
		Assert.True(car.Rb.isKinematic);
		Assert.InRange(float.Parse(run.ClockText.text), 0.4f, 0.6f);
		Host.Run(0.6f);
		Assert.False(car.Rb.isKinematic);
		Assert.NotNull(GameObject.Find("GoFX(Clone)"));
		Host.Run(2f);
		Assert.InRange(run.RunTimer, 1.9f, 2.2f);

		// The gate passed is where Rewind restarts the run.
		GameObject gate = GameObject.Find("Gate");
		Host.Trigger(gate, Body(car));
		Press("Rewind");
		Assert.Equal(gate.transform.position, car.transform.position);
		Assert.True(car.Rb.isKinematic);
		Host.Run(3f);
		Finish(GameObject.Find("Goal"), car);
		float time = run.RunTimer;
		Host.Run(1f);
		Assert.Equal(time, run.RunTimer);
		Assert.Equal(time.ToString("F3"), run.ClockText.text);
		Assert.Equal(Vector3.zero, car.RespawnPos);
		Assert.Equal(new[] { "v5 - SPDRUN", "[START] - Canyon", "[START] - Canyon", "[FINISH] - Canyon - " + time.ToString("F3") },
			File.ReadAllLines(Path.Combine(Application.persistentDataPath, "SPDRUN-LOG.txt")));

		// A rewound run finishes again; a gate passed is forgotten when the map is loaded anew.
		Press("Rewind");
		Host.Run(3f);
		Finish(GameObject.Find("Goal"), car);
		Assert.StartsWith("[FINISH] - Canyon - ", File.ReadAllLines(Path.Combine(Application.persistentDataPath, "SPDRUN-LOG.txt"))[5]);
		Host.Trigger(gate, Body(car));
		Press("BuildMenu");
		Host.Submit();
		Host.Frame();
		Assert.Equal(new Vector3(0, 1, -10), car.transform.position);
	}

	[Fact]
	public void GatesRecordOncePerRunAndGoalWithNoRunnerStillFinishes() {
		(MapBuilder builder, Racecar car) = RunnerScene();
		BuildRoad(builder);
		builder.CurrentPieceNr = 1;
		builder.SpawnNewPiece(new Vector3(0, 0, 75), Quaternion.identity).Active = false;
		Host.Frame();
		GateCheckpoint[] gates = builder.GetComponentsInChildren<GateCheckpoint>();
		GameObject first = gates[0].gameObject, second = gates[1].gameObject;

		Host.Trigger(first, Body(car));
		Host.Trigger(second, Body(car));
		Host.Trigger(first, Body(car));
		Assert.Equal(second.transform.position, car.RespawnPos);

		// With neither a WareControl nor a SpdRunThings the goal still takes the park and re-arms the gates.
		GameObject goal = builder.GetComponentInChildren<WareGoal>().gameObject;
		Finish(goal, car);
		Assert.False(car.CanPark);
		Assert.Equal(Vector3.zero, car.RespawnPos);
		Assert.NotNull(GameObject.Find("ExplodeFX(Clone)"));
		Host.Trigger(first, Body(car));
		Assert.Equal(first.transform.position, car.RespawnPos);
	}
}
