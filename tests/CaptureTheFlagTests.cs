/*
 * Tests capture the flag in the horse arena. Build extends DemonStreakTests' arena with a callback
 * that gives each horse copy its team parts, then adds the mode, its balancer, the flag, two bases
 * and the score texts, and brings in a rival. The tests drive play through Host.Trigger contacts
 * and through RPCs sent as if from remote clients. They then read the mode's carrier, the flag's
 * position, the score texts, the chat lines and the sent RPCs. Players reads team membership after
 * a rebalance.
 */
using System.Linq;
using Photon.Pun;
using pelberia;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J14: the flag picked up, carried and captured, the score, and the teams re-balanced after a win.</summary>
public class CaptureTheFlagTests {
	/// <summary>
	/// Besides the arena and mode, the tests keep the flag's collider and each base's collider,
	/// since a trigger contact with these is how a pick-up or capture is fired.
	/// </summary>
	class Field { public DemonStreakTests.Arena Arena; public CTFMode Ctf; public Collider Flag, BlueBase, RedBase; }

	/// <summary>
	/// Makes a named object under the given parent; Build passes null for objects that need no
	/// parent.
	/// </summary>
	static GameObject Child(string name, Transform parent) {
		var go = new GameObject(name);
		go.transform.SetParent(parent);
		return go;
	}

	/// <summary>
	/// A trigger box tagged CaptureZone whose Team sets Blue to the flag and Red to its opposite,
	/// so a base belongs to exactly one side.
	/// </summary>
	static Collider Zone(string name, Vector3 at, bool blue) {
		var zone = new GameObject(name) { tag = "CaptureZone" };
		zone.transform.position = at;
		Team t = zone.AddComponent<Team>();
		(t.Blue, t.Red) = (blue, !blue);
		var box = zone.AddComponent<BoxCollider>();
		box.isTrigger = true;
		return box;
	}

	// The horse arena (DemonStreakTests) with the flag game: each copy carries its Team, FlagHolder and
	// pick-up trigger (blue at first); under Control the CTFMode and TeamBalance; the flag on its stand,
	// both bases, the score texts. Connected with the rival's copy in.
	static Field Build() {
		var f = new Field();
		// Team and FlagHolder share the copy's PhotonView, so their RPCs go through that copy's
		// view. RedFlag and BlueFlag are children of the copy, which is what the rebalance test
		// checks when it shows one and hides the other.
		f.Arena = DemonStreakTests.Build(p => {
			var team = p.AddComponent<Team>();
			var holder = p.AddComponent<FlagHolder>();
			team.PV = holder.PV = p.GetComponent<PhotonView>();
			team.Holder = holder;
			team.Blue = true;
			team.RedFlag = Child("RedFlag", p.transform);
			team.BlueFlag = Child("BlueFlag", p.transform);
			holder.Team = team;
			holder.FlagHoldingPoint = Child("FlagHoldingPoint", p.transform).transform;
			holder.PickUpFx = Host.Prefab("PickUpFx"); holder.DropFx = Host.Prefab("DropFx"); holder.CaptureFx = Host.Prefab("CaptureFx");
			p.AddComponent<FlagPickupTrigger>().FlagHolder = holder;
		});
		Transform control = f.Arena.Room.Control.transform;
		var balance = Child("TeamBalance", control).AddComponent<TeamBalance>();
		balance.BlueSpawn = Child("BlueSpawn", null).transform;
		balance.RedSpawn = Child("RedSpawn", null).transform;
		GameObject ctfObj = Child("CTF", control);
		f.Ctf = ctfObj.AddComponent<CTFMode>();
		f.Ctf.PV = ctfObj.AddComponent<PhotonView>();
		f.Ctf.Balance = balance;
		f.Ctf.BlueText = Child("BlueScore", null).AddComponent<Text>();
		f.Ctf.RedText = Child("RedScore", null).AddComponent<Text>();
		f.Ctf.LocalTeam = Child("LocalTeam", null).AddComponent<Team>();
		f.Ctf.FlagStand = Child("FlagStand", null).transform;
		f.Ctf.FlagStand.position = new Vector3(0, 1, 100);
		var flag = new GameObject("Flag") { tag = "Flag" };
		f.Ctf.Flag = flag.AddComponent<Flag>();
		f.Ctf.Flag.CTF = f.Ctf;
		f.Ctf.Flag.Protecc = Child("Protecc", flag.transform);
		f.Ctf.Flag.Desstroy = Child("Desstroy", flag.transform);
		f.Flag = flag.AddComponent<SphereCollider>();
		f.Flag.isTrigger = true;
		f.BlueBase = Zone("BlueBase", new Vector3(0, 0, -100), true);
		f.RedBase = Zone("RedBase", new Vector3(0, 0, 200), false);
		// Six seconds lets the room be joined and this player's copy spawn before the rival is
		// added at x = 50.
		Host.Run(6f);
		DemonStreakTests.Rival(new Vector3(50, 0, 0));
		return f;
	}

	/// <summary>
	/// Every Team under the object tagged Dummies, one per horse copy, local and remote alike.
	/// </summary>
	static Team[] Players() => GameObject.FindWithTag("Dummies").GetComponentsInChildren<Team>();

