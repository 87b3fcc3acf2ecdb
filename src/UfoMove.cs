/*
 * Moves a spinning, self-levelling boss body toward targets picked by the master client, or
 * locally when offline. Every second a new target is sent along with the body's position, rotation
 * and velocity, so all clients snap to the same state. Each client then switches to the target
 * half a second after the stamp. The visible mesh is detached at start and smoothed toward the
 * physics body every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using UnityEngine.SceneManagement;
using Rewired;
using Photon.Realtime;
using static pelberia.Online;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class UfoMove : MonoBehaviour
{
	public PhotonView photonView;

	Rigidbody rb;
	
	public float MoveSpeed = 0.15f;
	public float LevelerSpeed = 50f;
	private Vector3 targetPos;
	
	private Health health; 
	private BossHealth bossHealth;
	
	public Transform UfoMesh;
	public Transform ChillPoint;
	
	private void Start()
	{
		// Detached so the mesh can trail the body smoothly; OnDestroy removes it because it is no
		// longer a child.
		UfoMesh.parent = transform.parent;
		rb = GetComponent<Rigidbody>();
		health = GetComponent<Health>();
		bossHealth = GetComponent<BossHealth>();
		targetPos = transform.position;
		newTargetPos = targetPos;
	}
	private void Update()
	{
		UfoMesh.position = Vector3.Lerp(UfoMesh.position, transform.position, Time.deltaTime * 5);
		UfoMesh.rotation = Quaternion.Lerp(UfoMesh.rotation, transform.rotation, Time.deltaTime * 5);
	}
	private void FixedUpdate()
	{
		if(bossHealth.Dead == true)
		{
			return;
		}
		if(PhotonNetwork.IsMasterClient == true || PhotonNetwork.IsConnected == false)
		{
			moveTimer+=Time.deltaTime;
			if(moveTimer > 1f)
			{
				moveTimer = 0;
				NewTarget();
			}
		}
		waitTime-=Time.deltaTime;
		if(waitTime < 0)
		{
			targetPos = newTargetPos;
		}
		float temperSpeed = 1;
		float hp = health.HitPoints/health.MaxHitPoints;
		if(hp < 0.6f)
		{
			temperSpeed++;
		}
		if(hp < 0.2f)
		{
			temperSpeed++;
		}
		
		// A zero target counts as no target; otherwise the velocity gains MoveSpeed each step
		// toward the target.
		if(targetPos != Vector3.zero)
		{
			Vector3 moveDir = targetPos - transform.position;
			rb.velocity += moveDir.normalized * MoveSpeed;
		}
		
		// Constant spin impulse about the local up axis.
		rb.AddRelativeTorque(Vector3.up * 600, ForceMode.Impulse);
		
		Leveler();
	}
	
	private void NewTarget()
	{
		float hp = health.HitPoints/health.MaxHitPoints;
		Vector3 pos = ChillPoint.position + Vector3.up * 3;
		// A normalized random direction puts the idle target exactly 2 units from a point 3 above
		// ChillPoint.
		pos += Random.insideUnitSphere.normalized * 2;
		// Once damaged, the boss targets a random dummy witch within 66 units of ChillPoint, 3
		// above it and at least 3 high; with no such witch the method returns and the old target
		// stays.
		if(hp != 1)
		{
			DummyWitch[] dws = GameObject.FindWithTag("Dummies").GetComponentsInChildren<DummyWitch>();
			if(dws.Length == 0)
			{
				return;
			}
			List<DummyWitch> activeDws = new List<DummyWitch>();
			foreach(var w in dws)
			{
				if(Vector3.Distance(ChillPoint.position, w.transform.position) < 66f)
				{
					activeDws.Add(w);
				}
			}
			if(activeDws.Count == 0)
			{
				return;
			}
			
			int r = Random.Range(0, activeDws.Count);
			pos = activeDws[r].transform.position + Vector3.up * 3;
			if(pos.y < 3)
			{
				pos.y = 3;
			}
		}
		
		float time = Things.CurrentTime;
		Vector3 velo = rb.velocity;
		Vector3 angularVelo = rb.angularVelocity;
		Quaternion rot = transform.rotation;
		
		photonView.RPC("RPCNewTarget", RpcTarget.Others, transform.position, pos, velo, rot, time);
		RPCNewTarget(transform.position, pos, velo, rot, time);
	}

	private float waitTime = 0;
	private Vector3 newTargetPos;
	private float moveTimer = 0f;
	[PunRPC]
	void RPCNewTarget(Vector3 currentPos, Vector3 pos, Vector3 velo, Quaternion rot, float time)
	{
		transform.position = currentPos;
		transform.rotation = rot;
		rb.velocity = velo;
		float diff = Things.CurrentTime - time;
		if(diff < 0)
		{
			diff = 0;
		}
		// The target applies 0.5 s minus the lag after the stamp; a lag over 0.5 s applies it on
		// the next step.
		waitTime = 0.5f - diff;
		newTargetPos = pos;
	}
	
	private void Leveler()
	{
		// Compares the distances from points 10 units to each side, and to the front and back,
		// with a point 10 below the body. When the body is level both differences are zero; a tilt
		// brings one side nearer and yields a torque about that axis, scaled by LevelerSpeed.
		Vector3 boatPoint = new Vector3(transform.position.x, transform.position.y - 10, transform.position.z);
			
		Vector3 rightPoint = transform.rotation * Vector3.right * 10;
		Vector3 leftPoint = transform.rotation * Vector3.left * 10;
		float distToRight = Vector3.Distance(transform.position + rightPoint, boatPoint);
		float distToLeft = Vector3.Distance(transform.position + leftPoint, boatPoint);
		float leftRightDist = distToLeft - distToRight;
		rb.AddRelativeTorque(Vector3.forward * leftRightDist * LevelerSpeed);
		
		Vector3 forwardPoint = transform.rotation * (Vector3.forward * 10);
		Vector3 backwardPoint = transform.rotation * (Vector3.back * 10);
		float distToFront = Vector3.Distance(transform.position + forwardPoint, boatPoint);
		float distToBack = Vector3.Distance(transform.position + backwardPoint, boatPoint);
		float forwardBackDist = distToFront - distToBack;
		rb.AddRelativeTorque(Vector3.right * forwardBackDist * LevelerSpeed);
	}
	
	private void OnDestroy()
	{
		if(UfoMesh != null)
		{
			Destroy(UfoMesh.gameObject);
		}
	}
}
