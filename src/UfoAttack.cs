/*
 * Fires a boss's attacks. On the master client, a countdown that speeds up as health drops picks a
 * random attack prefab and a flat direction toward a random dummy witch, then sends both to every
 * client with a timestamp. Each client spawns the prefab about half a second later, minus the
 * network delay, and links any follower to the visible mesh.
 */
using System.Collections;
using UnityEngine;
using Photon.Pun;
using UnityEngine.SceneManagement;
using Rewired;
using static pelberia.Online;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class UfoAttack : MonoBehaviour
{
	public PhotonView photonView;
	
	public UfoMove Move;
	private Health health;
	private BossHealth bossHealth;
	
	private float waitTime = 0;
	private float attackTimer;
	
	private int attackNr;
	
	private bool attackLoaded = false;
	private Vector3 attackPos;
	private Vector3 attackDirection;
	
	public GameObject[] Attacks;
	
	private void Start()
	{
		health = GetComponent<Health>();
		bossHealth = GetComponent<BossHealth>();
	}
	
	private void FixedUpdate()
	{
		if(bossHealth.Dead == true)
		{
			return;
		}
		if(PhotonNetwork.IsMasterClient == true)
		{
			float temperSpeed = 1;
			float hp = health.HitPoints/health.MaxHitPoints;
			// At full health the boss does not attack; because attackTimer starts at 0, the first
			// attack comes on the first step after the boss is damaged.
			if(hp == 1)
			{
				return;
			}
			// The rate becomes 1.5 below 60% health and 1.75 below 20%, which shortens the 3 s
			// interval to about 1.7 s.
			if(hp < 0.6f)
			{
				temperSpeed += 0.5f;
			}
			if(hp < 0.2f)
			{
				temperSpeed += 0.25f;
			}
			attackTimer -= Time.deltaTime * temperSpeed;
			if(attackTimer < 0)
			{
				attackTimer = 3f;
				NewAttack();
			}
		}
		
		waitTime-=Time.deltaTime;
		if(waitTime < 0 && attackLoaded)
		{
			attackLoaded = false;
			Quaternion newRot = Quaternion.LookRotation(attackDirection, Vector3.up);
			GameObject attackO = Instantiate(Attacks[attackNr], attackPos, newRot);
			FollowPosRot followThing = attackO.GetComponent<FollowPosRot>();
			if(followThing != null)
			{
				followThing.Target = Move.UfoMesh;
			}
		}
	}
	private void NewAttack()
	{
		int r = Random.Range(0,Attacks.Length);
		float time = Things.CurrentTime;
		Vector3 dir = Vector3.forward;
		Vector3 pos = transform.position;
		DummyWitch[] dws = GameObject.FindWithTag("Dummies").GetComponentsInChildren<DummyWitch>();
		if(dws.Length != 0)
		{
			int dw = Random.Range(0, dws.Length);
			dir = dws[dw].transform.position - transform.position;
		}
		dir.y = 0;
		
		photonView.RPC("RPCNewAttack", RpcTarget.Others, r, pos, dir, time);
		RPCNewAttack(r, pos, dir, time);
	}
	
	[PunRPC]
	void RPCNewAttack(int an, Vector3 pos, Vector3 dir, float time)
	{
		if(an < 0 || an >= Attacks.Length)
		{
			return;
		}
		float diff = Things.CurrentTime - time;
		if(diff < 0)
		{
			diff = 0;
		}
		waitTime = 0.5f - diff;
		attackNr = an;
		attackPos = pos;
		attackDirection = dir;
		attackLoaded = true;
	}
}
