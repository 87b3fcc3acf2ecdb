using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using pelberia;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J15: the demon-streak arena: the cannon's shot, the hit, a kill with its line, score, streak
/// and kill song, the respawn, and the round's end at 13. Also holds the horse world for the flag test.</summary>
public class DemonStreakTests {
	public const int DemonLayer = 12;

	public class Arena {
		public OnlineTests.Room Room; public DemonHealth Health; public CarriageCannon Cannon; public CarriageCamera Cam;
		public Transform HoldingPoint; public YoutubeDownloader Songs; public ScoreCheck Thirteen; public GameObject Prefab;
		public OnlineDummy Mine => GameObject.FindWithTag("Dummies").GetComponentsInChildren<OnlineDummy>().First(d => d.PV.IsMine);
	}

	static T Add<T>(string name, Transform parent, Vector3 at = default) where T : Component {
		var go = new GameObject(name);
		go.transform.SetParent(parent);
		go.transform.localPosition = at;
		return go.AddComponent<T>();
	}
	static GameObject Child(string name, Transform parent, Vector3 at = default) => Add<Transform>(name, parent, at).gameObject;

	// Four bodies in a row, horse to carriage; this player's have hit boxes whose Damageables find its health.
	static Rigidbody[] Team4(Transform parent, bool hitBoxes) => new[] { 0f, -2.8f, -5.8f, -10.8f }.Select((z, i) => {
		Rigidbody rb = Add<Rigidbody>(i == 0 ? "Horse" : i == 3 ? "Carriage" : "Trace" + i, parent, new Vector3(0, 0, z));
		rb.useGravity = false;  // the arena's ground holds them up (no contacts are simulated)
		if (hitBoxes) {
			rb.gameObject.layer = DemonLayer;
			rb.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2.5f);
			rb.gameObject.AddComponent<Damageable>();
		}
		return rb;
	}).ToArray();

	static CarriageCannon Cannon(Transform carriage, Rigidbody rb) {
		var c = Add<CarriageCannon>("CannonMount", carriage);
		c.Rb = rb; c.Firepower = 60f; c.CannonLayer = 1 << DemonLayer;
		c.Cannon = Child("Cannon", c.transform, new Vector3(0, 1, -1)).transform;
		c.CannonEnd = Child("CannonEnd", c.Cannon, new Vector3(0, 0.5f, 2)).transform;
		c.AimLine = Child("AimLine", c.transform);
		c.Recharge = Enumerable.Range(0, 4).Select(i => Child("Recharge" + i, c.transform)).ToArray();
		c.SelfCollies = new Transform[0];
		c.ShootFx = Host.Prefab("ShootFx");
		GameObject ball = Host.Prefab("CannonBall");
		var cb = ball.AddComponent<CannonBall>();
		cb.Layer = 1 << DemonLayer; cb.Mass = 1; cb.ExplosionFX = Host.Prefab("Explosion");
		ball.AddComponent<TrailRenderer>();
		c.Ball = cb;
		return c;
	}

	static DemonHealth Health(GameObject on, Rigidbody[] bodies) {
		var h = on.AddComponent<DemonHealth>();
		h.RbsToDisable = bodies;
		h.HealthBar = Child("HealthBar", on.transform).transform;
		h.DeadFx = Host.Prefab("DeadFx"); h.RPCHitFX = Host.Prefab("HitFx"); h.BurnFX = Host.Prefab("BurnFx");
		return h;
	}

	/// <summary>The arena scene: the room's Control side (OnlineTests.Build, its car left out) with the kill
	/// songs and ScoreCheck, this player's horse and carriage with cannon, health and camera, and the
	/// network copy prefab "HorseDummy" (OnlineDummy, its health, remote horse and cannon, streak beam),
	/// which <paramref name="copy"/> may add to. Connected and spawned: run for a few seconds.</summary>
	public static Arena Build(System.Action<GameObject> copy = null) {
		var a = new Arena { Room = OnlineTests.Build(3, "DEMONSTREAK") };
		Object.Destroy(a.Room.Car.gameObject);
		a.Songs = Add<AudioSource>("Jukebox", a.Room.Control.transform).gameObject.AddComponent<YoutubeDownloader>();
		a.Songs.KillSongs = new[] { new AudioClip("Brass", 30f), new AudioClip("Sirens", 30f) };
		a.Thirteen = Add<ScoreCheck>("ScoreCheck", a.Room.Control.transform);
		a.Thirteen.PV = a.Thirteen.gameObject.AddComponent<PhotonView>();
		a.Thirteen.WinnerText = Add<Text>("WinnerText", null);
		a.Thirteen.WinFX = Host.Prefab("WinFx");

		// This player: the horse team, its health, the cannon on the carriage and the camera rig.
		var player = new GameObject("Player");
		player.SetActive(false);
		player.AddComponent<PlayerColour>();
		Rigidbody[] bodies = Team4(player.transform, true);
		a.Health = Health(player, bodies);
		a.Cannon = Cannon(bodies[3].transform, bodies[3]);
		var horse = bodies[0].gameObject.AddComponent<LeadingHorse>();
		horse.Rb = bodies[0]; horse.Cannon = a.Cannon; horse.FollowRbs = new Rigidbody[0]; horse.DisableThese = new Collider[0];
		a.HoldingPoint = Child("FlagHoldingPoint", bodies[3].transform, new Vector3(0, 2, 0)).transform;
		var rig = new GameObject("CameraRig");
		rig.SetActive(false);
		a.Cam = rig.AddComponent<CarriageCamera>();
		a.Cam.ThisPosition = a.Cam.ThisRotation = bodies[3].transform;
		a.Cam.Offset = Child("Offset", rig.transform, new Vector3(0, 6, -13)).transform;
		a.Cam.Cannon = a.Cannon; a.Cam.LocalHealth = a.Health;
		a.Cam.LockOnMarker = Child("LockOnMarker", rig.transform);
		Add<Camera>("Main Camera", a.Cam.Offset).gameObject.tag = "MainCamera";
		player.SetActive(true);
		rig.SetActive(true);

		// The copy: its own body and hit box on the copy's view, the remote horse team beside it.
		GameObject p = a.Prefab = Host.Prefab("HorseDummy");
		var od = p.AddComponent<OnlineDummy>();
		od.PV = p.AddComponent<PhotonView>();
		od.MyRb = p.AddComponent<Rigidbody>();
		od.MyRb.useGravity = false;
		p.layer = DemonLayer;
		p.AddComponent<BoxCollider>().size = new Vector3(2, 2, 12);
		p.AddComponent<Damageable>();
		od.Ping = p.AddComponent<PingCheck>();
		od.Ping.photonView = od.PV;
		od.clip = p.AddComponent<ClippingCheck>();
		od.PColour = p.AddComponent<PlayerColour>();
		od.NotLocalThings = Child("NotLocalThings", p.transform);
		Rigidbody[] remote = Team4(od.NotLocalThings.transform, false);
		od.NotLocalHorseRb = remote[0];
		remote[0].gameObject.AddComponent<LeadingHorse>().Rb = remote[0];
		remote[0].GetComponent<LeadingHorse>().DisableThese = new Collider[0];
		Cannon(remote[3].transform, remote[3]).gameObject.AddComponent<PhotonView>();
		od.Carriage = remote[3].transform;
		od.MyHealth = Health(p, remote);
		od.MyHealth.PV = od.PV;
		var beam = Add<StreakBeam>("StreakBeam", p.transform);
		beam.Dummy = od;
		beam.Part = beam.gameObject.AddComponent<ParticleSystem>();
		copy?.Invoke(p);
		Host.Register("HorseDummy", p);

		var spawn = GameObject.Find("Network").GetComponent<OnJoinedRoomInstantiate>();
		spawn.PrefabToInstantiate = p;
		spawn.LocalRb = bodies[0];
		spawn.LocalCar = null;
		spawn.LocalHealth = a.Health;
		spawn.LocalCannon = a.Cannon;
		spawn.LocalHoldingPoint = a.HoldingPoint;
		spawn.GetComponent<LateArrivals>().LocalCar = null;
		return a;
	}

	/// <summary>What a remote client sent reaches this one: the view's RPC runs here (what it records
	/// as sent by this client is left aside).</summary>
	public static void FromRemote(PhotonView view, string method, params object[] args) => view.RPC(method, RpcTarget.All, args);

	public static (Player, OnlineDummy) Rival(Vector3 at) {
		Player rival = Host.PhotonAddPlayer("Rival");
		var copy = Host.PhotonInstantiateAs(rival, "HorseDummy", at, Quaternion.identity).GetComponent<OnlineDummy>();
		Host.Run(0.5f);
		return (rival, copy);
	}

	static void Press(string action) {
		Host.SetButton(action, true);
		Host.Frame();
		Host.SetButton(action, false);
	}

	[Fact]
	public void ShotHitsRivalAndTheKillScoresStreaksAndPlaysTheSong() {
		Arena a = Build();
		GameControl.control.jukeBox = 1;
		Host.Run(6f);
		OnlineDummy mine = a.Mine;
		Assert.Same(mine, a.Cannon.Dummy);
		var (_, rival) = Rival(new Vector3(0, 0, 30));

		// Aim, then fire: the ball flies down the arena and bursts on the rival's copy.
		Press("Aim");
		Assert.True(a.Cannon.Aiming);
		Press("Fire");
		Assert.False(a.Cannon.Aiming);
		PhotonView shot = Host.PhotonSentRpcs.Single(s => s.Method == "RPCCannonShot").View;  // played by the copy's remote cannon elsewhere
		Assert.Same(mine.NotLocalThings.GetComponentInChildren<CarriageCannon>(true), shot.GetComponent<CarriageCannon>());
		Host.Run(1f);
		Assert.True(rival.MyHealth.HealthBar.localScale.x < 0.95f);
		Assert.Contains(Host.PhotonSentRpcs, s => s.View == rival.PV && s.Method == "RPCRecieveDamage" && (string)s.Args[1] == "Me");

		// The rival's client takes the last hit: its death line, its copy down, the kill to this player's copy.
		FromRemote(a.Room.Chat.photonView, "AddLine", "«« Me rekt Rival »»");
		FromRemote(rival.PV, "RPCDied");
		FromRemote(mine.PV, "RPCKilledSomeone", new Vector3(0, 0, 30));
		Host.Frame();
		Assert.Contains("«« Me rekt Rival »»", Host.Labels);
		Assert.True(rival.MyHealth.Dead && !rival.Carriage.gameObject.activeSelf);
		Assert.Equal((1, 1), (mine.Score, mine.Streak));
		AudioSource song = a.Songs.GetComponent<AudioSource>();
		Assert.True(song.isPlaying);
		Assert.Equal("Sirens", song.clip.name);
		Assert.Equal(1f, mine.GetComponentInChildren<StreakBeam>().transform.localScale.y);
	}

	[Fact]
	public void DeathByRivalCountsForItRespawnsAndThirteenEndsTheRound() {
		Arena a = Build();
		Host.Run(6f);
		OnlineDummy mine = a.Mine;
		var (_, rival) = Rival(new Vector3(0, 0, 60));
		mine.Streak = 3;
		rival.Score = 12;

		// The rival's lethal hit is reported to this player's copy; this client's death finds the killer by name.
		FromRemote(mine.PV, "RPCRecieveDamage", 10f, "Rival");
		Host.Frame();
		Assert.True(a.Health.Dead);
		Assert.Contains("«« Rival rekt Me »»", a.Room.Chat.Lines);
		Assert.Equal((13, 1), (rival.Score, rival.Streak));
		Assert.Equal(0, mine.Streak);
		Assert.False(a.Songs.GetComponent<AudioSource>().isPlaying);  // the song is the killer's, on its client
		Assert.Same(rival.Carriage, a.Cam.Killer);
		Assert.StartsWith("RivalRival", a.Thirteen.WinnerText.text);
		Assert.Contains(Host.PhotonSentRpcs, s => s.Method == "RPCHitThirteen" && (string)s.Args[0] == "Rival");

		// 6 s later: respawned on the arena's ring, and the round's scores reset.
		Host.Run(6.5f);
		Assert.False(a.Health.Dead);
		var at = (Vector3)Host.PhotonSentRpcs.Last(s => s.Method == "RPCRespawn").Args[0];
		Assert.Equal((300f, 120f), (Mathf.Round(new Vector2(at.x, at.z).magnitude), at.y));
		Assert.Equal((0, 0), (rival.Score, rival.Streak));
		Assert.Equal("", a.Thirteen.WinnerText.text);

		// Killing oneself costs a point; the camera turned by one axis alone is not pulled back.
		mine.Score = 2;
		a.Health.RecieveDamage(10f, "Me", mine, true);
		Assert.Contains("«« rip in pieces Me »»", a.Room.Chat.Lines);
		Assert.Equal(1, mine.Score);
	}

	[Fact]
	public void OneCameraAxisPausesTheFollow() {
		Arena a = Build();
		GameControl.control.mouseSens = 2;  // 90 degrees a second
		Host.Frame();
		Host.SetAxis("CameraHorizontal", 1f);
		Host.Run(0.5f);
		Assert.Equal(45f, a.Cam.transform.eulerAngles.y, 0);
	}
}
