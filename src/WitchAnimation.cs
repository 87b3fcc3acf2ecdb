/*
 * Handles roll dust and the dodge state. StartRoll starts a 0.45 s timer, and while it runs
 * RollDusting turns dust emission on and tags the object "BulletDodge", returning it to
 * "BulletHit" once the timer expires. The component also tracks dead and book-open flags, and
 * opening the book turns the witch to face the camera through WitchMovement.RotTarget.
 */
using boatbuds;
using Rewired;
using UnityEngine;

public class WitchAnimation : MonoBehaviour
{
	private void Awake()
	{
		this.rewiredPlayer = ReInput.players.GetPlayer(0);
	}

	private void Start()
	{
	}

	private void Update()
	{
		this.RollDusting();
		this.RollingTimer -= Time.deltaTime;
		if (this.showingBook)
		{
			return;
		}
	}

	public void DeadWitch()
	{
		this.dead = true;
	}

	public void NotDead()
	{
		this.dead = false;
	}

	public void StartRoll()
	{
		this.RollingTimer = 0.45f;
	}

	/// <summary>
	/// Emission state doubles as a change flag, so the tag is written only on the frame emission
	/// flips on or off.
	/// </summary>
	private void RollDusting()
	{
		if (this.RollingTimer > 0f)
		{
			if (!this.RollDust.emission.enabled)
			{
				ParticleSystem.EmissionModule emission = this.RollDust.emission;
				emission.enabled = true;
				base.gameObject.tag = "BulletDodge";
				return;
			}
		}
		else if (this.RollDust.emission.enabled)
		{
			ParticleSystem.EmissionModule emission = this.RollDust.emission;
			emission.enabled = false;
			base.gameObject.tag = "BulletHit";
		}
	}

	public void StartOpenBookAnimation()
	{
		this.showingBook = true;
		// Flattening the camera forward and looking opposite it turns the witch towards the
		// viewer, level with the ground.
		Vector3 cameraForward = Camera.main.transform.forward;
		cameraForward.y = 0f;
		Quaternion rotTarget = Quaternion.LookRotation(-cameraForward);
		base.GetComponent<WitchMovement>().RotTarget = rotTarget;
	}

	public void CloseBook()
	{
		this.showingBook = false;
	}

	private Player rewiredPlayer;

	public Rigidbody Rb;

	public float RollingTimer;

	public GroundCheck Ground;

	public ParticleSystem RollDust;

	public Buoyancy Buoy;

	public Spellbook Book;

	private bool dead;

	private bool showingBook;

	public Collider Colli;

	public Vector3 BoatVelo;

	public Vector3 AdjustedVelo;
}
