using System.Linq;
using pelberia;
using Photon.Pun;
using StandIns;
using UnityEngine;
using Xunit;

/// <summary>J25: the UFO boss picks a witch, spawns its attacks, and pooled bullets fly, hurt and return.</summary>
public class UfoBossTests {
	// What a boss arena holds: the Control object with its chat and synced clock, the main camera on
	// its rig, "Dummies", this client master of a room, and the local witch ("BulletHit", Health)
	// whose network copy is spawned under "Dummies" and handed her body.
	internal static Health Arena(Vector3 witchPos) {
		GameControl game = Common.Control();
		var chat = Child(game.gameObject, "Chat");
		chat.tag = "Chat";
		chat.AddComponent<PhotonView>();
		chat.AddComponent<RoomChat>();
		Online online = game.gameObject.AddComponent<Online>();
		(online.photonView, online.BrainCheat) = (game.gameObject.AddComponent<PhotonView>(), new GameObject("BrainCheat"));
		Child(new GameObject("CameraRig"), "Camera").AddComponent<Camera>().tag = "MainCamera";
		new GameObject("Dummies") { tag = "Dummies" };
		PhotonNetwork.ConnectUsingSettings();
		Host.Frame();
		PhotonNetwork.CreateRoom("boss");
		Host.Frame();

		var witch = new GameObject("Witch") { tag = "BulletHit" };
		witch.transform.position = witchPos;
		var rb = witch.AddComponent<Rigidbody>();
		(rb.useGravity, rb.mass) = (false, 100f);
		witch.AddComponent<CapsuleCollider>().isTrigger = true;
		GameObject copy = Host.Prefab("DummyWitch");
		DummyWitch dw = copy.AddComponent<DummyWitch>();
		(dw.PV, dw.MyRb, dw.NotLocalThings, dw.Cross, dw.Hearts) = (copy.AddComponent<PhotonView>(), copy.AddComponent<Rigidbody>(), Child(copy, "NotLocal"), Child(copy, "Cross"), new GameObject[0]);
		dw.MyRb.isKinematic = true;
		Host.Register("DummyWitch", copy);
		PhotonNetwork.Instantiate("DummyWitch", witchPos, Quaternion.identity).GetComponent<DummyWitch>().LocalWitchRb = rb;
		return witch.AddComponent<Health>();
	}

	// A boss as the arenas hold it: a body without gravity on its island, synced by its own view,
	// with its health bar; its mesh a child that the boss scripts detach.
	internal static BossHealth Boss(Transform island, Vector3 pos, float maxHp) {
		var boss = Child(island.gameObject, "Boss");
		boss.transform.position = pos;
		boss.AddComponent<Rigidbody>().useGravity = false;
		boss.AddComponent<Health>().MaxHitPoints = maxHp;
		BossHealth bh = boss.AddComponent<BossHealth>();
		(bh.photonView, bh.HealthBar, bh.LerpedTransform) = (boss.AddComponent<PhotonView>(), new GameObject("Bar").transform, Child(boss, "Mesh").transform);
		return bh;
	}

