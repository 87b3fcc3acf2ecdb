/*
 * Every 0.1 seconds, stops burning on each Flammable whose collider on the given layers lies
 * within 4 units.
 */
using UnityEngine;
using Photon.Pun;

public class WaterSphere : MonoBehaviour
{
	public LayerMask FlammableLayer;
	
	private float wateringTimer;
	
	private void Update()
	{
		wateringTimer-=Time.deltaTime;
		if(wateringTimer < 0)
		{
			wateringTimer = 0.1f;
			Collider[] hitColliders = Physics.OverlapSphere(transform.position, 4f, FlammableLayer);
			for(int i = 0; i < hitColliders.Length; i++)
			{
				Flammable f = hitColliders[i].GetComponent<Flammable>();
				if(f != null)
					f.StopBurn();
			}
		}
	}
}
