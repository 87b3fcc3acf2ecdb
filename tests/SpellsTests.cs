using System.Linq;
using boatbuds;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J22: the witch's spells: "Fire" casts a fireball that burns and hurts what it hits, "Grass" heals
/// and un-burns around her, "Water" puts fires out; burning spreads and stops in water; the book opens and closes.</summary>
public class SpellsTests {
	const int Straw = 12;

	static ParticleSystem Part(string name, Transform parent) {
		var g = new GameObject(name);
		g.transform.SetParent(parent, false);
		return g.AddComponent<ParticleSystem>();
	}

	/// <summary>A flammable thing on the straw layer: Flammable with its fire and dust, a look for burnt
	/// and not, optionally Health; its collider size is given.</summary>
	static Flammable Thing(string name, Vector3 at, Vector3 size, float hp = 0) {
		var g = new GameObject(name) { layer = Straw };
		g.SetActive(false);
		g.transform.position = at;
		g.AddComponent<BoxCollider>().size = size;
		if (hp > 0) g.AddComponent<Health>().MaxHitPoints = hp;
		var f = g.AddComponent<Flammable>();
		f.FlammableLayer = 1 << Straw;
		f.BurningPart = Part("Fire", g.transform);
		f.DustPart = Part("Dust", g.transform);
		(f.NotBurnt = new GameObject("Fresh")).transform.SetParent(g.transform);
		(f.Burnt = new GameObject("Burnt")).transform.SetParent(g.transform);
		g.SetActive(true);
		return f;
	}

	/// <summary>The witch with her three orbs and her spells' prefabs, as her scene holds them.</summary>
	static WitchMovement Witch() {
		WitchMovementTests.World();
		WitchMovement w = WitchMovementTests.Witch(new Vector3(0, 0.5f, 0));
		Spellbook book = w.Book;
		book.FloatingOrbs = new FloatingOrb[3];
		for (int i = 0; i < 3; i++) {
			var g = new GameObject("Orb" + i);
			g.SetActive(false);
			g.transform.SetParent(w.transform, false);
			g.AddComponent<AudioSource>();
			var orb = book.FloatingOrbs[i] = g.AddComponent<FloatingOrb>();
			orb.Part = Part("Sparkles", g.transform);
			orb.Target = w.HeadBob;
			orb.EmitToggle(false);
			g.SetActive(true);
		}
		book.FlammableLayer = (1 << Straw) | (1 << WitchMovementTests.WitchLayer);
		book.PreSpell = Host.Prefab("PreSpell");
		book.GrassHealFX = Host.Prefab("GrassHealFX");

		GameObject fb = book.Fireball = Host.Prefab("Fireball");
		fb.AddComponent<Rigidbody>();
		fb.AddComponent<SphereCollider>().radius = 0.3f;
		var fire = fb.AddComponent<Fireball>();
		fire.ExplodeLayers = (1 << Straw) | (1 << WitchMovementTests.WitchLayer);
		fire.LaunchFX = Host.Prefab("LaunchFX");
		fire.ExplosionFX = Host.Prefab("ExplosionFX");
		fire.Part = Part("Trail", fb.transform);
		fire.Flamme = fb.AddComponent<Flammable>();
		fire.Flamme.Burning = true;
		fire.Flamme.BurnTime = 10f;
		fire.Flamme.BurningPart = Part("Fire", fb.transform);

		book.WaterSphere = Host.Prefab("WaterSphere");
		book.WaterSphere.AddComponent<WaterSphere>().FlammableLayer = 1 << Straw;
		return w;
	}

	static void Cast(string spell, WitchMovement w) {
		Host.SetButton(spell, true);
		WitchMovementTests.Run(0.04f, w);
		Host.SetButton(spell, false);
	}

