using System.Linq;
using pelberia;
using StandIns;
using UnityEngine;
using Xunit;

/// <summary>J27: scenery effects: fog colour and density, light, lagging rotation, random start pose and
/// scale, floating away, a painting fixed to the wall behind it, hit effects by impact speed, following the
/// main camera, snapping to the ground.</summary>
public class SceneryTests {
	const int Wall = 8;

	static T Make<T>(string name, Vector3 at) where T : Component {
		var g = new GameObject(name);
		g.SetActive(false);
		g.transform.position = at;
		T c = g.AddComponent<T>();
		return c;
	}
	static GameObject Box(string name, Vector3 at, Vector3 size) {
		var g = new GameObject(name) { layer = Wall };
		g.transform.position = at;
		g.AddComponent<BoxCollider>().size = size;
		return g;
	}
	static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name + "(Clone)");

	[Fact]
	public void SceneryChangesWhatItSays() {
		Common.Control();
		var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		cam.transform.SetPositionAndRotation(new Vector3(3, 4, 5), Quaternion.Euler(20, 30, 0));
		Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
		Box("Wall", new Vector3(0, 2, -3), new Vector3(10, 10, 1));
		RenderSettings.skybox.SetColor("_Tint", new Color(0.2f, 0.3f, 0.4f));
		GameControl.control.maxDot = 3f;

		var fog = Make<Fog>("Fog", Vector3.zero);
		var density = Make<FogDensity>("FogDensity", new Vector3(0, 120, 0));
		var light = Make<DirLight>("Sun", Vector3.zero);
		light.Light = light.gameObject.AddComponent<Light>();
		var rot = Make<RandomStartRot>("Rock", Vector3.zero);
		rot.Xmin = 10; rot.XMax = 20;
		var scale = Make<RandomStartScale>("Bush", Vector3.zero);
		var lag = Make<RotTest>("Hat", Vector3.zero);
		lag.RotateThis = new GameObject("HatMesh").transform;
		var balloon = Make<FloatAway>("Balloon", new Vector3(0, 1, 0));
		balloon.gameObject.AddComponent<Rigidbody>().useGravity = false;
		var painting = Make<Painting>("Painting", new Vector3(0, 2, 0));
		painting.Layer = 1 << Wall;
		for (int i = 0; i < 3; i++) new GameObject("Canvas" + i).AddComponent<MeshRenderer>().transform.SetParent(painting.transform, false);
		var follow = Make<FollowMainCamera>("Sky", Vector3.zero);
		var grounded = Make<GroundOnStart>("Tree", new Vector3(2, 10, 2));
		grounded.groundLayer = 1 << Wall;
		foreach (var c in new Component[] { fog, density, light, rot, scale, lag, balloon, painting, follow, grounded }) c.gameObject.SetActive(true);
		Host.Frame();

		Assert.Equal(new Color(0.2f, 0.3f, 0.4f), RenderSettings.fogColor);
		Assert.Equal(0.0055f - 100 * 0.000012f, RenderSettings.fogDensity, 6);
		Assert.InRange(light.Light.intensity, 0.999f, 0.999f + 0.02f + 0.15f);
		Vector3 e = rot.transform.eulerAngles;
		Assert.True(e.x >= 9.99f && e.x <= 20.01f && e.y <= 359.01f && Mathf.Abs(Mathf.DeltaAngle(0, e.z)) < 0.01f, "start pose " + e);
		Vector3 s = scale.transform.localScale;
		Assert.True(s.x >= 0.5f && s.x <= 0.6f && s.y >= 0.5f && s.y <= 0.7f && s.z == 1f, "start scale " + s);
		Assert.Equal(new Vector3(2, 0, 2), grounded.transform.position);
		Assert.Equal(cam.transform.position, follow.transform.position);
		Assert.Equal(cam.transform.rotation, follow.transform.rotation);

		// The painting hangs on the wall behind it: its joint holds its anchor on the wall; one canvas shows.
		var joint = painting.GetComponent<ConfigurableJoint>();
		Assert.Equal(new Vector3(0, 2, -2.5f), joint.connectedAnchor);
		Assert.Single(painting.GetComponentsInChildren<MeshRenderer>(), r => r.enabled);
		Host.Run(1f);
		Assert.True(Vector3.Distance(painting.transform.TransformPoint(joint.anchor), joint.connectedAnchor) < 0.01f);

		// Higher up the fog thins to nothing; turning the hat swings its mesh past the turn, then it settles.
		density.transform.position = new Vector3(0, 1000, 0);
		lag.transform.rotation = Quaternion.Euler(0, 90, 0);
		float swing = 0;
		for (int i = 0; i < 50; i++, Host.Frame()) swing = Mathf.Max(swing, Quaternion.Angle(lag.RotateThis.rotation, Quaternion.identity));
		Assert.Equal(0f, RenderSettings.fogDensity);
		Assert.True(swing > 100f, "swung past the turn: " + swing);
		Host.Run(3f);
		Assert.True(Quaternion.Angle(lag.RotateThis.rotation, lag.transform.rotation) < 1f);

		// The balloon floats up ever faster, and is gone 400 above where it started.
		Assert.True(balloon.transform.position.y > 1.1f && balloon.GetComponent<Rigidbody>().velocity.y > 0.05f);
		balloon.transform.position = new Vector3(0, 402, 0);
		Host.Frame();
		Assert.True(balloon == null);
	}

	[Fact]
	public void HitEffectsClothAndWhatFindsNothing() {
		Common.Control();
		var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		cam.transform.SetPositionAndRotation(new Vector3(3, 4, 5), Quaternion.Euler(20, 30, 0));

		// Hits make light, medium or heavy effects above 3, 9 and 18, at most one a tenth of a second; rubbing makes dust.
		var crate = Make<SoundOnColli>("Crate", new Vector3(0, 1, 0));
		crate.HitFXLight = Host.Prefab("Light"); crate.HitFXMedium = Host.Prefab("Medium");
		crate.HitFXHeavy = Host.Prefab("Heavy"); crate.DustFX = Host.Prefab("Dust");
		crate.gameObject.SetActive(true);
		Host.Frame();
		void Hit(float speed, string message = "OnCollisionEnter") =>
			Host.Collide(crate.gameObject, new Collision(null, new Vector3(0, speed, 0), new ContactPoint(new Vector3(0, 0.5f, 1), Vector3.up)), message);
		Hit(2.5f); Host.Run(0.12f);
		Hit(5); Hit(20); Host.Run(0.12f);
		Hit(12); Host.Run(0.12f);
		Hit(20); Host.Frame();
		Assert.Equal((1, 1, 1), (Count("Light"), Count("Medium"), Count("Heavy")));
		Hit(2, "OnCollisionStay"); Hit(0.5f, "OnCollisionStay");
		Assert.Equal(1, Count("Dust"));

		// Cloth is off only in a frame it jumped more than 3.
		var cape = Make<ClothFix>("Cape", Vector3.zero);
		var cloth = cape.gameObject.AddComponent<Cloth>();
		cape.gameObject.SetActive(true);
		Host.Frame();
		cape.transform.position += new Vector3(2, 0, 0);
		Host.Frame();
		Assert.True(cloth.enabled);
		cape.transform.position += new Vector3(5, 0, 0);
		Host.Frame();
		Assert.False(cloth.enabled);
		Host.Frame();
		Assert.True(cloth.enabled);

		// Following with zeroy stays on the ground and only turns about y.
		var follow = Make<FollowMainCamera>("Sky", Vector3.zero);
		follow.zeroy = true;
		// With no wall behind or ground below, a painting or a tree removes itself.
		var painting = Make<Painting>("Painting", new Vector3(0, 2, 0));
		painting.Layer = 1 << Wall;
		var tree = Make<GroundOnStart>("Tree", new Vector3(2, 10, 2));
		tree.groundLayer = 1 << Wall;
		foreach (var c in new Component[] { follow, painting, tree }) c.gameObject.SetActive(true);
		Host.Frame();
		Assert.Equal(new Vector3(3, 0, 5), follow.transform.position);
		Assert.Equal(30f, follow.transform.eulerAngles.y, 2);
		Assert.Equal(0f, Vector3.Angle(follow.transform.up, Vector3.up), 2);
		Assert.True(painting == null && tree == null);
	}
}
