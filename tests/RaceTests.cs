using System.Linq;
using Photon.Pun;
using pelberia;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J11: a race round run by RaceControl and RaceTimer over the cars' network copies.</summary>
public class RaceTests {
	class Race { public OnlineTests.Room Room; public RaceControl Control; public RaceTimer Timer; }

	// The race scene: the online side (OnlineTests.Build), the main camera, and under Control the
	// race object with RaceControl (two start points, winner text, win FX) and RaceTimer (clock text).
	static Race Build(int region) {
		var r = new Race { Room = OnlineTests.Build(region) };
		new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		var go = new GameObject("Race");
		go.transform.SetParent(r.Room.Control.transform);
		var pv = go.AddComponent<PhotonView>();
		r.Control = go.AddComponent<RaceControl>();
		r.Timer = go.AddComponent<RaceTimer>();
		r.Control.PV = r.Timer.PV = pv;
		r.Control.RaceTimer = r.Timer;
		r.Timer.RaceCont = r.Control;
		r.Control.WinFX = Host.Prefab("WinFX");
		r.Timer.GoFX = Host.Prefab("GoFX");
		r.Control.WinnerText = new GameObject("WinnerText").AddComponent<Text>();
		r.Timer.ClockText = new GameObject("ClockText").AddComponent<Text>();
		r.Timer.LocalCar = r.Room.Car;
		r.Control.SpawnPoints = new[] { -10f, 10f }.Select(x => {
			var t = new GameObject("Start").transform;
			t.position = new Vector3(x, 2, 50);
			return t;
		}).ToArray();
		return r;
	}

	static void RunUntil(RaceControl race, RaceControl.State state) {
		for (int i = 0; i < 5000 && race.CurrentState != state; i++) Host.Frame();
		Assert.Equal(state, race.CurrentState);
	}

	[Fact]
	public void RoundCountsDownPlacesHoldsReleasesTimesAndCrownsTheFastest() {
		Race r = Build(3);
		Host.Run(1.5f);
		var other = Host.PhotonAddPlayer("Other");
		DummyCar otherCopy = Host.PhotonInstantiateAs(other, "DummyCar", Vector3.zero, Quaternion.identity).GetComponent<DummyCar>();
		RunUntil(r.Control, RaceControl.State.Race);
		Assert.Contains(r.Room.Chat.Lines, l => l.StartsWith("Starting 2 player race in: "));

		// Each copy is sent to its shuffled start: this car placed and held there, the other's told (0.5 up).
		DummyCar[] copies = GameObject.Find("Dummies").GetComponentsInChildren<DummyCar>();
		int me = System.Array.IndexOf(copies, r.Room.Car.Dummy), them = System.Array.IndexOf(copies, otherCopy);
		Vector3 start = r.Control.SpawnPoints[me].position;
		Assert.Equal(start, r.Room.Car.transform.position);
		Assert.Contains(Host.PhotonSentRpcs, s => s.Method == "Respawn" && s.View == otherCopy.PV && (Vector3)s.Args[0] == r.Control.SpawnPoints[them].position + Vector3.up * 0.5f);
		Host.Run(1f);
		Assert.True(r.Room.Car.Rb.isKinematic);
		Assert.Equal(start, r.Room.Car.transform.position);
		Assert.Equal(2f, float.Parse(r.Timer.ClockText.text), 1);  // counting down
		// The master's sync, as a client takes it: the master's clock less the time since it was sent.
		float clock = r.Timer.ClockTimer;
		r.Timer.PV.RPC("RPCSyncTime", RpcTarget.All, clock - 0.02f, Online.Things.CurrentTime - 0.02f);
		Assert.Equal(clock - 0.04f, r.Timer.ClockTimer, 3);

		Host.Run(3f);
		Assert.False(r.Room.Car.Rb.isKinematic);  // released after 3 s
		Assert.Equal(1f, float.Parse(r.Timer.ClockText.text), 1);
		otherCopy.Score = 41.5f;  // the other player's finish, as its score sync delivers it

		// This car touches the goal: its clock stops, and the copy takes and sends the time.
		var goal = new GameObject("Goal").AddComponent<WareGoal>();
		goal.transform.SetParent(new GameObject("Map").AddComponent<MapBuilder>().transform);  // the race map's goal piece
		(goal.ExplodeFX, r.Room.Car.Dummy.GoalPartFX) = (Host.Prefab("ExplodeFX"), Host.Prefab("GoalPart"));
		Host.Collide(goal.gameObject, new Collision(r.Room.Car.gameObject.AddComponent<BoxCollider>(), Vector3.forward, new ContactPoint(Vector3.zero, Vector3.up)));
		float time = r.Timer.ClockTimer;
		Host.Run(1f);
		Assert.Equal((time, time), (r.Timer.ClockTimer, r.Room.Car.Dummy.Score));
		Assert.Contains(Host.PhotonSentRpcs, s => s.Method == "RPCSyncScore" && (float)s.Args[0] == time);

		RunUntil(r.Control, RaceControl.State.Winner);
		Assert.Equal("Me is super speed!", r.Room.Chat.Lines.Last());
		Assert.StartsWith("MeMeMe", r.Control.WinnerText.text);
		RunUntil(r.Control, RaceControl.State.Wait);
		Assert.Equal("", r.Control.WinnerText.text);
	}

	[Fact]
	public void ACarThatDidNotFinishNeverWinsAndTheShuffleCanKeepAStart() {
		Race r = Build(0);
		bool keptStart = false;
		Vector3 last = Vector3.zero;
		for (int round = 0; round < 4; round++) {
			RunUntil(r.Control, RaceControl.State.Race);
			Assert.Equal(9999f, r.Room.Car.Dummy.Score);  // no finish yet this round
			keptStart |= r.Room.Car.transform.position == last;
			last = r.Room.Car.transform.position;
			RunUntil(r.Control, RaceControl.State.Winner);
			Assert.Equal("NOBODY WINS", r.Room.Chat.Lines.Last());
		}
		Assert.True(keptStart);  // with the bound i the car's start always changed
	}
}
