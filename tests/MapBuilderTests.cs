/*
 * Drives the map builder's build mode with simulated buttons, axes and frames. BuildScene wires a
 * car, a camera rig holding CarCamera and BuildCamera, a builder whose MapPiece prefab has four
 * child pieces on the Build layer, and a cursor carrying MapBuildControls. The cursor is activated
 * only after all of its references are set, and one frame is then run. The tests read the
 * builder's child MapPiece components to see what was spawned, snapped or removed.
 */
using System.Linq;
using pelberia;
using StandIns;
using UnityEngine;
using Xunit;

/// <summary>J06: build mode entered and left, pieces spawned, moved, deleted, laid along the grid and cleaned.</summary>
public class MapBuilderTests {
	// The Control object with its chat, and a map-building scene: the car, the camera rig holding
	// CarCamera and BuildCamera, the builder with its piece prefab, and the build cursor.
	static MapBuildControls BuildScene() {
		GameControl game = Common.Control();
		Common.Chat(game);
		int layer = LayerMask.NameToLayer("Build");

		var car = new GameObject("Car");
		car.AddComponent<Rigidbody>().useGravity = false;
		car.AddComponent<Racecar>();
		var rig = new GameObject("CameraRig");
		rig.transform.position = new Vector3(0, 5, -20);
		rig.AddComponent<CarCamera>().Target = car.transform;
		rig.AddComponent<BuildCamera>().enabled = false;
		GameObject cam = Child(rig, "Camera");
		(cam.tag, _) = ("MainCamera", cam.AddComponent<Camera>());

		GameObject prefab = Host.Prefab("MapPiece");
		MapPiece piece = prefab.AddComponent<MapPiece>();
		// The layer index becomes a bit mask; if the layer were 8, the mask would be 1 << 8 = 256.
		piece.BuildLayer = 1 << layer;
		piece.Pieces = new[] { "Road", "Ramp", "Big", "Loop" }.Select(n => Child(prefab, n)).ToArray();
		foreach (GameObject p in piece.Pieces) { p.layer = layer; p.AddComponent<BoxCollider>(); }
		var builder = new GameObject("MapBuilder").AddComponent<MapBuilder>();
		builder.MapPiecePrefab = prefab;

		var cursor = new GameObject("BuildControls") { tag = "MapBuildControls" };
		cursor.SetActive(false);
		MapBuildControls controls = cursor.AddComponent<MapBuildControls>();
		(controls.BuildLayer, controls.MapBuilder, controls.LocalCar) = (1 << layer, builder, car.GetComponent<Racecar>());
		(controls.CarCam, controls.BuildCam) = (rig.GetComponent<CarCamera>(), rig.GetComponent<BuildCamera>());
		(controls.BuildMenu, controls.SelectToOpen) = (new GameObject("BuildMenu"), new GameObject("SelectToOpen"));
		builder.BuildControls = controls;
		cursor.SetActive(true);
		Host.Frame();
		return controls;
	}

