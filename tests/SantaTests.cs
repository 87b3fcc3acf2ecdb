using System.Linq;
using Photon.Pun;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J17: the Santa rocket in a room: it waits, launches with the witch on board, flies, drops her to
/// deliver; a drop-off counts and lists the delivery; the end of Deliver shows the points.</summary>
public class SantaTests {
	class Scene { public WitchMovement Witch; public SantaRocket Rocket; public DeliveryScoreboard Board; public DeliveryTrigger Drop; }

	/// <summary>The witch (with her copy and boat camera), the rocket "SantaRocket" (lid, spinner, fire,
	/// texts, two fly targets far apart) and a drop-off near the first target. In a room, this client master.</summary>
	static Scene Build() {
		var s = new Scene { Witch = PartyTests.Witch() };
		var go = new GameObject("SantaRocket");
		go.SetActive(false);
		go.transform.position = new Vector3(1, 0, 0);
		s.Rocket = go.AddComponent<SantaRocket>();
		s.Board = go.AddComponent<DeliveryScoreboard>();
		s.Rocket.PV = s.Board.PV = go.AddComponent<PhotonView>();
		var rb = go.AddComponent<Rigidbody>();
		rb.isKinematic = true;
		Transform P(string name, Vector3 at) => PartyTests.Point(name, at, go.transform);
		s.Rocket.RocketLid = P("Lid", Vector3.zero);
		s.Rocket.OpenLid = P("OpenLid", Vector3.zero);
		s.Rocket.OpenLid.localRotation = Quaternion.Euler(-90, 0, 0);
		s.Rocket.CloseLid = P("CloseLid", Vector3.zero);
		s.Rocket.Spinny = P("Spinny", Vector3.zero);
		s.Rocket.FlyTargets = new[] { PartyTests.Point("Chimney0", new Vector3(200, 40, 0)), PartyTests.Point("Chimney1", new Vector3(-200, 40, 0)) };
		s.Rocket.WitchMove = s.Witch;
		s.Rocket.BudCam = PartyTests.BudCam(s.Witch.Rb);
		s.Rocket.BudCam.RocketRb = rb;
		s.Rocket.FirePart = P("Fire", Vector3.zero).gameObject.AddComponent<ParticleSystem>();
		s.Rocket.ClockText = new GameObject("Clock").AddComponent<Text>();
		s.Rocket.WinnerText = new GameObject("Winner").AddComponent<Text>();
		s.Rocket.DeliveryText = new GameObject("Delivery").AddComponent<Text>();
		s.Rocket.LaunchFX = Host.Prefab("LaunchFX");
		go.SetActive(true);
		var drop = PartyTests.Point("House", new Vector3(190, 30, 10));
		drop.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		s.Drop = drop.gameObject.AddComponent<DeliveryTrigger>();
		PartyTests.Copy(s.Witch);
		GameControl.control.playerName = "Pel";
		PartyTests.Join(s.Witch);
		return s;
	}

	static void Run(Scene s, float seconds) => WitchMovementTests.Run(seconds, s.Witch);
	static void RunUntil(Scene s, SantaRocket.State st) { for (int i = 0; i < 6000 && s.Rocket.CurrentState != st; i++) Run(s, 0.02f); }
	// She enters the drop-off.
	static void Deliver(Scene s) {
		s.Witch.transform.position = s.Drop.transform.position;
		Host.Trigger(s.Drop.gameObject, s.Witch.GetComponent<Collider>());
	}

	[Fact]
	public void RocketLaunchesFliesDropsTheWitchAndCountsTheDelivery() {
		Scene s = Build();
		Run(s, 3f);
		// The witch stands beside it: after its 2 s wait the rocket launches with her on board.
		Assert.Equal(SantaRocket.State.Fly, s.Rocket.CurrentState);
		Assert.True(s.Witch.Rb.isKinematic);
		Assert.True(s.Rocket.BudCam.Rocketing);
		Assert.True(s.Rocket.FirePart.emission.enabled);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "LaunchFX(Clone)");
		Assert.True(s.Witch.DummyWitch.Hidden);
		Run(s, 8f);
		Assert.True(s.Rocket.transform.position.x > 60f && s.Rocket.transform.position.y > 40f, "on its arc: " + s.Rocket.transform.position);
		Assert.True(Vector3.Distance(s.Rocket.transform.position + s.Rocket.transform.up * 2f, s.Witch.transform.position) < 1f);  // riding it

		// At the target she is dropped with her present to deliver, the clock showing.
		RunUntil(s, SantaRocket.State.Deliver);
		Run(s, 0.02f);
		Assert.True(Vector3.Distance(s.Rocket.transform.position, s.Rocket.FlyTargets[0].position) < 0.5f);
		Assert.False(s.Witch.Rb.isKinematic);
		Assert.True(s.Witch.XmasPresent.activeSelf);
		Assert.Contains(Host.PhotonSentRpcs, r => r.Method == "RPCXmasPresentToggle" && (bool)r.Args[0]);
		Assert.StartsWith("66.", s.Rocket.ClockText.text);

		// A drop-off: counted once, listed with her name and the time left, the present handed over.
		Run(s, 1f);
		Deliver(s);
		Deliver(s);
		Assert.Equal(1, s.Rocket.DeliveryCount);
		Assert.False(s.Witch.XmasPresent.activeSelf);
		Assert.True(s.Witch.Hook.Hooked);
		ScoreboardInfo entry = Assert.Single(s.Board.DeliveryList);
		Assert.Equal("Pel", entry.SantaName);
		Assert.Contains(Host.PhotonSentRpcs, r => r.Method == "RPCDeliveryComplete" && (string)r.Args[0] == "Pel");
		Host.Frame();
		Assert.Contains(Host.Labels, l => l.StartsWith("Pel - 65."));

		// The end of Deliver: the points shown, and the rocket flies on to the next target.
		RunUntil(s, SantaRocket.State.Fly);
		Assert.Equal("XMAS SAVED! \n GOOD SANTA! \n +1 SANTA POINTS!", s.Rocket.DeliveryText.text);
		Assert.Equal(1, s.Rocket.CurrentTarget);
		Assert.Empty(s.Board.DeliveryList);
	}

	[Fact]
	public void WaitsForTheWitchReArmsTheDropOffEachFlightWrapsTheTargetsAndCancelsAnEmptyRound() {
		Scene s = Build();
		s.Witch.transform.position = new Vector3(10, 0.5f, 0);
		Run(s, 4f);
		Assert.Equal(SantaRocket.State.Wait, s.Rocket.CurrentState);
		s.Witch.transform.position = new Vector3(0, 0.5f, 0);

		// Two rounds with a delivery each: the drop-off is re-armed by the flight between them.
		for (int target = 0; target < 2; target++) {
			RunUntil(s, SantaRocket.State.Deliver);
			Assert.Equal(target, s.Rocket.CurrentTarget);
			Run(s, 1f);
			Deliver(s);
			Assert.Equal(1, s.Rocket.DeliveryCount);
			RunUntil(s, SantaRocket.State.Fly);
			Assert.Equal("XMAS SAVED! \n GOOD SANTA! \n +1 SANTA POINTS!", s.Rocket.DeliveryText.text);
		}
		// After the last target the first comes again; a round with no delivery is cancelled.
		Assert.Equal(0, s.Rocket.CurrentTarget);
		RunUntil(s, SantaRocket.State.Deliver);
		RunUntil(s, SantaRocket.State.Fly);
		Assert.Equal("xmas cancelled", s.Rocket.DeliveryText.text);
	}
}
