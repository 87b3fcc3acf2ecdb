using System.Linq;
using pelberia;
using Photon.Pun;
using StandIns;
using UnityEngine;
using Xunit;

/// <summary>J23: the witch's network copy (DummyWitch): her own copy mirrors her and sends what she does;
/// a remote copy follows what it is sent and each RPC reaches its method.</summary>
public class WitchCopyTests {
	/// <summary>The "DummyWitch" prefab, registered for PhotonNetwork.Instantiate: a body that mirrors the
	/// witch, five hearts, a cross, ping and clipping checks, and the witch herself (NotLocalThings), shown
	/// only on remote copies.</summary>
	static GameObject Prefab() {
		GameObject p = Host.Prefab("DummyWitch");
		var view = p.AddComponent<PhotonView>();
		var dw = p.AddComponent<DummyWitch>();
		dw.PV = view;
		dw.MyRb = p.AddComponent<Rigidbody>();
		dw.MyRb.useGravity = false;
		dw.Hidden = false;
		dw.SwordedFX = Host.Prefab("SwordedFX");
		dw.Ping = p.AddComponent<PingCheck>();
		dw.Ping.photonView = view;
		dw.clip = p.AddComponent<ClippingCheck>();
		dw.clip.layer = 1 << WitchMovementTests.Ground;
		dw.clip.HalfSize = new Vector3(0.4f, 0.4f, 0.4f);
		dw.Cross = new GameObject("Cross");
		dw.Cross.transform.SetParent(p.transform);
		dw.Hearts = new GameObject[5];
		for (int i = 0; i < 5; i++) (dw.Hearts[i] = new GameObject("Heart" + i)).transform.SetParent(p.transform);

		WitchMovement w = WitchMovementTests.Witch(Vector3.zero, false);
		w.gameObject.SetActive(false);
		w.transform.SetParent(p.transform);
		dw.NotLocalThings = w.gameObject;
		dw.WitchMove = w; dw.WitchRb = w.Rb; dw.WitchAnim = w.WitchAnim; dw.Book = w.Book;
		w.Book.PV = w.Book.gameObject.AddComponent<PhotonView>();
		Host.Register("DummyWitch", p);
		return p;
	}

	/// <summary>The local witch in an online room, with her copy spawned by OnJoinedRoomInstantiate.</summary>
	static (WitchMovement witch, DummyWitch copy) Joined() {
		WitchMovementTests.World();
		new GameObject("Dummies") { tag = "Dummies" };
		WitchMovement w = WitchMovementTests.Witch(new Vector3(0, 0.5f, 0));
		var spawner = new GameObject("Spawner").AddComponent<OnJoinedRoomInstantiate>();
		spawner.PrefabToInstantiate = Prefab();
		spawner.LocalRb = w.Rb;
		spawner.LocalWitchMovement = w;
		PhotonNetwork.ConnectUsingSettings();
		Host.Frame();
		PhotonNetwork.CreateRoom("witches");
		WitchMovementTests.Run(0.3f, w);
		return (w, Object.FindObjectsOfType<DummyWitch>().Single());
	}

	[Fact]
	public void OwnCopyMirrorsHerAndARemoteCopyFollows() {
		(WitchMovement w, DummyWitch copy) = Joined();
		GameControl.control.playerName = "Pel";
		Assert.True(copy.PV.IsMine);
		Assert.Same(copy, w.DummyWitch);
		Assert.Same(w.Rb, copy.LocalWitchRb);
		Assert.False(copy.NotLocalThings.activeSelf);

		w.Rb.velocity = new Vector3(3, 0, 0);
		WitchMovementTests.Run(0.5f, w);
		Assert.True(copy, "the copy lives on");
		// Mirrored each physics step, before that step moves her.
		Assert.True(Vector3.Distance(w.transform.position, copy.transform.position) < w.Rb.velocity.magnitude * Time.fixedDeltaTime + 0.01f);
		Assert.True(Vector3.Distance(w.Rb.velocity, copy.MyRb.velocity) < 0.1f);
		Assert.Equal("Pel", copy.PV.Owner.NickName);

		// A remote "Pel" joins: the local name is taken, so hers becomes "Pel1", and her copy says so.
		var remote = Host.PhotonInstantiateAs(Host.PhotonAddPlayer("Pel"), "DummyWitch", new Vector3(10, 0.5f, 0), Quaternion.identity).GetComponent<DummyWitch>();
		WitchMovementTests.Run(0.1f, w);
		Assert.Equal("Pel1", GameControl.control.playerName);
		Assert.Equal("Pel1", copy.PV.Owner.NickName);
		Assert.True(remote.NotLocalThings.activeInHierarchy);
		Assert.Same(GameObject.FindWithTag("Dummies").transform, remote.NotLocalThings.transform.parent);
		Assert.False(remote.WitchMove.PlayerControl);

		// The remote witch follows what its view is sent (position and velocity).
		remote.transform.position = new Vector3(12, 0.5f, 4);
		remote.MyRb.velocity = new Vector3(0, 0, 2);
		WitchMovementTests.Run(0.6f, w);
		Vector3 body = remote.WitchRb.transform.position, sent = remote.transform.position;
		Assert.True(sent.z > 4.5f, "the view moves on by its velocity: " + sent);
		Assert.True(Vector3.Distance(body, sent) < 0.3f, "followed: " + body + " vs " + sent);

		// Far off, she jumps to it.
		remote.transform.position = new Vector3(40, 0.5f, 0);
		WitchMovementTests.Run(0.04f, w);
		Assert.True(Vector3.Distance(remote.WitchRb.transform.position, remote.transform.position) < 1f);

		// Her lead is halved where it would clip into a car (named in the chat), not into her own car.
		Vector3 at = remote.WitchRb.transform.position;
		GameObject car = WitchMovementTests.Box("Car", at, Vector3.one);
		car.AddComponent<Racecar>();
		Assert.Equal(new Vector3(0, 0, 0.5f), remote.clip.AdjustCheck(at, new Vector3(0, 0, 1), Quaternion.identity));
		Assert.Equal("Car", GameObject.FindWithTag("Chat").GetComponent<RoomChat>().Lines.Last());
		remote.clip.MyCar = car.GetComponent<Racecar>();
		Assert.Equal(new Vector3(0, 0, 1), remote.clip.AdjustCheck(at, new Vector3(0, 0, 1), Quaternion.identity));
	}

