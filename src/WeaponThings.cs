/*
 * Holds a witch's weapon choice, swing charges and stun timer. The local player cycles weapons
 * with the next and previous buttons, and the choice is sent to the DummyWitch when it changes.
 * Charges refill while grounded, watering or on a wall and show as up to three counter objects;
 * SwordThings spends the charges and reads and sets the stun timer.
 */
using UnityEngine;
using Rewired;

public class WeaponThings : MonoBehaviour
{
	private Rewired.Player rewiredPlayer;
	private WitchMovement witchMove;
	
	public GameObject[] SwingCounter;
	public float SwingsLeft;
	
	public int ActiveWeapon = 0;
	public int SyncedWeapon = 0;
	
	public GameObject[] Weapons;
	
	public float StunTimer = 0;
	
	private void Awake()
	{
		rewiredPlayer = ReInput.players.GetPlayer(0);
		witchMove = GetComponentInParent<WitchMovement>();
		
		foreach(GameObject g in SwingCounter)
		{
			g.SetActive(false);
		}
		
		foreach(GameObject w in Weapons)
		{
			w.SetActive(false);
		}
		Weapons[0].SetActive(true);
	}

	private void Update()
	{
		StunTimer-=Time.deltaTime;
		
		SwitchInput();
		ActiveWeaponSyncing();
		
		SwingCounterThings();
	}
	private void SwitchInput()
	{
		if(witchMove.PlayerControl == false)
		{
			return;
		}
		
		bool switchPrev = rewiredPlayer.GetButtonDown("PreviousWeapon");
		bool switchNext = rewiredPlayer.GetButtonDown("NextWeapon");
		
		if(switchPrev == true)
		{
			SwitchWeapon(-1);
		}
		if(switchNext == true)
		{
			SwitchWeapon(1);
		}
	}
	public void SwitchWeapon(int plus)
	{
		// Wraps around: from the last weapon, +1 gives index 0, and from index 0, -1 gives the
		// last.
		ActiveWeapon += plus;
		if(ActiveWeapon < 0)
		{
			ActiveWeapon = Weapons.Length-1;
		}
		if(ActiveWeapon > Weapons.Length-1)
		{
			ActiveWeapon = 0;
		}
		foreach(GameObject w in Weapons)
		{
			w.SetActive(false);
		}
		Weapons[ActiveWeapon].SetActive(true);
	}
	private void ActiveWeaponSyncing()
	{
		if(witchMove.PlayerControl)
		{
			if(witchMove.DummyWitch != null)
			{
				if(SyncedWeapon != ActiveWeapon)
				{
					SyncedWeapon = ActiveWeapon;
					witchMove.DummyWitch.SyncActiveWeapon(SyncedWeapon);
				}
			}
		}
	}
	
	private void SwingCounterThings()
	{
		if(witchMove.PlayerControl == false)
		{
			return;
		}
		
		if(witchMove.Grounded == true || witchMove.Buoy.Watering == true || witchMove.OnWall == true)
		{
			SwingsLeft+=Time.deltaTime * 1.25f;
		}
		
		// For example, 2.1 charges allow three swings (1.1, 0.1, then -0.9); from -0.9 a refill of
		// 1.25 per second needs about 0.72 s before swings resume.
		SwingsLeft = Mathf.Clamp(SwingsLeft, -0.99f, 2.1f);
		
		if(SwingsLeft > 0)
		{
			SwingCounter[0].SetActive(true);
		}
		else
		{
			SwingCounter[0].SetActive(false);
		}
		
		if(SwingsLeft > 1)
		{
			SwingCounter[1].SetActive(true);
		}
		else
		{
			SwingCounter[1].SetActive(false);
		}
		
		if(SwingsLeft > 2)
		{
			SwingCounter[2].SetActive(true);
		}
		else
		{
			SwingCounter[2].SetActive(false);
		}
	}
}
