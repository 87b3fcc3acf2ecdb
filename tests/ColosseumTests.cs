using System.Linq;
using StandIns;
using UnityEngine;
using Xunit;

/// <summary>J26: the colosseum boss, once hurt, picks a laser target, beams and move points and plays them.</summary>
public class ColosseumTests {
	// The arena (witch at x 10 with her copy, this client master of a room) and the boss as the
	// colosseum holds it: its beams and laser on its mesh, three move points, a boat for its death.
	static ColosseumBoss Build() {
		UfoBossTests.Arena(new Vector3(10, 0, 0));
		var arena = new GameObject("Colosseum");
		BossHealth bh = UfoBossTests.Boss(arena.transform, new Vector3(0, 5, -10), 10f);
		bh.GetComponent<Rigidbody>().drag = 1f;
		bh.Boat = BossAndBoatTests.Boat(new GameObject("Port").transform);
		ColosseumBoss boss = bh.gameObject.AddComponent<ColosseumBoss>();
		(boss.PV, boss.Mesh) = (bh.photonView, bh.LerpedTransform);
		boss.MovePoints = new[] { new Vector3(0, 5, 0), new Vector3(20, 5, 0), new Vector3(-20, 5, 0) }.Select(p => {
			Transform t = UfoBossTests.Child(arena, "Point").transform;
			t.position = p;
			return t;
		}).ToArray();
		boss.Beams = new[] { UfoBossTests.Child(boss.Mesh.gameObject, "Beam").AddComponent<ColoBeam>(), UfoBossTests.Child(boss.Mesh.gameObject, "Beam").AddComponent<ColoBeam>() };
		boss.Laser = UfoBossTests.Child(boss.Mesh.gameObject, "Laser").AddComponent<ColoLaser>();
		boss.Laser.RotSpeed = 30f;
		Host.Frame();
		return boss;
	}

	static int Sent(string method) => Host.PhotonSentRpcs.Count(r => r.Method == method);
	static object[] Last(string method) => Host.PhotonSentRpcs.Last(r => r.Method == method).Args;

	[Fact]
	public void HurtBossLasersItsTargetGrowsBeamsAndMoves() {
		ColosseumBoss boss = Build();
		Host.Run(3.1f);
		Assert.Equal(0, Sent("RPCStartLaser") + Sent("RPCStartBeam"));
		Assert.All(Host.PhotonSentRpcs.Where(r => r.Method == "RPCNewTarget"), r => Assert.Equal(0, r.Args[1]));

		boss.GetComponent<Health>().RecieveDamage(1f);
		Host.Run(4.05f);
		Vector3 dir = (Vector3)Last("RPCStartLaser")[0];
		Assert.True(Vector3.Angle(new Vector3(10, 0, 0) - boss.transform.position, dir) < 2f); // at the witch
		dir.y = 0;
		Assert.True(boss.Laser.Lasering);
		Assert.True(Vector3.Angle(dir, boss.Laser.transform.up) < 1f && Vector3.Angle(Vector3.down, boss.Laser.transform.forward) < 1f);
		Assert.True(boss.Beams.Any(b => b.transform.localScale.x > 1f));
		GameObject.Find("Witch").transform.position = new Vector3(100, 0, 0); // out of its reach: no next laser
		int next = (int)Last("RPCNewTarget")[1];
		Assert.NotEqual(0, next);
		Host.Run(1f);
		Assert.True(Vector3.Dot(boss.GetComponent<Rigidbody>().velocity, boss.MovePoints[next].position - boss.transform.position) > 0f);

		Host.Run(1.5f); // the sweep: open, turning about its X axis
		Assert.True(boss.Laser.transform.localScale.z > 0.9f);
		Assert.True(Vector3.Angle(Vector3.down, boss.Laser.transform.forward) > 30f);
		Host.Run(1.5f); // done after 2.9 s: closed, back to its start
		Assert.False(boss.Laser.Lasering);
		Assert.Equal(0f, boss.Laser.transform.localScale.z, 2);
		Assert.Equal(Quaternion.identity, boss.Laser.transform.rotation);
		Assert.Equal(1, Sent("RPCStartLaser"));
	}

	[Fact]
	public void DeathClosesTheLaserAndStopsTheBoss() {
		ColosseumBoss boss = Build();
		Health hp = boss.GetComponent<Health>();
		hp.RecieveDamage(1f);
		Host.Run(6f);
		Assert.True(boss.Laser.Lasering && boss.Laser.transform.localScale.z > 0.9f);
		int sent = Sent("RPCStartLaser") + Sent("RPCStartBeam") + Sent("RPCNewTarget");

		hp.RecieveDamage(20f);
		Host.Frame();
		Host.Frame();
		Assert.False(boss.Laser.Lasering);
		Assert.Equal(0f, boss.Laser.transform.localScale.z); // shut at once, and kept shut while the death lasts
		Host.Run(0.5f);
		Assert.Equal(0f, boss.Laser.transform.localScale.z, 2);
		Assert.All(boss.Beams, b => Assert.False(b.Growing));
		Host.Run(3f);
		Assert.Equal(sent, Sent("RPCStartLaser") + Sent("RPCStartBeam") + Sent("RPCNewTarget"));
	}
}
