using System.Linq;
using boatbuds;
using Photon.Pun;
using Photon.Realtime;
using pelberia;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J18: a duel started by the trigger, its shrinking floor, and its end by a win or a loss.</summary>
public class DuelTests {
	class Arena { public DuelThings Duel; public ShrinkingCubes Cubes; public WitchMovement Witch; public GameObject Portal; }

	// The base scene with the duel: the witch's world (WitchMovementTests), the camera rig, the
	// connection, the base and duel maps, the floor of shrinking cubes and the trigger that starts it.
	static Arena Build() {
		WitchMovementTests.World();
		Online.Things.photonView = Online.Things.gameObject.AddComponent<PhotonView>();
		GameObject.FindWithTag("Chat").AddComponent<RoomChatLogger>();
		Transform cam = Camera.main.transform;
		var rig = new GameObject("CameraRig");
		rig.SetActive(false);
		cam.SetParent(rig.transform);
		var bud = rig.AddComponent<BudCamera>();
		bud.cameraTransform = cam;
		bud.TTding = bud.TTTding = Point(new Vector3(0, 3, -8));
		rig.SetActive(true);
		var a = new Arena { Witch = WitchMovementTests.Witch(new Vector3(0, 0.5f, 0)) };

		var duelObj = new GameObject("Duel");
		duelObj.transform.position = new Vector3(100, 0, 0);
		a.Duel = duelObj.AddComponent<DuelThings>();
		a.Duel.PV = duelObj.AddComponent<PhotonView>();
		a.Duel.StateText = new GameObject("StateText").AddComponent<Text>();
		a.Duel.LocalWitchMove = a.Witch;
		a.Duel.LocalWitchHealth = a.Witch.GetComponent<WitchHealth>();
		a.Duel.SpawnPoints = new[] { Point(new Vector3(95, 0.5f, 0)), Point(new Vector3(105, 0.5f, 0)) };
		a.Duel.BackToBasePoint = Point(new Vector3(0, 0.5f, -10));
		a.Duel.Connect = new GameObject("Network").AddComponent<ConnectThings>();
		a.Duel.BaseMap = new GameObject("BaseMap");
		a.Duel.DuelMap = new GameObject("DuelMap");
		a.Duel.SpaceBGM = new GameObject("SpaceBGM").AddComponent<AudioSource>();
		a.Duel.DuelBGM = new GameObject("DuelBGM").AddComponent<AudioSource>();

		GameObject cube = Host.Prefab("Cube");
		cube.AddComponent<BoxCollider>().size = new Vector3(18, 1, 18);
		cube.AddComponent<ShrinkCube>();
		var cubesObj = new GameObject("ShrinkingCubes");
		a.Cubes = cubesObj.AddComponent<ShrinkingCubes>();
		a.Cubes.PV = cubesObj.AddComponent<PhotonView>();
		a.Cubes.CubePrefabs = new[] { cube };
		a.Cubes.DuelMap = a.Duel.DuelMap;
		a.Duel.ShrinkCubes = a.Cubes;

		a.Portal = new GameObject("DuelPortal");
		a.Portal.AddComponent<BoxCollider>().isTrigger = true;
		a.Portal.AddComponent<DuelStartTrigger>().Duel = a.Duel;
		Host.Frame();
		return a;
	}

	static Transform Point(Vector3 at) {
		var p = new GameObject("Point").transform;
		p.position = at;
		return p;
	}

	static ShrinkCube[] Floor(Arena a) => a.Cubes.GetComponentsInChildren<ShrinkCube>();

	// The witch enters the portal, the duel room is made, a second player joins and the duel starts.
	static Player Begin(Arena a) {
		Host.Trigger(a.Portal, a.Witch.GetComponent<Collider>());
		WitchMovementTests.Run(1f, a.Witch);
		Assert.Equal("WAITING", a.Duel.StateText.text);
		Player rival = Host.PhotonAddPlayer("Rival");
		WitchMovementTests.Run(0.1f, a.Witch);
		return rival;
	}

