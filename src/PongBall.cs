/*
 * Moves a pong ball by its own velocity in fixed steps, bouncing it off CollisionLayers with a
 * raycast. Hits are replayed on every client through RPCBallHit, which sets the shared position
 * and velocity and holds the ball briefly so clients resume together.
 */
using Photon.Pun;
using Rewired;
using static pelberia.Online;
using UnityEngine;

public class PongBall : MonoBehaviour
{
	public LayerMask CollisionLayers;
	public PhotonView PV;
	public Vector3 Velocity;

	private void Start()
	{
		Velocity = Vector3.forward * 10;
	}

	float delayTimer;
	bool going;

	private void FixedUpdate()
	{
		// After a hit the ball waits; the going flag logs the current time once when movement
		// resumes.
		delayTimer -= Time.deltaTime;
		if (delayTimer > 0)
		{
			going = false;
			return;
		}

		if (!going)
		{
			going = true;
			Things.LocalChat(Things.CurrentTime.ToString());
		}

		Vector3 oldpos = transform.position;
		Vector3 pos = oldpos + Velocity * Time.deltaTime;
		// The ray length equals this step's travel, so a surface reached during the step is hit
		// rather than stepped over.
		float ray = Velocity.magnitude * Time.deltaTime;
		ShellRay(oldpos, pos, ray);

		if (Velocity.sqrMagnitude > 0)
			transform.forward = Velocity.normalized;
	}

	public void BallHit(Vector3 newdir, bool sendRPC)
	{
		float syncTime = Things.CurrentTime;
		// Each hit takes its direction from newdir and raises speed by 10%: 10 becomes 11.
		float curMag = Velocity.magnitude * 1.1f;
		Vector3 gvelo = newdir.normalized * curMag;
		Vector3 gpos = transform.position;
		if (sendRPC)
			PV.RPC(nameof(RPCBallHit), RpcTarget.Others, syncTime, gvelo, gpos);
		RPCBallHit(syncTime, gvelo, gpos);
	}

	[PunRPC]
	private void RPCBallHit(float syncTime, Vector3 newvelo, Vector3 pos)
	{
		float t = Things.CurrentTime - syncTime;
		if (t < 0)
			t = 0;

		// A hit received 0.05 seconds late pauses for 0.15, so sender and receiver restart at
		// about the same time.
		delayTimer = 0.2f - t;

		transform.position = pos;
		Velocity = newvelo;
		Things.LocalChat(transform.position.ToString());
	}

	private void ShellRay(Vector3 oldPos, Vector3 newPos, float rayLenght)
	{
		Vector3 direction = newPos - oldPos;
		RaycastHit hit;
		if (Physics.Raycast(oldPos, direction.normalized, out hit, rayLenght, CollisionLayers))
		{
			transform.position = hit.point;

			Velocity = Vector3.Reflect(Velocity, hit.normal);

			// Bounces trim 5% only above speed 11: after hits take it to 12.1, a bounce leaves
			// 11.495.
			if (Velocity.magnitude > 11)
				Velocity = Velocity * 0.95f;
		}
		else
		{
			transform.position = newPos;
		}

	}

	private void DestroySelf()
	{
		Destroy(this);
		Destroy(GetComponentInChildren<MeshRenderer>());
		Destroy(gameObject, 2f);
	}
}
