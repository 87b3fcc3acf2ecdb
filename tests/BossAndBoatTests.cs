using System.Linq;
using StandIns;
using UnityEngine;
using Photon.Pun;
using Xunit;

/// <summary>J24: a boss hurt and killed sinks its island and sends the boat on; a wipe and the distance reset it.</summary>
public class BossAndBoatTests {
	class World { public BossHealth Boss; public Health Hp; public IslandSink Island; public Boat Boat; public Transform Port1, Rig; public GameObject Scenery; }

	// The boat level as its scene holds it, in a room with this client master: the witch and her copy,
	// the bosses' root with WipeCheck, an island (IslandSink, DisableThisOnDist) holding its scenery
	// and its boss, and the boat at the first of its two ports.
	static World Build() {
		UfoBossTests.Arena(new Vector3(0, 1, 0));
		var w = new World { Rig = GameObject.Find("CameraRig").transform };
		var bosses = new GameObject("Bosses");
		var wipe = bosses.AddComponent<WipeCheck>();
		wipe.PV = bosses.AddComponent<PhotonView>();
		GameObject island = UfoBossTests.Child(bosses, "Island");
		island.transform.position = new Vector3(0, 0, 60);
		w.Island = island.AddComponent<IslandSink>();
		w.Scenery = UfoBossTests.Child(island, "Scenery");
		w.Boss = UfoBossTests.Boss(island.transform, new Vector3(0, 10, 60), 3f);
		w.Boss.DeadBossFX = Host.Prefab("BossFX");
		w.Hp = w.Boss.GetComponent<Health>();
		var dist = island.AddComponent<DisableThisOnDist>();
		(dist.DisableThis, dist.Boss, dist.ISink) = (w.Scenery, w.Boss.gameObject, w.Island);

		w.Port1 = new GameObject("Port1").transform;
		w.Port1.position = new Vector3(300, 0, 0);
		w.Boat = wipe.Boat = w.Boss.Boat = Boat(new GameObject("Port0").transform, w.Port1);
		Host.Frame();
		return w;
	}

	// The boat that carries the witches between the bosses' ports, starting at the first.
	internal static Boat Boat(params Transform[] ports) {
		var go = new GameObject("Boat");
		go.AddComponent<Rigidbody>().useGravity = false;
		go.AddComponent<PhotonView>();
		Boat boat = go.AddComponent<Boat>();
		(boat.BoatMesh, boat.Water, boat.BoatPoints) = (UfoBossTests.Child(go, "Mesh").transform, new GameObject("Water").transform, ports);
		return boat;
	}

	[Fact]
	public void KilledBossSinksItsIslandAndTheBoatSailsToTheNextPort() {
		World w = Build();
		w.Hp.RecieveDamage(1f);
		Host.Frame();
		Assert.Equal(2f / 3f, w.Boss.HealthBar.localScale.x, 4);

		w.Hp.RecieveDamage(3f);
		Host.Frame();
		Assert.True(w.Boss.Dead);
		Assert.Contains(Host.PhotonSentRpcs, r => r.Method == "Die");
		Assert.Equal(1, (int)Host.PhotonSentRpcs.Last(r => r.Method == "RPCNextPort").Args[0]);
		Assert.True(GameControl.control.bossJustDied > 0f);
		Assert.NotNull(GameObject.Find("BossFX(Clone)"));
		Host.Run(14f);
		Assert.True(w.Boss.transform.position.y < 0f); // fell
		Assert.True(w.Boat.transform.position.magnitude < 1f); // still in port for 15 s
		Assert.Null(GameObject.Find("BossFX(Clone)"));

		Host.Run(6f);
		Assert.True(w.Island.transform.position.y < -9f);
		Assert.True(Vector3.Distance(w.Boat.transform.position, w.Port1.position) < 10f); // there, holding about it
	}

	[Fact]
	public void DistanceDisablesAndRestoresAndAWipeResetsTheBosses() {
		World w = Build();
		w.Hp.RecieveDamage(4f);
		Host.Run(16f);
		w.Rig.position = new Vector3(0, 0, 200); // out of the island's reach
		Host.Frame();
		Assert.False(w.Scenery.activeSelf || w.Boss.gameObject.activeSelf);
		Assert.Equal(new Vector3(0, 0, 60), w.Island.transform.position); // unsunk
		w.Rig.position = Vector3.zero;
		Host.Frame();
		Assert.True(w.Scenery.activeSelf && w.Boss.gameObject.activeSelf && !w.Boss.Dead);
		Assert.Equal(3f, w.Hp.HitPoints);
		Assert.Equal(new Vector3(0, 10, 60), w.Boss.transform.position);

		Host.PhotonAddPlayer("Other"); // two witches: damage is cut by 1 + 2 x 0.3
		Host.Frame();
		w.Hp.RecieveDamage(1.6f);
		Assert.Equal(2f, w.Hp.HitPoints, 4);
		Host.Run(3f);
		Assert.DoesNotContain(Host.PhotonSentRpcs, r => r.Method == "AddLine");
		Object.FindObjectOfType<DummyWitch>().WitchDeadOrAlive(true); // as her WitchHealth does on her death
		Host.Run(1.1f);
		Assert.Contains(Host.PhotonSentRpcs, r => r.Method == "AddLine" && (string)r.Args[0] == "witches dead");
		Assert.Equal(2f, w.Hp.HitPoints, 4);
		Host.Run(3f);
		Assert.Contains(Host.PhotonSentRpcs, r => r.Method == "RPCResetEverything");
		Assert.Equal(3f, w.Hp.HitPoints);
	}
}
