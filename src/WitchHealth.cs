/*
 * Watches the shared Health component each frame for the player-controlled witch and reacts
 * whenever HitPoints changes: hurt, heal and death effects, rumble, closing the spellbook, the
 * heart display and a low-health warning sound. Negative HP counts as dead, and a countdown then
 * resets the witch and respawns her by the boat. Sinking below y -20.5 deals repeated damage until
 * she drowns. HP is mirrored to an optional DummyWitch.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class WitchHealth : MonoBehaviour
{
	private void Awake()
	{
		this.health = base.GetComponent<Health>();
		this.WitchMove = base.GetComponent<WitchMovement>();
		this.witchAnim = base.GetComponent<WitchAnimation>();
		this.flamm = base.GetComponent<Flammable>();
		this.rewiredPlayer = ReInput.players.GetPlayer(0);
		this.startPos = base.transform.position;
	}

	private void Start()
	{
	}

	private void Update()
	{
		// Only the player-controlled witch runs any health handling.
		if (!this.WitchMove.PlayerControl)
		{
			return;
		}
		this.HealthThings();
		this.WarningSound.enabled = this.healthWarning;
		this.DrownThings();
	}

	private void HealthThings()
	{
		// currentHp caches the last HitPoints seen, so this block runs only on frames where Health
		// was changed from elsewhere.
		if (this.currentHp != this.health.HitPoints)
		{
			// A drop in HP plays HurtFX and rumble only while HP is still non-negative after the
			// hit.
			if (this.health.HitPoints - this.currentHp < 0f)
			{
				if (this.health.HitPoints >= 0f)
				{
					UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate<GameObject>(this.HurtFX, base.transform.position, base.transform.rotation), 2f);
					if (this.GoodVibrations != null)
					{
						this.GoodVibrations.ShortVib(2f);
					}
					if (this.Book != null)
					{
						this.Book.CloseBook();
					}
				}
			}
			else if (this.health.HitPoints > 0f && this.currentHp != this.health.MaxHitPoints)
			{
				// A gain leaving HP positive, when the cached HP was not MaxHitPoints, plays
				// HealingFX and revives the witch and any dummy.
				UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate<GameObject>(this.HealingFX, base.transform.position, base.transform.rotation), 2f);
				this.witchAnim.NotDead();
				if (this.WitchMove.DummyWitch != null)
				{
					this.WitchMove.DummyWitch.WitchDeadOrAlive(false);
				}
			}
			if (this.health.HitPoints < 0f)
			{
				if (this.Book != null)
				{
					this.Book.CloseBook();
				}
				// A lethal hit with no warning yet and no drowning in progress is softened to
				// exactly 0. For example, a 2-damage hit at 1.0 HP leaves 0, so she survives. Once
				// warned, or while drowning, going negative is a death.
				if (!this.healthWarning && this.drownTimer == 0f)
				{
					this.health.HitPoints = 0f;
					UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate<GameObject>(this.HurtFX, base.transform.position, base.transform.rotation), 2f);
					if (this.GoodVibrations != null)
					{
						this.GoodVibrations.ShortVib(3f);
					}
				}
				else
				{
					UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate<GameObject>(this.DeadFX, base.transform.position, base.transform.rotation), 2f);
					this.witchAnim.DeadWitch();
					if (this.WitchMove.DummyWitch != null)
					{
						this.WitchMove.DummyWitch.WitchDeadOrAlive(true);
					}
					if (this.GoodVibrations != null)
					{
						this.GoodVibrations.ShortVib(5f);
					}
				}
			}
			this.currentHp = this.health.HitPoints;
			this.UIUpdate();
			// This runs after the clamp above, so a hit softened to 0 arms the warning and the
			// next lethal hit kills.
			if (this.health.HitPoints < 0.75f)
			{
				this.healthWarning = true;
			}
			else
			{
				this.healthWarning = false;
			}
		}
		// Runs every frame while dead, not only on change, to drive the respawn countdown. The
		// countdown reaches 4 after 4 s normally, after 2 s below y -2, after about 1.33 s in bot
		// test, and after 1 s with both.
		if (this.currentHp < 0f)
		{
			this.flamm.Burning = false;
			this.Dead = true;
			this.deadResetTimer += Time.deltaTime;
			if (base.transform.position.y < -2f)
			{
				this.deadResetTimer += Time.deltaTime;
			}
			this.rewiredPlayer.GetButtonDown("Jump");
			if (GameControl.control.botTest)
			{
				this.deadResetTimer += Time.deltaTime * 2f;
			}
			if (this.deadResetTimer > 4f)
			{
				this.Reset(true);
			}
		}
		else
		{
			this.Dead = false;
			this.deadResetTimer = 0f;
		}
		// HP is pushed to the dummy only when its copy differs.
		if (this.WitchMove.DummyWitch != null && this.WitchMove.DummyWitch.DummyHp != this.currentHp)
		{
			this.WitchMove.DummyWitch.HealthSync(this.currentHp);
		}
	}

	/// <summary>
	/// Each heart is a quarter HP step: heart i is shown while currentHp*4 &gt;= i. At 0.5 HP
	/// hearts 0 to 2 are lit, heart 0 stays lit at exactly 0, and none are lit below 0.
	/// </summary>
	private void UIUpdate()
	{
		for (int i = 0; i < this.Hearts.Length; i++)
		{
			if (this.currentHp * 4f >= i)
			{
				this.Hearts[i].SetActive(true);
			}
			else
			{
				this.Hearts[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Restores Health and revives the witch. For the player it also moves her to startPos, or to
	/// the boat's spawn point plus a horizontal offset of at most one unit, zeroes velocity and
	/// resets the sword. HealthThings picks up the restored HP as a gain on the next frame.
	/// </summary>
	public void Reset(bool rocketpos)
	{
		this.deadResetTimer = 0f;
		this.health.Reset();
		if (this.WitchMove.PlayerControl)
		{
			if (this.WitchMove.DummyWitch != null)
			{
				this.WitchMove.DummyWitch.WitchDeadOrAlive(false);
			}
			Vector3 spawnOffset = UnityEngine.Random.insideUnitSphere.normalized;
			spawnOffset.y = 0f;
			base.transform.position = this.startPos;
			if (this.Boat != null)
			{
				base.transform.position = this.Boat.SpawnPoint.position + spawnOffset;
			}
			if (this.WitchMove.Rb != null)
			{
				this.WitchMove.Rb.velocity = Vector3.zero;
			}
			this.WitchMove.Sword.Reset();
		}
		this.witchAnim.NotDead();
	}

	/// <summary>
	/// Same as Reset, but without moving the witch or touching velocity.
	/// </summary>
	public void ResetNoMove()
	{
		this.deadResetTimer = 0f;
		this.health.Reset();
		if (this.WitchMove.PlayerControl)
		{
			if (this.WitchMove.DummyWitch != null)
			{
				this.WitchMove.DummyWitch.WitchDeadOrAlive(false);
			}
			this.WitchMove.Sword.Reset();
		}
		this.witchAnim.NotDead();
	}

	/// <summary>
	/// Below y -20.5 the timer accumulates, and after 0.25 s RecieveDamage(5) is called every
	/// frame. The nonzero drownTimer then makes HealthThings treat the negative HP as a death
	/// rather than softening it to 0.
	/// </summary>
	private void DrownThings()
	{
		if (base.transform.position.y < -20.5f)
		{
			this.drownTimer += Time.deltaTime;
			if (this.drownTimer > 0.25f)
			{
				this.health.RecieveDamage(5f);
				return;
			}
		}
		else
		{
			this.drownTimer = 0f;
		}
	}

	private void OnDisable()
	{
		if (this.WitchMove == null || !this.WitchMove.PlayerControl)
		{
			return;
		}
		if (this.Hearts[0] == null)
		{
			return;
		}
		foreach (GameObject heart in this.Hearts)
		{
			heart.SetActive(false);
		}
	}

	public GameObject HurtFX;

	public GameObject DeadFX;

	public GameObject HealingFX;

	public WitchMovement WitchMove;

	private WitchAnimation witchAnim;

	private Health health;

	/// <summary>
	/// Starts at 0, so the first frame where Health is nonzero counts as a change.
	/// </summary>
	private float currentHp;

	private float deadResetTimer;

	public GameObject[] Hearts;

	public GoodVibrations GoodVibrations;

	/// <summary>
	/// True after a change leaves HP under 0.75; it drives WarningSound and turns off the softening
	/// of lethal hits.
	/// </summary>
	private bool healthWarning;

	public AudioSource WarningSound;

	public Boat Boat;

	public bool Dead;

	private Flammable flamm;

	public SpellbookGui Book;

	private Player rewiredPlayer;

	private Vector3 startPos;

	private SantaRocket rocket;

	/// <summary>
	/// Seconds spent below the drown depth; reset to 0 whenever above it.
	/// </summary>
	private float drownTimer;
}