	internal static GameObject Child(GameObject parent, string name) {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static UfoAttack Ufo(GameObject attack) {
		var island = new GameObject("Island");
		BossHealth bh = Boss(island.transform, new Vector3(0, 10, 0), 100f);
		bh.GetComponent<Rigidbody>().drag = 1f;
		UfoMove move = bh.gameObject.AddComponent<UfoMove>();
		(move.photonView, move.UfoMesh, move.ChillPoint) = (bh.photonView, bh.LerpedTransform, Child(island, "Chill").transform);
		move.ChillPoint.position = new Vector3(0, 5, 0);
		UfoAttack ufo = bh.gameObject.AddComponent<UfoAttack>();
		(ufo.photonView, ufo.Move, ufo.Attacks) = (bh.photonView, move, new[] { attack });
		Host.Frame();
		return ufo;
	}

	// The bullet ring attack: a BulletStream whose pooled bullet waits, flies and returns.
	static GameObject Stream(int pairs, PooledObject spawnPart = null, PooledObject hitPart = null) {
		GameObject b = Host.Prefab("Bullet");
		b.AddComponent<Rigidbody>();
		Bullet bullet = b.AddComponent<Bullet>();
		(bullet.po, bullet.colli, bullet.speed, bullet.lifeTime) = (b.AddComponent<PooledObject>(), b.AddComponent<SphereCollider>(), 10f, 2f);
		(bullet.spawnPart, bullet.hitPart) = (spawnPart, hitPart);
		GameObject stream = Host.Prefab("BulletStream");
		BulletStream bs = stream.AddComponent<BulletStream>();
		(bs.Bullet, bs.bulletAmount) = (bullet.po, pairs);
		return stream;
	}

	static object[] LastSent(string method) => Host.PhotonSentRpcs.Last(r => r.Method == method).Args;

	[Fact]
	public void HurtUfoTargetsWitchFiresPooledBulletsThatHitAndReturn() {
		Health witch = Arena(new Vector3(20, 0, 0));
		UfoAttack ufo = Ufo(Stream(5));
		Host.Run(1.5f);
		Assert.DoesNotContain(Host.PhotonSentRpcs, r => r.Method == "RPCNewAttack");

		ufo.GetComponent<Health>().RecieveDamage(10f);
		Host.Run(1.3f);
		Assert.Equal(new Vector3(20, 3, 0), (Vector3)LastSent("RPCNewTarget")[1]);
		Assert.True(Vector3.Angle(Vector3.right, (Vector3)LastSent("RPCNewAttack")[2]) < 1f);
		Vector3 from = (Vector3)LastSent("RPCNewAttack")[1];
		Bullet[] bullets = Object.FindObjectsOfType<Bullet>();
		Assert.Equal(10, bullets.Length);
		Assert.All(bullets, b => Assert.True(b.colli.enabled && b.transform.forward.x > 0.9f && Vector3.Dot(b.transform.position - from, b.transform.forward) > 0.1f)); // flying out toward her

		Host.Trigger(bullets[0].gameObject, witch.GetComponent<Collider>());
		Assert.Equal(1.75f, witch.HitPoints);
		Assert.True(witch.GetComponent<Rigidbody>().velocity.x > 0f);
		Assert.False(bullets[0].gameObject.activeSelf);
		Host.Run(1.5f);
		Assert.All(bullets, b => Assert.True(b != null && !b.gameObject.activeSelf)); // back in the pool

		Host.Run(0.9f); // the next ring, 3 s after the first, reuses them
		Bullet[] again = Object.FindObjectsOfType<Bullet>();
		Assert.Equal(10, again.Length);
		Assert.All(again, b => Assert.Contains(b, bullets));
		Assert.All(again, b => Assert.False(b.colli.enabled)); // waiting again, as a fresh one does
		Assert.True(ufo.GetComponent<Rigidbody>().velocity.x > 2f); // steering to her
	}

	[Fact]
	public void PoolPerPrefabRestartsReusedBulletsAndDropsDestroyedOnes() {
		Common.Control();
		GameObject flash = Host.Prefab("Flash"), pop = Host.Prefab("Pop");
		ParticleSystem.MainModule main = flash.AddComponent<ParticleSystem>().main;
		(main.loop, main.duration, main.stopAction) = (false, 0.5f, ParticleSystemStopAction.Callback); // returns once played
		GameObject stream = Stream(1, flash.AddComponent<PooledObject>(), pop.AddComponent<PooledObject>());
		Object.Instantiate(stream, Vector3.zero, Quaternion.identity);
		Host.Run(0.3f);
		Bullet[] bullets = Object.FindObjectsOfType<Bullet>();
		Assert.Equal(2, bullets.Length);
		Assert.Equal(2, Object.FindObjectsOfType<PooledObject>().Count(p => p.name == "Flash(Clone)")); // one flash per use
		Assert.All(bullets, b => Assert.False(b.colli.enabled || b.transform.position.z > 0.5f)); // still waiting

		GameControl.control.bossJustDied = 1f; // a boss died: every bullet goes back with its hit effect
		Host.Frame();
		Assert.All(bullets, b => Assert.False(b.gameObject.activeSelf));
		Assert.Equal(2, Object.FindObjectsOfType<PooledObject>().Count(p => p.name == "Pop(Clone)"));

		Host.Run(1f);
		Object.Instantiate(stream, Vector3.zero, Quaternion.identity);
		Host.Run(0.1f);
		Bullet[] again = Object.FindObjectsOfType<Bullet>();
		Assert.Equal(bullets.OrderBy(b => b.GetInstanceID()), again.OrderBy(b => b.GetInstanceID())); // the returned ones, not a flash or a pop
		Assert.Equal(2, Object.FindObjectsOfType<PooledObject>().Count(p => p.name == "Flash(Clone)")); // the flashes came back and are reused

		Host.Run(2f);
		Host.LoadScene(0); // the scene's pooled instances are gone: new ones are made
		Host.Frame();
		Object.Instantiate(stream, Vector3.zero, Quaternion.identity);
		Host.Run(0.1f);
		Assert.Equal(2, Object.FindObjectsOfType<Bullet>().Count(b => !bullets.Contains(b)));
	}

	[Fact]
	public void UfoIdlesWhileWholeAttacksFasterWhenHurtAndFollowsWithItsBeams() {
		Health witch = Arena(new Vector3(20, 0, 0));
		GameObject beam = Host.Prefab("SpinBeam");
		beam.AddComponent<SpinBeam>();
		beam.AddComponent<FollowPosRot>().Rot = false;
		UfoAttack ufo = Ufo(beam);
		Host.Run(2.1f);
		Assert.DoesNotContain(Host.PhotonSentRpcs, r => r.Method == "RPCNewAttack");
		Assert.True(Vector3.Distance(new Vector3(0, 8, 0), (Vector3)LastSent("RPCNewTarget")[1]) < 2.01f); // around its chill point

		ufo.GetComponent<Health>().RecieveDamage(50f); // below 60%: every 2 s, not 3
		Host.Run(6.1f);
		Assert.Equal(4, Host.PhotonSentRpcs.Count(r => r.Method == "RPCNewAttack"));
		SpinBeam last = Object.FindObjectsOfType<SpinBeam>().Last();
		Assert.Equal(ufo.Move.UfoMesh, last.GetComponent<FollowPosRot>().Target);
		Assert.Equal(ufo.Move.UfoMesh.position, last.transform.position);
		Assert.True(last.transform.localScale.x > 1f);

		witch.transform.position = new Vector3(100, 0, 0); // out of its reach: no new target
		Host.Frame();
		int targets = Host.PhotonSentRpcs.Count(r => r.Method == "RPCNewTarget");
		Host.Run(2f);
		Assert.Equal(targets, Host.PhotonSentRpcs.Count(r => r.Method == "RPCNewTarget"));
	}
}