	[Fact]
	public void DuelStartsFloorSpawnsAndRivalLeavingWins() {
		Arena a = Build();
		Player rival = Begin(a);
		Assert.Equal("duel", PhotonNetwork.CurrentRoom.CustomProperties["Level"]);
		Assert.True(PhotonNetwork.IsMasterClient && !PhotonNetwork.CurrentRoom.IsOpen);
		Assert.Equal("GET READY", a.Duel.StateText.text);
		Assert.Equal(new Vector3(95, 0.5f, 0), a.Witch.transform.position);
		Assert.True(a.Witch.Rb.isKinematic && a.Duel.DuelBGM.isPlaying);
		Assert.Empty(Floor(a));

		// Released after 3 s: the first cube takes the duel map's place.
		WitchMovementTests.Run(3f, a.Witch);
		Assert.False(a.Witch.Rb.isKinematic);
		ShrinkCube first = Assert.Single(Floor(a));
		Assert.Equal(new Vector3(100, 0, 0), first.transform.position);
		Assert.False(a.Duel.DuelMap.activeSelf);
		// Then a cube 18 units on every 5, 5.5, 6 ... s, each sent to the rival.
		WitchMovementTests.Run(5f, a.Witch);
		Assert.Equal(2, Floor(a).Length);
		Assert.Equal(18f, Vector3.Distance(Floor(a)[1].transform.position, first.transform.position), 3);
		WitchMovementTests.Run(5.5f, a.Witch);
		Assert.Equal(3, Floor(a).Length);
		Assert.Equal(3, Host.PhotonSentRpcs.Count(r => r.Method == "RPCSpawnCube"));

		// The rival leaves: WINNER, and 2 s later the floor is gone and the witch is back at base.
		Host.PhotonRemovePlayer(rival);
		WitchMovementTests.Run(0.1f, a.Witch);
		Assert.Equal("WINNER", a.Duel.StateText.text);
		WitchMovementTests.Run(2.1f, a.Witch);
		Assert.Empty(Floor(a));
		Assert.False(a.Cubes.Active);
		Assert.True(a.Duel.BaseMap.activeSelf && !a.Duel.DuelMap.activeSelf);
		Assert.False(PhotonNetwork.IsConnected);
		Assert.Equal("", a.Duel.StateText.text);
		Vector3 at = a.Witch.transform.position;  // put at the base point, then popped up and back out of it
		Assert.True(Mathf.Abs(at.x) < 0.01f && at.z < -10f && at.y > 0.5f && a.Witch.Rb.velocity.y > 0f);
		Assert.True(a.Duel.SpaceBGM.isPlaying && !a.Duel.DuelBGM.isPlaying);
	}

	[Fact]
	public void LoneMasterLeavesAndJoinsAnotherDuelRoom() {
		Arena a = Build();
		Host.Trigger(a.Portal, a.Witch.GetComponent<Collider>());
		WitchMovementTests.Run(1f, a.Witch);
		Assert.True(PhotonNetwork.IsMasterClient);
		Host.PhotonOpenRoom("other duel", new ExitGames.Client.Photon.Hashtable { { "Level", "duel" } }, 7);
		WitchMovementTests.Run(30f, a.Witch);
		Assert.Equal("other duel", PhotonNetwork.CurrentRoom.Name);
		Assert.Equal("WAITING", a.Duel.StateText.text);
	}

	[Fact]
	public void DeathLosesAndStopsTheFloor() {
		Arena a = Build();
		Begin(a);
		WitchMovementTests.Run(3.1f, a.Witch);
		Assert.Single(Floor(a));
		a.Witch.transform.position = new Vector3(100, -30, 0);  // she falls off the floor and drowns
		WitchMovementTests.Run(1f, a.Witch);
		Assert.True(a.Duel.LocalWitchHealth.Dead);
		Assert.Equal("LOSS", a.Duel.StateText.text);
		WitchMovementTests.Run(2f, a.Witch);
		Assert.Empty(Floor(a));
		Assert.False(a.Cubes.Active || PhotonNetwork.IsConnected);
		Assert.True(a.Duel.BaseMap.activeSelf);
	}
}
