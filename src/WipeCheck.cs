/*
 * On the master client, or when offline, checks once a second whether every dummy witch is dead,
 * or the local witch when there are no dummies. On a wipe it posts a chat message once and, about
 * three seconds later, resets every child BossHealth on all clients.
 */
using System.Collections;
using UnityEngine;
using Photon.Pun;
using UnityEngine.SceneManagement;
using Rewired;
using static pelberia.Online;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class WipeCheck : MonoBehaviour
{
	public PhotonView PV;
	
	public Boat Boat;
	
	public WitchHealth LocalWitchHealth;
	
	private float checkTimer = 0;
	private float resetTimer = 0;
	private bool resetting = false;
	
	private void Update()
	{
		if(PhotonNetwork.IsConnected == true)
		{
			if(PhotonNetwork.IsMasterClient == false)
			{
				return;
			}
		}
		checkTimer+=Time.deltaTime;
		if(checkTimer > 1)
		{
			checkTimer = 0;
			
			DummyWitch[] dws = GameObject.FindWithTag("Dummies").GetComponentsInChildren<DummyWitch>();
			if(dws.Length != 0)
			{
				foreach(var d in dws)
				{
					if(d.DeadWitch == false)
					{
						// Any living dummy ends this check.
						return;
					}
				}
			}
			else
			{
				if(LocalWitchHealth.Dead == false)
				{
					return;
				}
			}
			if(resetting == false)
			{
				WipeMessage();
			}
			resetting = true;
		}
		if(resetting)
		{
			resetTimer+=Time.deltaTime;
			if(resetTimer > 3)
			{
				ResetEverything();
			}
		}
	}

	private void WipeMessage()
	{
		Things.OnlineChat("witches dead");
	}

	private void ResetEverything()
	{
		PV.RPC("RPCResetEverything", RpcTarget.Others);
		RPCResetEverything();
	}

	[PunRPC]
	void RPCResetEverything()
	{
		// Clearing the flags first means ResetEverything runs once per wipe.
		resetting = false;
		checkTimer = 0;
		resetTimer = 0;
		BossHealth[] bossesFound = GetComponentsInChildren<BossHealth>();
		foreach(var b in bossesFound)
		{
			b.Reset();
		}
	}
}