	static GameObject Child(GameObject parent, string name) {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	/// <summary>
	/// The button is down for one frame and up for the next, so the press and the release each fall
	/// on their own frame.
	/// </summary>
	static void Press(string action) { Host.SetButton(action, true); Host.Frame(); Host.SetButton(action, false); Host.Frame(); }

	/// <summary>
	/// Only pieces parented under the builder are counted; a destroyed piece drops out of the
	/// result.
	/// </summary>
	static MapPiece[] Pieces(MapBuildControls c) => c.MapBuilder.GetComponentsInChildren<MapPiece>();

	[Fact]
	public void BuildModeFreezesCarSpawnsMovesDeletesAndRestores() {
		MapBuildControls controls = BuildScene();
		Rigidbody car = controls.LocalCar.Rb;
		car.velocity = new Vector3(3, 0, 4);
		car.angularVelocity = new Vector3(0, 1, 0);

		Press("BuildToggle");
		Vector3 carPos = car.transform.position;
		Assert.True(controls.building);
		Assert.True(car.isKinematic);
		Assert.Equal(Vector3.zero, car.velocity);
		Assert.False(controls.CarCam.enabled);
		Assert.True(controls.BuildCam.enabled);
		Assert.Equal(controls.transform, controls.BuildCam.Target);

		Press("BuildSpawn");
		MapPiece piece = Assert.Single(Pieces(controls));
		Assert.True(piece.Active);
		Assert.Equal(piece.transform, controls.SelectedPiece);
		Vector3 camBefore = controls.BuildCam.transform.position;
		Host.SetAxis("Horizontal", 1f);
		Host.Frames(5);
		Host.SetAxis("Horizontal", 0f);
		Assert.True(piece.transform.position.x > 3f);
		Assert.Equal(piece.transform.position, controls.transform.position); // the cursor rides along
		Assert.Equal(piece.transform, controls.BuildCam.Target);
		Assert.True(Vector3.Distance(controls.BuildCam.transform.position, piece.transform.position) < Vector3.Distance(camBefore, piece.transform.position));

		Press("BuildDelete");
		Assert.Empty(Pieces(controls));
		Assert.Null(controls.SelectedPiece);
		Assert.Equal(carPos, car.transform.position);

		// The button is not released here; a single frame with it held is enough to leave build
		// mode.
		Host.SetButton("BuildToggle", true);
		Host.Frame();
		Assert.False(controls.building);
		Assert.False(car.isKinematic);
		Assert.True(controls.CarCam.enabled);
		Assert.False(controls.BuildCam.enabled);
		// The velocity from before build mode is expected back, so the controls must have kept it
		// while the body was kinematic and zeroed.
		Assert.Equal(new Vector3(3, 0, 4), car.velocity);
		Assert.True(car.angularVelocity.y > 0.9f);
	}

	[Fact]
	public void HeldSpawnLaysGridAndCleansStackedPiece() {
		MapBuildControls controls = BuildScene();
		Press("BuildToggle");

		// Dragged forward with spawn held, pieces snap to the 10-unit grid and a new one follows;
		// dragged back, the new piece lands on the first cell and the duplicate there is removed.
		Host.SetButton("BuildSpawn", true);
		Host.SetAxis("Vertical", 1f);
		Host.Frame();
		// cell1 is one 10-unit grid step ahead of the first piece; a spawn at z = 0 puts cell1 at
		// z = 10.
		Vector3 cell1 = Assert.Single(Pieces(controls)).transform.position + Vector3.forward * 10f;
		// 0.54 s must carry the cursor over two cells: inactive pieces are expected at cell1 and
		// at cell1 + 10, with an active one still following.
		Host.Run(0.54f);
		MapPiece first = Assert.Single(Pieces(controls), p => p.transform.position == cell1 && !p.Active);
		Assert.Contains(Pieces(controls), p => p.transform.position == cell1 + Vector3.forward * 10f && !p.Active);
		Assert.Contains(Pieces(controls), p => p.Active);
		Host.SetAxis("Vertical", -1f);
		Host.Run(0.5f);
		// Unity's overloaded == makes a destroyed object equal null, so this checks that the
		// duplicate on cell1 was destroyed.
		Assert.True(first == null);
		Assert.Single(Pieces(controls), p => p.transform.position == cell1);

		// A 30-unit tile (type 2) also moves the cursor onto its new cell.
		controls = BuildScene();
		controls.MapBuilder.CurrentPieceNr = 2;
		Press("BuildToggle");
		Host.SetButton("BuildSpawn", true);
		Host.SetAxis("Horizontal", 1f);
		Host.Frame();
		Vector3 cell = Assert.Single(Pieces(controls)).transform.position + Vector3.right * 30f;
		// Up to 60 frames are run, stopping early once an inactive piece lies exactly 30 units to
		// the right.
		for (int i = 0; i < 60 && !Pieces(controls).Any(p => p.transform.position == cell && !p.Active); i++) Host.Frame();
		Assert.True(controls.transform.position == cell);
	}
}