	[Fact]
	public void EachRpcReachesItsMethod() {
		(WitchMovement w, DummyWitch copy) = Joined();
		var remote = Host.PhotonInstantiateAs(Host.PhotonAddPlayer("Pel"), "DummyWitch", new Vector3(10, 0.5f, 0), Quaternion.identity).GetComponent<DummyWitch>();
		WitchMovementTests.Run(0.1f, w);
		// What her copy sent reaches the remote copy as the other client's copy of her would get it.
		void Deliver() {
			foreach (SentRpc s in Host.PhotonSentRpcs.Where(s => s.View == copy.PV && s.Target == RpcTarget.Others).ToList())
				remote.PV.RPC(s.Method, RpcTarget.All, s.Args);
			Host.PhotonSentRpcs.Clear();
		}
		float now = Online.Things.CurrentTime;

		// Weapon, then bow.
		Host.SetButton("NextWeapon", true);
		WitchMovementTests.Run(0.04f, w);
		Host.SetButton("NextWeapon", false);
		copy.ShootBow(now, Vector3.forward, w.transform.position, 0, 1f);
		Deliver();
		Assert.Equal(1, remote.WitchMove.Weap.ActiveWeapon);
		Assert.True(remote.WitchMove.Bow.gameObject.activeSelf && !remote.WitchMove.Sword.gameObject.activeSelf);
		Assert.True(remote.WitchMove.Bow.Shooting);
		Assert.True(remote.DontSyncTimer > 0.1f);

		// Bomb.
		Host.SetButton("NextWeapon", true);
		WitchMovementTests.Run(0.04f, w);
		Host.SetButton("NextWeapon", false);
		copy.ThrowBomb(now, Vector3.forward, w.transform.position, 0, 1f);
		Deliver();
		Assert.True(remote.WitchMove.Bomb.gameObject.activeSelf);
		Assert.True(remote.WitchMove.Bomb.Throwing);

		// Sword swing, back on the sword.
		Host.SetButton("NextWeapon", true);
		WitchMovementTests.Run(0.04f, w);
		Host.SetButton("NextWeapon", false);
		copy.StartSwing(now, Vector3.forward, w.transform.position, 1, 1f);
		Deliver();
		Assert.True(remote.WitchMove.Sword.gameObject.activeSelf);
		Assert.True(remote.WitchMove.Sword.Swinging);
		Assert.Equal(SwordThings.State.Attack, remote.WitchMove.Sword.CurrentState);

		// Hook: she hooks a point; a remote leg reaches for it.
		var point = new GameObject("HookPoint") { tag = "HookPoint", layer = WitchMovementTests.HookLayer };
		point.transform.position = w.transform.position + new Vector3(0, 3, 1);
		point.AddComponent<SphereCollider>();
		Host.SetButton("Hook", true);
		WitchMovementTests.Run(0.1f, w);
		Host.SetButton("Hook", false);
		Assert.True(w.Hook.Hooked);
		Deliver();
		Assert.Contains(remote.WitchMove.GetComponentsInChildren<LegStepper>(), l => l.TargetPoint == point.transform.position);

		// Health: a hit leaves her 0.5 of 3; the remote copy shows the hearts i with 0.5 * 4 >= i.
		w.GetComponent<Health>().RecieveDamage(2.5f);
		WitchMovementTests.Run(0.04f, w);
		Deliver();
		Assert.Equal(0.5f, remote.DummyHp);
		Assert.Equal(new[] { true, true, true, false, false }, remote.Hearts.Select(h => h.activeSelf));

		// Present and gold (nothing sends gold while no party table is set: it is delivered as sent).
		copy.XmasPresentToggle(true);
		Deliver();
		Assert.True(remote.WitchMove.XmasPresent.activeSelf);
		remote.PV.RPC("RPCGoldSync", RpcTarget.All, 750f);
		Assert.Equal(750f, remote.Gold);
	}
}
