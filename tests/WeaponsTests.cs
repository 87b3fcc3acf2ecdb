using Photon.Pun;
using StandIns;
using UnityEngine;
using Xunit;
using static WitchMovementTests;

/// <summary>J21: weapons switched, the sword swung, arrows shot, a bomb thrown, the pong ball hit, on Rewired input.</summary>
public class WeaponsTests {
	static void Press(string action, float seconds, params WitchMovement[] witches) {
		Host.SetButton(action, true);
		Run(seconds, witches);
		Host.SetButton(action, false);
	}

	static void Place(WitchMovement w, Vector3 at) {
		w.transform.position = at;
		w.Rb.velocity = Vector3.zero;
	}

	[Fact]
	public void SwingsShootsAndThrowsAtAnotherWitch() {
		World();
		WitchMovement w = Witch(new Vector3(0, 0.5f, 0));
		WitchMovement foe = Witch(new Vector3(0, 0.5f, 1.2f), false);
		Health foeHp = foe.GetComponent<Health>();
		Run(0.2f, w, foe);

		// A swing: held, released, wound up for 0.15 s, then it strikes the witch in front.
		Press("SwordUp", 0.1f, w, foe);
		Run(0.02f, w, foe);
		Assert.True(w.Sword.Swinging);
		Run(0.4f, w, foe);
		Assert.False(w.Sword.Swinging);
		Assert.Equal(2.75f, foeHp.HitPoints);
		Assert.True(foe.Rb.velocity.z > 3f, "knocked back: " + foe.Rb.velocity);

		// The bow: an arrow flies and sticks in her.
		Run(1f, w, foe);
		Place(w, new Vector3(0, 0.5f, 0));
		Place(foe, new Vector3(0, 0.5f, 6f));
		Press("NextWeapon", 0.02f, w, foe);
		Assert.True(w.Weap.Weapons[1].activeSelf && !w.Weap.Weapons[0].activeSelf);
		Press("SwordLeft", 0.1f, w, foe);
		Run(0.5f, w, foe);
		Arrow arrow = foe.HeadBob.GetComponentInChildren<Arrow>();
		Assert.NotNull(arrow);
		Assert.Equal(2.5f, foeHp.HitPoints);

		// The bomb bag: a bomb is lobbed and explodes on her.
		Run(1f, w, foe);
		Place(w, new Vector3(0, 0.5f, 0));
		Place(foe, new Vector3(0, 0.5f, 8f));
		Press("NextWeapon", 0.02f, w, foe);
		Assert.True(w.Weap.Weapons[2].activeSelf);
		Press("SwordUp", 0.1f, w, foe);
		Run(2f, w, foe);
		Assert.NotNull(GameObject.Find("Explosion(Clone)"));
		Assert.True(foeHp.HitPoints < 2.5f, "bombed: " + foeHp.HitPoints);
	}

	[Fact]
	public void ArrowsBounceOrStickSwingsParryAndThePongBallSpeedsUp() {
		World();
		WitchMovement w = Witch(new Vector3(0, 0.5f, 0));
		Run(0.2f, w);

		// Switching wraps around the three weapons.
		Press("PreviousWeapon", 0.02f, w);
		Assert.Equal(2, w.Weap.ActiveWeapon);
		Press("NextWeapon", 0.02f, w);
		Assert.True(w.Weap.Weapons[0].activeSelf && !w.Weap.Weapons[2].activeSelf);

		// A glancing hit on the ground bounces an arrow; a head-on hit sticks it.
		Arrow glancing = Object.Instantiate(w.Bow.Arrow, new Vector3(20, 0.3f, 0), Quaternion.identity).GetComponent<Arrow>();
		glancing.Velocity = new Vector3(0, -10, 20);
		Arrow headOn = Object.Instantiate(w.Bow.Arrow, new Vector3(-20, 1f, 0), Quaternion.identity).GetComponent<Arrow>();
		headOn.Velocity = new Vector3(0, 0, 20);
		Box("Wall", new Vector3(-20, 1f, 3f), new Vector3(4, 4, 1));
		Run(0.2f, w);
		Assert.True(glancing.Velocity.y > 0f && glancing.PingSound.isPlaying, "bounced: " + glancing.Velocity);
		Vector3 stuckAt = headOn.transform.position;
		Run(0.1f, w);
		Assert.Equal(stuckAt, headOn.transform.position);
		Assert.Equal(2.5f, stuckAt.z, 3);  // at the wall's face

		// A swing throws back a flying arrow in its reach, and hits the pong ball on, 10% faster, which
		// knocks her back and stuns her.
		Arrow incoming = Object.Instantiate(w.Bow.Arrow, new Vector3(0, 0.8f, 1.6f), Quaternion.identity).GetComponent<Arrow>();
		incoming.Velocity = new Vector3(0, 0, -0.5f);
		incoming.Gravity = 0f;
		var ball = new GameObject("PongBall") { layer = SwordLayer };
		ball.transform.position = new Vector3(0.3f, 0.5f, 1.6f);
		ball.AddComponent<SphereCollider>().radius = 0.2f;
		var pong = ball.AddComponent<PongBall>();
		pong.PV = ball.AddComponent<PhotonView>();
		pong.CollisionLayers = 1 << Ground;
		Run(0.02f, w);
		pong.Velocity = new Vector3(0, 0, -0.5f);
		Press("SwordUp", 0.02f, w);
		Run(0.25f, w);
		Assert.True(incoming.Velocity.z > 0f, "parried: " + incoming.Velocity);
		Assert.Equal(new Vector3(0, 0, 0.55f), pong.Velocity);
		Assert.True(w.Weap.StunTimer > 0f && w.Rb.velocity.z < 0f, "stunned and knocked back: " + w.Rb.velocity);
		Assert.Equal(SwordThings.State.Block, w.Sword.CurrentState);
		Assert.Contains(Host.PhotonSentRpcs, r => r.Method == "RPCBallHit" && r.Target == RpcTarget.Others);

		// With no swing left, a release does nothing.
		Press("SwordUp", 0.02f, w);
		Run(0.02f, w);
		Assert.False(w.Sword.Swinging);

		// The pong ball flies by itself, and bounces off the ground layer.
		ball.transform.position = new Vector3(10, 3f, 0);
		pong.Velocity = new Vector3(0, -12, 0);
		Run(0.5f, w);
		Assert.True(pong.Velocity.y > 0f && pong.Velocity.magnitude < 12f, "bounced: " + pong.Velocity);
	}