	[Fact]
	public void FireBurnsGrassHealsWaterPutsOut() {
		WitchMovement w = Witch();
		Flammable hay = Thing("Hay", new Vector3(0, 3, 6), new Vector3(2, 6, 2), hp: 10);
		Flammable next = Thing("NextHay", new Vector3(1.5f, 3, 6), new Vector3(1, 6, 1));
		WitchMovementTests.Box("Stone", new Vector3(-1.5f, 3, 6), Vector3.one, Straw);  // on the straw layer, with no Flammable
		WitchMovementTests.Run(0.1f, w);

		// Fire: the first orb glows, and after the half-second wind-up a fireball flies ahead and up.
		Cast("Fire", w);
		Assert.True(w.Book.Casting);
		Assert.True(w.Book.FloatingOrbs[0].Part.emission.enabled && !w.Book.FloatingOrbs[1].Part.emission.enabled);
		WitchMovementTests.Run(0.5f, w);
		Fireball ball = Object.FindObjectOfType<Fireball>();
		Assert.NotNull(ball);
		Assert.False(w.Book.Casting);
		Assert.False(w.Book.FloatingOrbs[0].Part.emission.enabled);
		Rigidbody rb = ball.GetComponent<Rigidbody>();
		Assert.True(rb.velocity.z > 15f && rb.velocity.y > 5f, "thrown: " + rb.velocity);
		while (ball.transform.position.z < 5f) WitchMovementTests.Run(0.02f, w);

		// It hits the hay: 2 damage, and the hay burns; the fireball is gone, its trail fades.
		Host.Collide(ball.gameObject, new Collision(hay.GetComponent<Collider>(), rb.velocity, new ContactPoint(ball.transform.position, Vector3.back)));
		WitchMovementTests.Run(0.02f, w);
		Assert.True(ball == null);
		Assert.False(ball.Part.emission.enabled);
		Health hp = hay.GetComponent<Health>();
		Assert.Equal(8f, hp.HitPoints);
		Assert.True(hay.Burning);

		// The fire spreads to the hay beside it, hurts 0.25 a third of a second, and leaves it burnt.
		WitchMovementTests.Run(3f, w);
		Assert.True(next.Burning);
		Assert.InRange(hp.HitPoints, 5.5f, 6.25f);
		Assert.True(hay.Burnt.activeSelf && !hay.NotBurnt.activeSelf);

		// Water, cast beside them, puts both out; the ash dusts.
		w.transform.position = new Vector3(0, 0.5f, 4);
		Cast("Water", w);
		WitchMovementTests.Run(0.6f, w);
		Assert.False(hay.Burning || next.Burning);
		Assert.True(hay.DustPart.emission.enabled);

		// Grass heals 0.5 and un-burns everything within 5, her too.
		Health her = w.GetComponent<Health>();
		her.RecieveDamage(1f);
		float before = hp.HitPoints;
		WitchMovementTests.Run(0.5f, w);
		Cast("Grass", w);
		WitchMovementTests.Run(0.5f, w);
		Assert.Equal(before + 0.5f, hp.HitPoints);
		Assert.Equal(2.5f, her.HitPoints);
		Assert.True(hay.NotBurnt.activeSelf && !hay.Burnt.activeSelf);

		// Her orbs go with her.
		Object.Destroy(w.gameObject);
		WitchMovementTests.Run(0.1f);
		Assert.True(GameObject.Find("Orb0") == null);
	}

	[Fact]
	public void BurningStopsInWaterWhichHoldsHerUp() {
		WitchMovement w = Witch();
		w.Buoy.SplashPart = Part("Splash", w.transform);
		w.Buoy.SplashPart.transform.localPosition = new Vector3(0, 0, 1);
		var flamm = w.GetComponent<Flammable>();
		WitchMovementTests.Run(0.1f, w);
		flamm.StartBurn();
		WitchMovementTests.Run(0.1f, w);
		Assert.True(flamm.Burning);

		// A lake with its surface at y 2: she floats up to it, the splash sits on the surface, the fire dies.
		GameObject lake = WitchMovementTests.Box("Lake", new Vector3(0, 2, 0), new Vector3(50, 0.1f, 50), 4);
		lake.AddComponent<WaterTrigger>();
		Host.Trigger(lake, w.GetComponent<Collider>());
		WitchMovementTests.Run(0.1f, w);
		Assert.False(flamm.Burning);
		Assert.True(w.Buoy.SplashPart.emission.enabled);
		Assert.InRange(w.Buoy.SplashPart.transform.position.y, 1.95f, 2.05f); // set each step, then she moves with it
		WitchMovementTests.Run(1.5f, w);
		Assert.InRange(w.transform.position.y, 1f, 2.5f);

		// No spell is cast in the water; out of it the splash stops.
		Cast("Fire", w);
		Assert.False(w.Book.Casting);
		Host.Trigger(lake, w.GetComponent<Collider>(), "OnTriggerExit");
		WitchMovementTests.Run(0.1f, w);
		Assert.False(w.Buoy.SplashPart.emission.enabled);
		Cast("Fire", w);
		Assert.True(w.Book.Casting);
	}

