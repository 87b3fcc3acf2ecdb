/*
 * Builds a test scene and a fully wired witch, then drives her through frames with buttons and
 * axes set on Host and checks where she ends up. World makes the objects her scripts look for by
 * tag, plus a ground box. Witch puts together the body, legs, weapons and spellbook on an inactive
 * root, fills every field, and only then activates it. Run advances frames and holds each witch up
 * at ground height. Each test calls World, then Witch, then alternates input changes with Run
 * calls; Set and Get reach non-public LegStepper fields by reflection.
 */
using System.Reflection;
using boatbuds;
using pelberia;
using StandIns;
using UnityEngine;
using Xunit;

/// <summary>J19: the witch moved, jumped, pounded, wall-jumped, ducked and hooked on Rewired input; her legs step.
/// Also holds the witch as her scene holds her, for the health and weapon tests.</summary>
public class WitchMovementTests {
	/// <summary>
	/// Layer indices; every mask below is 1 &lt;&lt; layer, so Ground gives 256 and the arrow
	/// collision mask (Ground | WitchLayer) gives 768.
	/// </summary>
	public const int Ground = 8, WitchLayer = 9, HookLayer = 10, SwordLayer = 11;

	/// <summary>Control (with Online under it), the chat, "TempDad", the main camera looking along +z and
	/// flat ground with its top at y 0.</summary>
	public static void World() {
		// Control is made first so that Online can be parented under it.
		GameObject control = Common.Control().gameObject;
		new GameObject("Chat") { tag = "Chat" }.AddComponent<RoomChat>();
		var online = new GameObject("Online");
		online.transform.SetParent(control.transform);
		online.AddComponent<Online>().BrainCheat = new GameObject("BrainCheat");
		new GameObject("TempDad") { tag = "TempDad" };
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		// Centred at y -0.5 and 1 high, so its top is at y 0; a witch sphere of radius 0.5 rests
		// with its centre at y 0.5, the height Run clamps to.
		Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200));
	}

	/// <summary>
	/// The layer defaults to Ground, so walls and the ceiling count as ground for GroundCheck, hook
	/// terrain, leg steps and arrows unless another layer is passed.
	/// </summary>
	public static GameObject Box(string name, Vector3 at, Vector3 size, int layer = Ground) {
		var box = new GameObject(name) { layer = layer };
		box.transform.position = at;
		box.AddComponent<BoxCollider>().size = size;
		return box;
	}

	/// <summary>The witch prefab: a body tagged "BulletHit" on the witch layer (9, where arrows always stick)
	/// with her movement, health and animation scripts; two legs; sword, bow and bomb bag; her spellbook.
	/// Her fields are filled before she wakes, as the scene holds them.</summary>
	public static WitchMovement Witch(Vector3 at, bool player = true) {
		var root = new GameObject("Witch") { tag = "BulletHit", layer = WitchLayer };
		// An inactive object gets no Awake or OnEnable until it is activated, so every reference
		// below is in place before any of her scripts run.
		root.SetActive(false);
		root.transform.position = at;
		GameObject Child(string name, Transform parent, Vector3 local) {
			var g = new GameObject(name);
			g.transform.SetParent(parent);
			g.transform.localPosition = local;
			return g;
		}
		// Adds a named child under the given parent, or under the root when parent is null, and
		// puts one component on it.
		T Add<T>(string name, Transform parent = null) where T : Component => Child(name, parent ?? root.transform, Vector3.zero).AddComponent<T>();
		GameObject Fx(string name) => Host.Prefab(name);

		Rigidbody rb = root.AddComponent<Rigidbody>();
		rb.useGravity = false;
		rb.mass = 10f;
		root.AddComponent<SphereCollider>().radius = 0.5f;
		// This is the sphere just added; the animation, bow and bomb all share this one collider.
		Collider body = root.GetComponent<Collider>();
		root.AddComponent<Health>().NoHurtTime = 0.3f;
		var flamm = root.AddComponent<Flammable>();
		flamm.BurningPart = Add<ParticleSystem>("Burning");
		flamm.DustPart = Add<ParticleSystem>("Dust");
		var grav = root.AddComponent<GravityDirection>();
		var ground = root.AddComponent<GroundCheck>();
		ground.GroundLayer = 1 << Ground;
		ground.GravDir = grav;
		var buoy = root.AddComponent<Buoyancy>();
		var anim = root.AddComponent<WitchAnimation>();
		anim.Rb = rb; anim.Ground = ground; anim.Colli = body; anim.Buoy = buoy;
		anim.RollDust = Add<ParticleSystem>("RollDust");
		var hook = root.AddComponent<HookThings>();
		hook.HookLayer = 1 << HookLayer;
		hook.TerrainLayer = 1 << Ground;
		hook.HookIcon = Child("HookIcon", root.transform, Vector3.zero);
		var weap = root.AddComponent<WeaponThings>();
		var move = root.AddComponent<WitchMovement>();
		var health = root.AddComponent<WitchHealth>();
		var vib = root.AddComponent<GoodVibrations>();
		// Gravity and movement hold references to each other.
		grav.Rb = rb; grav.WitchMove = move;

		move.PlayerControl = player; move.Ground = ground; move.Rb = rb; move.MoveSpeed = 0.3f;
		move.WitchAnim = anim; move.Buoy = buoy; move.Hook = hook; move.Weap = weap;
		move.RotTarget = Quaternion.identity;
		move.SlimeSpin = Child("SlimeSpin", root.transform, Vector3.zero).transform;
		move.HeadBob = Child("HeadBob", root.transform, new Vector3(0, 0.2f, 0)).transform;
		move.OnWallPart = Add<ParticleSystem>("OnWallPart");
		move.GroundedPart = Add<ParticleSystem>("GroundedPart");
		move.XmasPresent = Child("XmasPresent", root.transform, Vector3.zero);
		move.DropMarker = Child("DropMarker", root.transform, Vector3.zero);

		health.WitchMove = move;
		health.HurtFX = Fx("HurtFX"); health.DeadFX = Fx("DeadFX"); health.HealingFX = Fx("HealingFX");
		health.GoodVibrations = vib;
		health.WarningSound = Add<AudioSource>("WarningSound");
		health.Hearts = new GameObject[13];
		for (int i = 0; i < 13; i++) health.Hearts[i] = new GameObject("Heart" + i);

		// Legs: each foot hangs from its leg until Start hands it to "TempDad"; home is under the body, on the ground.
		var center = Child("LegCenter", root.transform, Vector3.zero).transform;
		// One leg at x -0.3 and one at x 0.3; each home sits 0.5 below the body centre, which is
		// at y 0 when she rests on the ground.
		foreach (float side in new[] { -0.3f, 0.3f }) {
			var legObj = Child("Leg", root.transform, new Vector3(side, 0, 0));
			var leg = legObj.AddComponent<LegStepper>();
			leg.Layer = 1 << Ground;
			leg.StepSound = legObj.AddComponent<AudioSource>();
			leg.StopSound = Add<AudioSource>("StopSound", legObj.transform);
			// These fields are non-public, so they go through Set; a misspelt name makes Set
			// throw.
			Set(leg, "homeTransform", Child("Home", root.transform, new Vector3(side, -0.5f, 0)).transform);
			Set(leg, "centerTransform", center);
			// The foot starts 0.5 under its leg, on the ground; LegStepsToItsLandingPoint expects
			// it to be reparented to TempDad once she has started.
			Set(leg, "legTransform", Child("Foot", legObj.transform, new Vector3(0, -0.5f, 0)).transform);
			Set(leg, "wantStepAtDistance", 0.5f);
			Set(leg, "moveDuration", 0.2f);
			Set(leg, "stepOvershootFraction", 0.5f);
			Set(leg, "rb", rb);
		}

		// Weapons: sword (active at start), bow, bomb bag; three swing pips.
		weap.SwingCounter = new[] { Child("Pip0", root.transform, Vector3.zero), Child("Pip1", root.transform, Vector3.zero), Child("Pip2", root.transform, Vector3.zero) };
		// The order here is sword, bow, bomb.
		var swordObj = Child("Sword", root.transform, Vector3.zero);
		var bowObj = Child("Bow", root.transform, Vector3.zero);
		var bombObj = Child("Bomb", root.transform, Vector3.zero);
		weap.Weapons = new[] { swordObj, bowObj, bombObj };

		var sword = swordObj.AddComponent<SwordThings>();
		// The sword hurts whatever is on the witch layer; its blade is on SwordLayer, the same
		// layer the arrows use.
		sword.HurtLayer = 1 << WitchLayer;
		sword.SwordLayer = 1 << SwordLayer;
		var blade = Child("SwordMesh", swordObj.transform, new Vector3(0, 0, 0.3f));
		blade.layer = SwordLayer;
		sword.ThisSword = blade.AddComponent<BoxCollider>();
		sword.SwordMesh = blade.transform;
		Transform pose = Child("SwordPose", swordObj.transform, new Vector3(0, 0, 0.3f)).transform;
		// Every sword pose is the same transform, so a pose change does not move the blade.
		sword.SwordIdleTransform = sword.SwordLeftTransform = sword.SwordUpTransform = sword.SwordRightTransform = pose;
		sword.SwordLeftAttackTransform = sword.SwordUpAttackTransform = sword.SwordRightAttackTransform = sword.SwordStunnedPoint = pose;
		sword.PreSwingPart = Add<ParticleSystem>("PreSwing", swordObj.transform);
		sword.SwingPart = Add<ParticleSystem>("Swing", swordObj.transform);
		sword.LoadSound = Add<AudioSource>("Load", swordObj.transform);
		sword.LaunchSound = Add<AudioSource>("Launch", swordObj.transform);
		sword.ParrySound = Add<AudioSource>("Parry", swordObj.transform);

		var bow = bowObj.AddComponent<BowThings>();
		bow.BowMesh = Child("BowMesh", bowObj.transform, Vector3.zero).transform;
		// The bow poses also share one transform.
		bow.BowIdlePoint = bow.BowLoadedStraightPoint = bow.BowLoadedHighPoint = bow.BowLoadedUpPoint = Child("BowPose", bowObj.transform, Vector3.zero).transform;
		bow.LoadSound = Add<AudioSource>("Load", bowObj.transform);
		bow.LaunchSound = Add<AudioSource>("Launch", bowObj.transform);
		bow.LoadPart = Add<ParticleSystem>("LoadPart", bowObj.transform);
		bow.LaunchPart = Add<ParticleSystem>("LaunchPart", bowObj.transform);
		bow.Arrow = ArrowPrefab("Arrow");
		bow.BombArrow = ArrowPrefab("BombArrow");
		bow.BonusArrowStraight = Fx("BonusArrowsStraight");
		bow.BonusArrowHigh = Fx("BonusArrowsHigh");
		bow.AimLine = Child("BowAimLine", bowObj.transform, Vector3.zero);
		bow.PlayerColli = body;

		var bomb = bombObj.AddComponent<BombThings>();
		bomb.BombBagMesh = Child("Bag", bombObj.transform, Vector3.zero).transform;
		bomb.BagIdle = bomb.BagLoaded = Child("BagPose", bombObj.transform, Vector3.zero).transform;
		bomb.LoadSound = Add<AudioSource>("Load", bombObj.transform);
		bomb.LaunchSound = Add<AudioSource>("Launch", bombObj.transform);
		bomb.LoadPart = Add<ParticleSystem>("LoadPart", bombObj.transform);
		bomb.LaunchPart = Add<ParticleSystem>("LaunchPart", bombObj.transform);
		bomb.Sharper = ArrowPrefab("Sharper");
		bomb.AimLine = Child("BombAimLine", bombObj.transform, Vector3.zero);
		bomb.PlayerColli = body;
		move.Sword = sword; move.Bow = bow; move.Bomb = bomb;

		var book = Child("Book", root.transform, Vector3.zero).AddComponent<Spellbook>();
		// The book's target is the witch root.
		book.Target = book.transform.parent;
		book.WitchMove = move;
		// No orbs.
		book.FloatingOrbs = new FloatingOrb[0];
		move.Book = book;

		root.SetActive(true);
		return move;
	}

	/// <summary>An arrow prefab: flies on the ground and witch layers, and can be parried on the sword layer.</summary>
	public static GameObject ArrowPrefab(string name) {
		// Arrow prefabs sit on SwordLayer, where the sword's SwordLayer mask can meet them.
		GameObject p = Host.Prefab(name);
		p.layer = SwordLayer;
		p.AddComponent<SphereCollider>().radius = 0.1f;
		var arrow = p.AddComponent<Arrow>();
		// 768: walls, ground and witches.
		arrow.CollisionLayers = (1 << Ground) | (1 << WitchLayer);
		arrow.FlammableLayer = 1 << WitchLayer;
		arrow.Trail = p.AddComponent<TrailRenderer>();
		arrow.PingSound = p.AddComponent<AudioSource>();
		arrow.ExplosionFX = Host.Prefab("Explosion");
		return p;
	}

	/// <summary>
	/// Finds only instance, non-public fields declared on the object's own type, not ones inherited
	/// from a base class; when nothing is found, GetField returns null and the call throws
	/// NullReferenceException.
	/// </summary>
	public static void Set(object o, string field, object value) =>
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
	/// <summary>
	/// Same lookup as Set; the cast throws InvalidCastException when T does not match the stored
	/// value.
	/// </summary>
	public static T Get<T>(object o, string field) =>
		(T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

	/// <summary>Runs frames; the ground holds the witches up at their resting height 0.5 (the stand-in
	/// simulates no contacts).</summary>
	public static void Run(float seconds, params WitchMovement[] witches) {
		// The 1e-4 margin keeps float rounding in Time.time from running one more frame than asked
		// for.
		float end = Time.time + seconds - 1e-4f;
		while (Time.time < end) {
			Host.Frame();
			foreach (WitchMovement w in witches) {
				Vector3 p = w.transform.position, v = w.Rb.velocity;
				// Witches above the rest height are left alone, and so are those below -1; only a
				// witch sinking between those two heights is clamped.
				if (p.y >= 0.5f || p.y < -1f) continue;
				w.transform.position = new Vector3(p.x, 0.5f, p.z);
				// Downward speed is dropped and upward speed is kept, so a jump can still lift
				// off.
				w.Rb.velocity = new Vector3(v.x, Mathf.Max(0f, v.y), v.z);
			}
		}
	}

	[Fact]
	public void WalksJumpsAndHooksOnInput() {
		World();
		WitchMovement w = Witch(new Vector3(0, 0.5f, 0));
		// With yaw 90, camera-forward is +x, so Vertical 1 should push her along +x and keep z at
		// 0.
		Camera.main.transform.rotation = Quaternion.Euler(0, 90, 0); // the camera looks along +x
		Run(0.2f, w);
		Assert.True(w.Grounded);

		Host.SetAxis("Vertical", 1f);
		Run(1f, w);
		Assert.True(w.transform.position.x > 2f, "pushed forward of the camera: " + w.transform.position);
		Assert.Equal(0f, w.transform.position.z, 3);

		// With the settings menu open she takes no input: she stops and does not jump.
		GameControl.control.noMove = true;
		float x = w.transform.position.x;
		Host.SetButton("Jump", true);
		Run(1f, w);
		Host.SetButton("Jump", false);
		Host.SetAxis("Vertical", 0f);
		GameControl.control.noMove = false;
		Assert.True(w.transform.position.x - x < 3f && w.transform.position.y < 0.6f, "menu open: " + w.transform.position);

		Host.SetButton("Jump", true);
		// Jump is held for 0.3 s and should lift her above y 2.
		Run(0.3f, w);
		Host.SetButton("Jump", false);
		Assert.False(w.Grounded);
		Assert.True(w.transform.position.y > 2f, "jumped: " + w.transform.position);
		Run(1.5f, w);
		Assert.True(w.Grounded);

		// The point is 3 up and 1 ahead, on HookLayer, which matches hook.HookLayer, so it should
		// light the hook icon.
		var point = new GameObject("HookPoint") { tag = "HookPoint", layer = HookLayer };
		point.transform.position = w.transform.position + new Vector3(0, 3, 1);
		point.AddComponent<SphereCollider>();
		Run(0.1f, w);
		Assert.True(w.Hook.HookIcon.activeSelf);
		Host.SetButton("Hook", true);
		Run(0.3f, w);
		Host.SetButton("Hook", false);
		Assert.True(w.Hook.Hooked);
		Assert.Same(point.transform, w.Hook.CurrentHook);
		// Hooking should put one of her feet on the hook point.
		Assert.Contains(w.GetComponentsInChildren<LegStepper>(), l => Vector3.Distance(Get<Transform>(l, "legTransform").position, point.transform.position) < 0.01f);
	}

	[Fact]
	public void LegStepsToItsLandingPoint() {
		World();
		WitchMovement w = Witch(new Vector3(0, 0.5f, 0));
		Run(0.2f, w);
		LegStepper leg = w.GetComponentInChildren<LegStepper>();
		Transform foot = Get<Transform>(leg, "legTransform"), home = Get<Transform>(leg, "homeTransform");
		// After 0.2 s of frames the foot belongs to TempDad, so it no longer follows the body.
		Assert.Same(GameObject.FindWithTag("TempDad").transform, foot.parent);
		for (int step = 0; step < 5; step++) {
			// She moves on 2 units; the foot lags behind, steps, and overshoots home by a quarter of the lag.
			Vector3 from = foot.position;
			w.transform.position += new Vector3(0, 0, 2);
			// Example: foot at z 0, home moved to z 2, so the lag is 2 and a quarter of it is 0.5;
			// landing is z 2.5 at y 0, since ProjectOnPlane drops the vertical part of the lag.
			Vector3 landing = home.position + Vector3.ProjectOnPlane((home.position - from) * 0.25f, Vector3.up);
			landing.y = 0f;
			Run(0.02f, w);
			// One 0.02 s frame into a 0.2 s step, the foot must still be well short of its landing
			// point.
			Assert.True(Vector3.Distance(foot.position, landing) > 0.5f, "step " + step + ": the first frame is not at its landing point " + foot.position);
			// Waits at most 30 frames (0.6 s) for the stop sound that ends a step.
			for (int i = 0; i < 30 && !leg.StopSound.isPlaying; i++) Run(0.02f, w);
			Assert.True(leg.StopSound.isPlaying);
			Assert.True(Vector3.Distance(foot.position, landing) < 0.01f, "step " + step + " ended at " + foot.position + ", not " + landing);
			// Stopping the sound lets the next step's wait see it start again.
			leg.StopSound.Stop();
		}
	}

	[Fact]
	public void RollsDucksPoundsWallJumpsAndFollowsGravity() {
		World();
		WitchMovement w = Witch(new Vector3(0, 0.5f, 0));
		Run(0.2f, w);

		// A roll (started by her online copy's RPC) has her dodge bullets for 0.45 s.
		w.WitchAnim.StartRoll();
		Run(0.02f, w);
		Assert.Equal("BulletDodge", w.tag);
		Run(0.5f, w);
		Assert.Equal("BulletHit", w.tag);

		// Duck brakes her on the ground beyond the ground drag.
		w.Rb.velocity = new Vector3(5, 0, 0);
		Host.SetButton("Duck", true);
		Run(0.1f, w);
		Host.SetButton("Duck", false);
		Assert.True(w.Rb.velocity.magnitude < 3.2f, "ducked: " + w.Rb.velocity);

		// Jump in the air: a ground pound, ended by landing.
		Host.SetButton("Jump", true);
		// The first press, on the ground, is a plain jump and must not set Butting; the second
		// press, in the air, starts the pound.
		Run(0.1f, w);
		Host.SetButton("Jump", false);
		Run(0.1f, w);
		Assert.False(w.Butting);
		Host.SetButton("Jump", true);
		Run(0.02f, w);
		Host.SetButton("Jump", false);
		Assert.True(w.Butting);
		Run(0.1f, w);
		// The pound must drive her down faster than 3 units/s, and landing must end it.
		Assert.True(w.Rb.velocity.y < -3f, "pounding down: " + w.Rb.velocity);
		Run(0.5f, w);
		Assert.True(w.Grounded);
		Assert.False(w.Butting);

		// Against a wall in the air she clings, and Jump kicks her off it, away and up.
		Box("Wall", new Vector3(1f, 3f, 0), new Vector3(0.4f, 10f, 10f));
		w.transform.position = new Vector3(0.4f, 4f, 0);
		w.Rb.velocity = Vector3.zero;
		Host.SetAxis("Horizontal", 1f);
		Run(0.1f, w);
		Assert.True(w.OnWall);
		Host.SetButton("Jump", true);
		Run(0.02f, w);
		Host.SetButton("Jump", false);
		Host.SetAxis("Horizontal", 0f);
		Assert.False(w.Butting);
		// The kick must be away from the wall (-x) and upward.
		Assert.True(w.Rb.velocity.x < -5f && w.Rb.velocity.y > 7f, "wall jump: " + w.Rb.velocity);

		// A gravity trigger turns her gravity toward its point: she falls up and finds the ceiling as ground.
		Box("Ceiling", new Vector3(0, 20.5f, 0), new Vector3(20, 1, 20));
		var trigger = new GameObject("GravityTrigger").AddComponent<GravityTrigger>();
		trigger.GravityPoint = new GameObject("Up").transform;
		trigger.GravityPoint.position = new Vector3(0, 100, 0);
		w.transform.position = new Vector3(0, 18f, 0);
		w.Rb.velocity = Vector3.zero;
		// Host.Trigger hands the trigger her collider directly.
		Host.Trigger(trigger.gameObject, w.GetComponent<Collider>());
		// Waits at most 50 frames (1 s) for her to find ground.
		for (int i = 0; i < 50 && !w.Ground.Grounded; i++) Run(0.02f, w);
		Assert.True(w.Ground.Grounded);
		Assert.True(w.transform.position.y > 19f, "fell up: " + w.transform.position);
		// A normal pointing down means the ceiling's underside is now her ground.
		Assert.True(w.Ground.NormalDir.y < -0.9f);
	}
}