	[Fact]
	public void ThreeCapturesWinAndRebalanceTheTeams() {
		Field f = Build();
		OnlineDummy mine = f.Arena.Mine;
		FlagHolder holder = mine.GetComponent<FlagHolder>();
		Assert.Same(f.Arena.HoldingPoint, holder.FlagHoldingPoint);
		// Captures 1 and 2 leave the blue text at "1" and "2". The third wins, and the texts are
		// reset to "0", so its score is checked through the sent RPCSyncScore instead.
		for (int capture = 1; capture <= 3; capture++) {
			Host.Trigger(mine.gameObject, f.Flag);
			Host.Frames(2);
			Assert.Same(holder, f.Ctf.ActiveFlagCarrier);
			Assert.True(holder.Holding && f.Ctf.Flag.Carried && f.Ctf.Flag.Protecc.activeSelf);
			if (capture == 1) {  // carried along with the carriage
				// Moving one of the horse's rigid bodies 40 units back checks that the flag
				// follows the holding point rather than staying where it was picked up.
				f.Arena.Health.RbsToDisable[3].transform.position += new Vector3(0, 0, -40);
				Host.Frame();
				Assert.Equal(f.Arena.HoldingPoint.position, f.Ctf.Flag.transform.position);
			}
			Host.Trigger(mine.gameObject, f.BlueBase);
			Host.Frame();
			Assert.Null(f.Ctf.ActiveFlagCarrier);
			Assert.Equal(f.Ctf.FlagStand.position, f.Ctf.Flag.transform.position);
			if (capture < 3) Assert.Equal(capture.ToString(), f.Ctf.BlueText.text);
		}
		Assert.Contains(Host.PhotonSentRpcs, s => s.Method == "RPCSyncScore" && (int)s.Args[0] == 3);
		// The win message is checked only after one more frame.
		Host.Frame();
		Assert.Contains("Blue winners!!", f.Arena.Room.Chat.Lines);
		Assert.Equal(("0", "0"), (f.Ctf.BlueText.text, f.Ctf.RedText.text));
		Team[] teams = Players();
		Assert.Equal(2, teams.Length);
		Assert.Equal(1, teams.Count(t => t.Red && !t.Blue));
		Assert.Equal(1, teams.Count(t => t.Blue && !t.Red));
		// Exactly two RPCMove calls for two players: one move per player when the sides are
		// reassigned.
		Assert.Equal(2, Host.PhotonSentRpcs.Count(s => s.Method == "RPCMove"));
		Assert.Contains(Host.PhotonSentRpcs, s => s.Method == "RPCRespawn");  // moved: respawned at the new side
		Host.Frame();
		Team red = teams.First(t => t.Red);
		Assert.True(red.RedFlag.activeSelf && !red.BlueFlag.activeSelf);
	}

	[Fact]
	public void CarriedFlagAndWrongBaseRefusedRebalanceIsEvenAndRandom() {
		Field f = Build();
		OnlineDummy mine = f.Arena.Mine;
		FlagHolder theirs = Players().First(t => !t.PV.IsMine).Holder;
		// Arguments (false, true) make the rival red, the opposite of this player.
		DemonStreakTests.FromRemote(theirs.PV, "RPCSyncTeam", false, true);  // the rival plays red
		DemonStreakTests.FromRemote(theirs.PV, "RPCPickUpFlag");
		Host.Trigger(mine.gameObject, f.Flag);
		Host.Frames(2);
		Assert.Same(theirs, f.Ctf.ActiveFlagCarrier);  // carried flags are not taken
		Assert.True(f.Ctf.Flag.Desstroy.activeSelf && !f.Ctf.Flag.Protecc.activeSelf);  // an enemy carries it
		DemonStreakTests.FromRemote(theirs.PV, "RPCDroppedFlag");
		Host.Trigger(mine.gameObject, f.Flag);
		Host.Frames(2);
		// This player is blue and holds the flag, so touching the red base must not score: it
		// stays the carrier and blue stays at "0".
		Host.Trigger(mine.gameObject, f.RedBase);  // the other side's base
		Host.Frame();
		Assert.Same(mine.GetComponent<FlagHolder>(), f.Ctf.ActiveFlagCarrier);
		Assert.Equal("0", f.Ctf.BlueText.text);
		f.Arena.Health.RecieveDamage(10f, "Rival", null, false);  // dying while carrying drops it
		Host.Frame();
		Assert.Null(f.Ctf.ActiveFlagCarrier);
		Assert.Contains(Host.PhotonSentRpcs, s => s.Method == "RPCDroppedFlag");

		// Four players: always two a side, and not always the same two; the bases keep their sides.
		foreach (string n in new[] { "C", "D" })
			Host.PhotonInstantiateAs(Host.PhotonAddPlayer(n), "HorseDummy", Vector3.zero, Quaternion.identity);
		Host.Frame();
		var seen = new System.Collections.Generic.HashSet<string>();
		// Four players split two and two can be arranged in 6 ways, so three or more distinct
		// strings over 20 draws shows the split varies.
		for (int i = 0; i < 20; i++) {
			f.Ctf.Balance.RandomizeTeams();
			Team[] teams = Players();
			Assert.Equal(4, teams.Length);
			Assert.Equal(2, teams.Count(t => t.Red && !t.Blue));
			seen.Add(string.Concat(teams.Select(t => t.Red ? 'R' : 'B')));
		}
		Assert.True(seen.Count > 2);
		Assert.True(f.BlueBase.GetComponent<Team>().Blue && f.RedBase.GetComponent<Team>().Red);
	}
}