	[Fact]
	public void BookOpensAndCloses() {
		WitchMovement w = Witch();
		Transform cam = Camera.main.transform;
		var rig = new GameObject("CameraRig");
		rig.SetActive(false);
		var budCam = rig.AddComponent<BudCamera>();
		cam.SetParent(rig.transform);
		budCam.cameraTransform = cam;
		budCam.TTding = budCam.TTTding = new GameObject("Zoom").transform;
		budCam.Rot = rig.transform;
		rig.SetActive(true);

		var g = new GameObject("Spellbook");
		g.SetActive(false);
		var gui = g.AddComponent<SpellbookGui>();
		Transform Child(string name, Vector3 at) {
			var t = new GameObject(name).transform;
			t.SetParent(g.transform);
			t.localPosition = at;
			return t;
		}
		gui.BookTarget = Child("BookTarget", new Vector3(0, 2, -3));
		gui.BookFollow = Child("Book", Vector3.zero);
		gui.LeftSide = Child("Left", Vector3.zero);
		gui.RightSide = Child("Right", Vector3.zero);
		gui.OpenPlace = Child("Open", new Vector3(0, 1.5f, 1));
		gui.ClosePlace = Child("Closed", new Vector3(0, 0, -0.5f));
		gui.WitchAnim = w.WitchAnim; gui.WitchMove = w; gui.Hook = w.Hook; gui.BudCam = budCam;
		gui.WitchHealth = w.GetComponent<WitchHealth>();
		gui.WitchHealth.Book = gui;
		gui.OpenBookText = new GameObject("Hint").AddComponent<Text>();
		g.SetActive(true);
		WitchMovementTests.Run(0.1f, w);
		Assert.Equal("select / b-key", gui.OpenBookText.text);

		// Open: she stops, turns to the camera, a leg holds the book, which opens at the open place; the camera comes.
		Host.SetButton("Spellbook", true);
		WitchMovementTests.Run(0.04f, w);
		Host.SetButton("Spellbook", false);
		Assert.True(GameControl.control.noMove);
		Assert.Same(gui.BookTarget, budCam.BookTarget);
		Assert.Equal(180f, w.transform.eulerAngles.y, 1);
		Assert.Contains(w.GetComponentsInChildren<LegStepper>(), l => l.SpecialTarget == gui.BookFollow);
		WitchMovementTests.Run(1f, w);
		Assert.True(Vector3.Distance(gui.BookFollow.localPosition, gui.OpenPlace.localPosition) < 0.01f);
		Assert.Equal(70f, gui.LeftSide.localEulerAngles.y, 1);
		Assert.True(Vector3.Distance(cam.position, gui.BookTarget.position) < 0.01f);
		Assert.Equal("", gui.OpenBookText.text);
		Cast("Fire", w);
		Assert.False(w.Book.Casting, "no spells while the book is open");

		// Close: she may move, the pages fold, the book goes back and the leg lets go.
		Host.SetButton("Spellbook", true);
		WitchMovementTests.Run(0.04f, w);
		Host.SetButton("Spellbook", false);
		Assert.False(GameControl.control.noMove);
		Assert.Null(budCam.BookTarget);
		Assert.Equal(45f, gui.LeftSide.localEulerAngles.y, 1);
		WitchMovementTests.Run(1f, w);
		Assert.True(Vector3.Distance(gui.BookFollow.localPosition, gui.ClosePlace.localPosition) < 0.01f);
		Assert.DoesNotContain(w.GetComponentsInChildren<LegStepper>(), l => l.SpecialTarget == gui.BookFollow);

		// A hit closes it; a dead witch cannot open it.
		gui.OpenBook();
		w.GetComponent<Health>().RecieveDamage(0.5f);
		WitchMovementTests.Run(0.04f, w);
		Assert.False(GameControl.control.noMove);
		gui.WitchHealth.Dead = true;
		gui.OpenBook();
		Assert.False(GameControl.control.noMove);
	}
}
