using System.Linq;
using Photon.Pun;
using pelberia;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J13: battle royale in the horse arena: two players start a round, the wall rises, the last one
/// alive scores, none alive is a tie, then back to waiting.</summary>
public class BattleRoyaleTests {
	/// <summary>The arena (DemonStreakTests.Build) with the mode's object: its view, two spawn points, the
	/// kill wall below the arena, the texts and the win effect. Joined, this player's copy spawned.</summary>
	static (DemonStreakTests.Arena, BRMode) Build() {
		DemonStreakTests.Arena a = DemonStreakTests.Build();
		var wall = new GameObject("KillWall");
		wall.transform.position = new Vector3(0, -20, 0);
		var go = new GameObject("BRMode");
		var br = go.AddComponent<BRMode>();
		br.PV = go.AddComponent<PhotonView>();
		br.Wall = wall.AddComponent<KillWall>();
		br.SpawnPoints = new[] { new Vector3(50, 1, 0), new Vector3(-50, 1, 0) }.Select((p, i) => {
			var t = new GameObject("Spawn" + i).transform;
			t.position = p;
			return t;
		}).ToArray();
		br.WinnerText = new GameObject("WinnerText").AddComponent<Text>();
		br.ActivePlayersText = new GameObject("ActivePlayersText").AddComponent<Text>();
		br.WinFX = Host.Prefab("WinFX");
		Host.Run(6f);
		return (a, br);
	}

	static void RunUntil(BRMode br, BRMode.State s) { for (int i = 0; i < 2000 && br.CurrentState != s; i++) Host.Frame(); }
	static Vector3 Horse(DemonStreakTests.Arena a) => a.Health.RbsToDisable[0].position;
	// Which spawn point this player's horse was placed at (the shuffle hands them out in dummy order).
	static int Slot(DemonStreakTests.Arena a) => Mathf.RoundToInt(Horse(a).x) == 50 ? 0 : 1;

	[Fact]
	public void TwoPlayersStartARoundTheWallRisesAndTheLastAliveScores() {
		var (a, br) = Build();
		Assert.Equal(BRMode.State.Wait, br.CurrentState);
		Assert.Empty(a.Room.Chat.Lines.Where(l => l.StartsWith("Starting")));

		// A second player: the countdown in chat, then the round: both respawned at the spawn points, the wall rising.
		var (_, rival) = DemonStreakTests.Rival(new Vector3(0, 0, 30));
		RunUntil(br, BRMode.State.Game);
		Assert.Contains("Starting 2 player game in: 5..", a.Room.Chat.Lines);
		Assert.Contains(Host.PhotonSentRpcs, s => s.Method == "AddLine" && s.Target == RpcTarget.All && ((string)s.Args[0]).StartsWith("Starting 2"));
		OnlineDummy mine = a.Mine;
		Assert.True(mine.ActiveInRound && rival.ActiveInRound);
		Assert.Equal(50f, Mathf.Abs(Horse(a).x), 2);
		Vector3 sent = (Vector3)Host.PhotonSentRpcs.Last(s => s.View == rival.PV && s.Method == "Respawn").Args[0];
		Assert.Equal(-Horse(a).x, sent.x, 2);  // the rival gets the other point
		Assert.Contains(Host.PhotonSentRpcs, s => s.View == br.PV && s.Method == "RPCChangeState" && (BRMode.State)s.Args[0] == BRMode.State.Game);
		float y = br.Wall.transform.position.y;
		Host.Run(1f);
		Assert.Equal(y + 5f, br.Wall.transform.position.y, 1);
		Assert.Equal("2", br.ActivePlayersText.text);

		// The rival dies (its client says it is out): this player is the last alive, scores 2 and wins.
		DemonStreakTests.FromRemote(rival.PV, "RPCChangeActiveInRound", false);
		RunUntil(br, BRMode.State.Winner);
		Assert.Equal(2, mine.Score);
		Assert.Equal("Me revels in glory!", a.Room.Chat.Lines.Last());
		Assert.StartsWith("MeMeMe", br.WinnerText.text);
		Assert.Contains(Host.PhotonSentRpcs, s => s.View == mine.PV && s.Method == "RPCSyncScore" && (int)s.Args[0] == 2);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "WinFX(Clone)");

		// 6 s later: waiting again, the wall back down, the texts cleared.
		Host.Run(6.1f);
		Assert.Equal(BRMode.State.Wait, br.CurrentState);
		Assert.Equal(-20f, br.Wall.transform.position.y);
		Assert.Equal("", br.WinnerText.text);
	}

	[Fact]
	public void APlayerWhoseNameIsTakenIsToldApart() {
		DemonStreakTests.Build();
		for (int i = 0; i < 500 && !PhotonNetwork.InRoom; i++) Host.Frame();
		Host.PhotonInstantiateAs(Host.PhotonAddPlayer("Me"), "HorseDummy", Vector3.zero, Quaternion.identity);
		Host.Run(3f);  // this player's copy picks its colour, then its name
		Assert.Equal("Me1", GameControl.control.playerName);
	}

	[Fact]
	public void NoneAliveIsATieACancelledCountdownSaysSoAndTheShuffleMayKeepSlots() {
		var (a, br) = Build();
		var (rivalPlayer, rival) = DemonStreakTests.Rival(new Vector3(0, 0, 30));
		OnlineDummy mine = a.Mine;

		// The shuffle of two points may leave them in place: over rounds the slot is not always swapped.
		int[] slots = new int[4];
		for (int round = 0; round < slots.Length; round++) {
			RunUntil(br, BRMode.State.Game);
			slots[round] = Slot(a);
			// Both out: a tie, nobody scores.
			DemonStreakTests.FromRemote(mine.PV, "RPCChangeActiveInRound", false);
			DemonStreakTests.FromRemote(rival.PV, "RPCChangeActiveInRound", false);
			RunUntil(br, BRMode.State.Winner);
			Assert.Equal("TIE TIE TIE", a.Room.Chat.Lines.Last());
			Assert.Equal(0, mine.Score);
			RunUntil(br, BRMode.State.Wait);
		}
		Assert.Contains(Enumerable.Range(1, slots.Length - 1), r => slots[r] == slots[r - 1]);

		// A player leaves during the countdown: it is called off.
		Host.Run(2f);
		Host.PhotonRemovePlayer(rivalPlayer);
		Host.Run(2f);
		Assert.Equal("Countdown cancelled.", a.Room.Chat.Lines.Last());
		Host.Run(6f);
		Assert.Equal(BRMode.State.Wait, br.CurrentState);
	}
}