	[Fact]
	public void AimingSlowsHerAlongTheStickAndTheHighShotSparesHer() {
		World();
		WitchMovement w = Witch(new Vector3(0, 0.5f, 0));
		// The high shot's bonus group holds an arrow that starts behind her and flies on through her.
		GameObject bonus = ArrowPrefab("BonusArrow");
		bonus.transform.SetParent(w.Bow.BonusArrowHigh.transform, false);
		bonus.transform.localPosition = new Vector3(0, 0, -1.5f);
		Run(0.2f, w);
		Press("NextWeapon", 0.02f, w);

		// Aiming, the stick still moves her its way, slower.
		Host.SetAxis("Vertical", 1f);
		Press("SwordUp", 0.5f, w);
		Host.SetAxis("Vertical", 0f);
		Assert.True(w.transform.position.z > 0.1f, "moved forward: " + w.transform.position);
		Run(0.5f, w);
		Assert.Equal(3f, w.GetComponent<Health>().HitPoints);
		Assert.Null(w.HeadBob.GetComponentInChildren<Arrow>());
	}

	[Fact]
	public void ChargeSpeedsTheBombAPressInTheWindUpKeepsItAndItsBlastPushesEachBodyOnce() {
		World();
		WitchMovement w = Witch(new Vector3(0, 0.5f, 0));
		Run(0.2f, w);
		Press("PreviousWeapon", 0.02f, w);
		float Thrown(float hold) {
			Press("SwordUp", hold, w);
			Run(0.2f, w);
			Arrow bomb = Object.FindObjectOfType<Arrow>();
			Object.DestroyImmediate(bomb.gameObject);
			return bomb.Velocity.magnitude;
		}
		Assert.True(Thrown(1f) > 1.5f * Thrown(0.05f), "a held bomb flies faster");

		// A press during the wind-up waits for the throw, whose bomb still flies.
		Run(0.5f, w);
		Press("SwordUp", 0.1f, w);
		Run(0.04f, w);
		Press("SwordLeft", 0.3f, w);
		Assert.NotNull(Object.FindObjectOfType<Arrow>());

		// A body with two colliders is pushed as far as a body with one.
		Rigidbody Body(Vector3 at, int colliders) {
			GameObject b = Box("Body", at, Vector3.one * 0.4f);
			for (int i = 1; i < colliders; i++) Box("Part", at, Vector3.one * 0.4f).transform.SetParent(b.transform);
			Rigidbody rb = b.AddComponent<Rigidbody>();
			rb.useGravity = false;
			return rb;
		}
		Rigidbody one = Body(new Vector3(31, 0.5f, 0), 1), two = Body(new Vector3(29, 0.5f, 0), 2);
		Arrow blast = Object.Instantiate(w.Bomb.Sharper, new Vector3(30, 0.3f, 0), Quaternion.identity).GetComponent<Arrow>();
		(blast.ExplodeOnHit, blast.Velocity) = (true, new Vector3(0, -10, 0));
		Run(0.1f, w);
		Assert.True(one.velocity.magnitude > 1f);
		Assert.Equal(one.velocity.magnitude, two.velocity.magnitude, 3);
	}
}
