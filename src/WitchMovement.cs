/*
 * Moves the witch through a Rigidbody from Rewired input. Update turns the stick into a
 * camera-relative MoveDir and animates legs, head bob and facing. FixedUpdate applies ground state
 * and drag, then movement, ground jumps, wall sliding and wall jumps, the downward butt-pound and
 * hook release. The methods share flags (Grounded, OnWall, Butting, ButtUp) that gate one another,
 * and most only write RotTarget, which WitchRotation eases the transform towards. Negative
 * HitPoints stops all of it except easing drag to 1.
 */
using System;
using boatbuds;
using Rewired;
using UnityEngine;

public class WitchMovement : MonoBehaviour
{
	private void Awake()
	{
		this.rewiredPlayer = ReInput.players.GetPlayer(0);
		this.health = base.GetComponent<Health>();
		this.XmasPresent.SetActive(false);
	}

	private void Update()
	{
		// Dead witches skip everything, including leg and rotation animation.
		if (this.health.HitPoints < 0f)
		{
			return;
		}
		this.LegRotation();
		this.WitchRotation();
		if (!this.PlayerControl)
		{
			return;
		}
		if (GameControl.control.noMove)
		{
			return;
		}
		this.GetMoveDir();
		this.DropMarking();
	}

	private void FixedUpdate()
	{
		if (this.health.HitPoints < 0f)
		{
			// While dead, drag eases towards 1 so the body slows without stopping outright.
			this.Rb.drag = Mathf.Lerp(this.Rb.drag, 1f, Time.deltaTime * 2f);
			return;
		}
		this.GroundThings();
		this.DragThings();
		// PlayerControl is false for non-player copies, which still update ground and drag state
		// but read no input; nor does the player while the settings menu is open.
		if (!this.PlayerControl || this.Weap.StunTimer > 0f || GameControl.control.noMove)
		{
			return;
		}
		this.Movement();
		this.JumpThings();
		this.WallThings();
		this.ButtThings();
		this.HookThings();
		// Publishes the witch position to all shaders as _WitchPos, only on steps where movement
		// ran.
		Shader.SetGlobalVector("_WitchPos", new Vector4(base.transform.position.x, base.transform.position.y, base.transform.position.z, 0f));
	}

	/// <summary>
	/// The vertical axis maps to the flattened camera forward and the horizontal axis to camera
	/// right. The sum is clamped to length 1, so a full diagonal of length 1.41 becomes 1. Zeroing
	/// y afterwards can leave it slightly shorter.
	/// </summary>
	private void GetMoveDir()
	{
		Vector3 input = Vector3.zero;
		input.x = this.rewiredPlayer.GetAxis("Horizontal");
		input.y = this.rewiredPlayer.GetAxis("Vertical");
		// Bot test overrides input with full forward plus x = 0.1 for 2 s, then x = -0.01 for 2 s,
		// repeating every 4 s.
		if (GameControl.control.botTest)
		{
			this.botvariation += Time.deltaTime;
			float sideways = 1f;
			if (this.botvariation > 2f)
			{
				sideways = -0.1f;
			}
			if (this.botvariation > 4f)
			{
				this.botvariation = 0f;
			}
			input.x = sideways * 0.1f;
			input.y = 1f;
		}
		Vector3 cameraForward = Camera.main.transform.TransformDirection(Vector3.forward);
		cameraForward.y = 0f;
		cameraForward.Normalize();
		this.MoveDir = input.y * cameraForward + input.x * Camera.main.transform.right;
		this.MoveDir = Vector3.ClampMagnitude(this.MoveDir, 1f);
		this.MoveDir.y = 0f;
	}

	/// <summary>
	/// Adds MoveDir*acceleration to velocity every physics step, and the drag set in DragThings
	/// holds speed in check. Ground acceleration is MoveSpeed and air acceleration a fixed 0.1.
	/// Casting (×0.2) and swinging (×0.01) multiply with the aiming factor, so MoveSpeed 1 while
	/// casting and swinging gives 0.002.
	/// </summary>
	private void Movement()
	{
		float moveScale = 1f;
		float acceleration = this.MoveSpeed;
		if (this.Grounded)
		{
			if (this.justJumped < 0f)
			{
				Mathf.Clamp(this.Rb.velocity.sqrMagnitude * 0.1f, 0f, 60f);
			}
			// Facing follows input on the ground unless casting. RotTarget is left alone while
			// pounding or on a wall so those poses keep control.
			if (this.MoveDir != Vector3.zero && !this.Book.Casting)
			{
				this.ButtUp = false;
				Quaternion rotTarget = Quaternion.LookRotation(this.MoveDir, this.Ground.NormalDir);
				if (!this.Butting && !this.OnWall)
				{
					this.RotTarget = rotTarget;
					ParticleSystem.EmissionModule emission = this.GroundedPart.emission;
					emission.enabled = true;
				}
			}
			else
			{
				// With no input, facing settles upright along the current heading, except just
				// after a pound.
				ParticleSystem.EmissionModule emission = this.GroundedPart.emission;
				emission.enabled = false;
				if (!this.ButtUp)
				{
					Vector3 forward = base.transform.forward;
					forward.y = 0f;
					this.RotTarget = Quaternion.LookRotation(forward, Vector3.up);
				}
			}
		}
		else
		{
			acceleration = 0.1f;
			ParticleSystem.EmissionModule emission = this.GroundedPart.emission;
			emission.enabled = false;
		}
		if (this.Book.Casting)
		{
			acceleration *= 0.2f;
		}
		if (this.Sword.Swinging)
		{
			acceleration *= 0.01f;
		}
		if (this.Bow.Aiming || this.Bomb.Aiming)
		{
			// While aiming, input moves the witch at 30% strength.
			acceleration *= 0.3f;
		}
		this.Rb.velocity += this.MoveDir * acceleration * moveScale;
		if (!this.OnWall && !this.Grounded && !this.Butting)
		{
			Quaternion airRotation = Quaternion.LookRotation(Vector3.up, Vector3.up);
			if (this.Butting)
			{
				airRotation *= Quaternion.Euler(180f, 0f, 0f);
			}
		}
		// OnWall is cleared every step, and WallThings, which runs later in FixedUpdate, sets it
		// again while the wall is still found.
		this.OnWall = false;
	}

	/// <summary>
	/// Drag eases towards 2 on the ground and towards 0.1 in the air or while hooked. The
	/// 1-exp(-k·dt) factor keeps the easing independent of frame rate: per 0.02 s step it closes
	/// about 13% of the gap on the ground and 33% in the air.
	/// </summary>
	private void DragThings()
	{
		if (this.Grounded && !this.Hook.Hooked)
		{
			this.Rb.drag = Mathf.Lerp(this.Rb.drag, 2f, 1f - Mathf.Exp(-7f * Time.deltaTime));
			return;
		}
		this.Rb.drag = Mathf.Lerp(this.Rb.drag, 0.1f, 1f - Mathf.Exp(-20f * Time.deltaTime));
	}

	/// <summary>
	/// Any attack drops the hook. A true result from StartHook(MoveDir, 5) cancels pound and wall
	/// state. While hooked, Jump, Fire, Water or Grass releases the hook, and if input is held the
	/// witch is launched 4 along MoveDir and 6 upward as instant velocity changes.
	/// </summary>
	private void HookThings()
	{
		if (this.Sword.Swinging || this.Bow.Shooting || this.Bomb.Throwing)
		{
			if (this.Hook.Hooked)
			{
				this.Hook.UnHook();
			}
			return;
		}
		if (this.rewiredPlayer.GetButtonDown("Hook") && this.Hook.StartHook(this.MoveDir, 5f))
		{
			this.Butting = false;
			this.OnWall = false;
		}
		if (!this.Hook.Hooked)
		{
			return;
		}
		bool jumpPressed = this.rewiredPlayer.GetButtonDown("Jump");
		bool firePressed = this.rewiredPlayer.GetButtonDown("Fire");
		bool waterPressed = this.rewiredPlayer.GetButtonDown("Water");
		bool grassPressed = this.rewiredPlayer.GetButtonDown("Grass");
		if (jumpPressed || firePressed || waterPressed || grassPressed)
		{
			this.Hook.UnHook();
			if (this.MoveDir != Vector3.zero)
			{
				this.Rb.AddForce(this.MoveDir * 4f, ForceMode.VelocityChange);
				this.Rb.AddForce(Vector3.up * 6f, ForceMode.VelocityChange);
			}
		}
	}

	/// <summary>
	/// Called on every grounded step, so a fresh wall always starts from no stored normal.
	/// </summary>
	public void ResetWallThings()
	{
		this.lastWallNormal = Vector3.zero;
		this.wallNormal = Vector3.zero;
		this.wallSuckTimer = 0f;
		this.wallTimer = 0f;
	}

	/// <summary>
	/// wallTimer is a lockout after a wall jump during which the wall neither grips nor counts.
	/// wallSuckTimer keeps OnWall true for 0.25 s after the last probe hit, so brief misses don't
	/// drop the slide.
	/// </summary>
	private void WallThings()
	{
		this.wallTimer -= Time.deltaTime;
		this.wallSuckTimer -= Time.deltaTime;
		if (this.Grounded)
		{
			this.ResetWallThings();
			ParticleSystem.EmissionModule emission = this.OnWallPart.emission;
			emission.enabled = false;
			return;
		}
		// The probe follows input, but horizontal speed above about 2.24 (squared 5) takes over.
		// With neither, the probe aims back into the known wall.
		Vector3 probeDir = this.MoveDir;
		Vector3 flatVelocity = this.Rb.velocity;
		flatVelocity.y = 0f;
		if (flatVelocity.sqrMagnitude > 5f)
		{
			probeDir = flatVelocity;
		}
		if (this.wallNormal != Vector3.zero && probeDir == Vector3.zero)
		{
			probeDir = -this.wallNormal;
		}
		RaycastHit raycastHit;
		if (probeDir != Vector3.zero && Physics.SphereCast(base.transform.position, 0.1f, probeDir.normalized, out raycastHit, 0.5f, this.Ground.GroundLayer))
		{
			// Grip uses the normal stored on an earlier hit, so the first contact only records it
			// and sticking starts a step later. Each gripping step pushes an impulse of 5 into the
			// wall, lays the pose flat against it and damps horizontal and falling speed by 2.5%.
			if (this.wallTimer < 0f && this.wallNormal != Vector3.zero)
			{
				Quaternion wallRotation = Quaternion.LookRotation(-this.wallNormal, Vector3.up);
				wallRotation *= Quaternion.Euler(-90f, 0f, 0f);
				this.RotTarget = wallRotation;
				this.Rb.AddForce(-this.wallNormal * 5f, ForceMode.Impulse);
				Vector3 slideVelocity = this.Rb.velocity;
				if (slideVelocity.y < 0f)
				{
					slideVelocity.y *= 0.975f;
				}
				slideVelocity.x *= 0.975f;
				slideVelocity.z *= 0.975f;
				this.Rb.velocity = slideVelocity;
			}
			if (this.lastWallNormal != Vector3.zero && this.lastWallNormal != raycastHit.normal.normalized)
			{
				Quaternion.Angle(Quaternion.LookRotation(this.lastWallNormal), Quaternion.LookRotation(raycastHit.normal.normalized));
			}
			// Stored after the grip so the next step can use it.
			this.wallNormal = raycastHit.normal.normalized;
			this.lastWallNormal = raycastHit.normal.normalized;
			this.wallSuckTimer = 0.25f;
		}
		if (this.wallSuckTimer > 0f && this.wallTimer < 0f)
		{
			this.OnWall = true;
			ParticleSystem.EmissionModule emission = this.OnWallPart.emission;
			emission.enabled = true;
		}
		else
		{
			this.OnWall = false;
			ParticleSystem.EmissionModule emission = this.OnWallPart.emission;
			emission.enabled = false;
		}
		if (this.Sword.Swinging || this.Bow.Shooting || this.Bomb.Throwing)
		{
			return;
		}
		// The wall jump follows input unless input points more than 80° from the wall normal or is
		// absent; then it goes straight out from the wall.
		Vector3 jumpDir = this.MoveDir;
		if (this.wallNormal != Vector3.zero)
		{
			Quaternion wallFacing = Quaternion.LookRotation(this.wallNormal, Vector3.up);
			if (Quaternion.Angle(wallFacing, Quaternion.LookRotation(jumpDir, Vector3.up)) > 80f || jumpDir == Vector3.zero)
			{
				jumpDir = this.wallNormal;
			}
		}
		// Holding Duck blocks the wall jump. The jump clears the wall, starts a 0.1 s lockout and
		// makes wallSuckTimer negative so OnWall drops next step. It then adds up to 9
		// horizontally, sets vertical speed to 8 and leans the pose 70°.
		if (jumpDir != Vector3.zero && this.wallNormal != Vector3.zero && this.OnWall && this.rewiredPlayer.GetButtonDown("Jump") && !this.rewiredPlayer.GetButton("Duck"))
		{
			this.wallNormal = Vector3.zero;
			this.Butting = false;
			this.wallTimer = 0.1f;
			this.wallSuckTimer = -0.1f;
			Vector3 pushDir = jumpDir;
			pushDir.Normalize();
			pushDir.y = 0f;
			this.Rb.AddForce(pushDir * 9f, ForceMode.VelocityChange);
			Vector3 jumpVelocity = this.Rb.velocity;
			jumpVelocity.y = 8f;
			this.Rb.velocity = jumpVelocity;
			Quaternion jumpRotation = Quaternion.LookRotation(pushDir, Vector3.up);
			jumpRotation *= Quaternion.Euler(-70f, 0f, 0f);
			this.RotTarget = jumpRotation;
		}
	}

	/// <summary>
	/// While hooked the witch always counts as airborne. Otherwise Grounded mirrors GroundCheck,
	/// and landing ends a pound.
	/// </summary>
	private void GroundThings()
	{
		if (this.Hook.Hooked)
		{
			this.Grounded = false;
			return;
		}
		if (this.Grounded != this.Ground.Grounded)
		{
			this.Grounded = this.Ground.Grounded;
			if (this.Grounded)
			{
				this.Butting = false;
			}
		}
	}

	/// <summary>
	/// While pounding, each step adds a downward impulse of 12 and holds justButted at 0.5. After
	/// 0.5 s, any upward speed, such as a bounce, ends the pound. Outside a pound justButted counts
	/// down, which gives JumpThings its stronger push for half a second after landing.
	/// </summary>
	private void ButtThings()
	{
		if (this.Butting)
		{
			this.Rb.AddForce(Vector3.down * 12f, ForceMode.Impulse);
			this.justButted = 0.5f;
			this.unbuttTimer += Time.deltaTime;
			if (this.unbuttTimer > 0.5f && this.Rb.velocity.y > 0f)
			{
				this.ButtUp = false;
				this.Butting = false;
				if (this.MoveDir != Vector3.zero)
				{
					this.RotTarget = Quaternion.LookRotation(this.MoveDir, Vector3.up);
				}
			}
		}
		else
		{
			this.justButted -= Time.deltaTime;
			this.unbuttTimer = 0f;
		}
		if (this.Sword.Swinging || this.Bow.Shooting || this.Bomb.Throwing)
		{
			return;
		}
		// Starting a pound needs Jump in the air, off any wall and not already pounding. It cuts
		// velocity to 20%, forgets the wall and turns the witch head-down with a random yaw.
		if (this.rewiredPlayer.GetButtonDown("Jump") && !this.Grounded && !this.OnWall)
		{
			Vector3 velocity = this.Rb.velocity;
			if (this.Butting)
			{
				return;
			}
			this.lastWallNormal = Vector3.zero;
			this.wallNormal = Vector3.zero;
			this.ButtUp = true;
			Quaternion poundRotation = Quaternion.LookRotation(Vector3.down, Vector3.up);
			poundRotation *= Quaternion.Euler(90f, 0f, 0f);
			int yaw = UnityEngine.Random.Range(0, 359);
			poundRotation *= Quaternion.Euler(0f, yaw, 0f);
			this.RotTarget = poundRotation;
			this.Butting = true;
			velocity *= 0.2f;
			this.Rb.velocity = velocity;
		}
		// Holding Duck on the ground removes 7.5% of velocity per step. The duck state is passed
		// to the dummy except during the pose that follows a pound.
		bool duckHeld = this.rewiredPlayer.GetButton("Duck");
		if (duckHeld && this.Grounded)
		{
			Vector3 duckVelocity = this.Rb.velocity;
			duckVelocity *= 0.925f;
			this.Rb.velocity = duckVelocity;
		}
		if (this.DummyWitch != null && this.Grounded && !this.ButtUp)
		{
			this.DummyWitch.DuckToggle(duckHeld);
		}
	}

	/// <summary>
	/// Ground jump: sets vertical speed to 10.5 and adds a horizontal push along MoveDir of 2, or 3
	/// within 0.5 s after a pound, tilting the pose 90° forward.
	/// </summary>
	private void JumpThings()
	{
		this.justJumped -= Time.deltaTime;
		if (this.OnWall)
		{
			return;
		}
		if (this.Hook.Hooked)
		{
			return;
		}
		if (!this.Grounded)
		{
			return;
		}
		if (this.Sword.Swinging || this.Bow.Shooting || this.Bomb.Throwing)
		{
			return;
		}
		if (this.rewiredPlayer.GetButtonDown("Jump"))
		{
			this.justJumped = 0.2f;
			this.headBobHeight = 0.1f;
			this.Butting = false;
			this.ButtUp = false;
			Vector3 velocity = this.Rb.velocity;
			velocity.y = 10.5f;
			float push = 2f;
			if (this.justButted > 0f)
			{
				push = 3f;
			}
			this.Rb.velocity = velocity;
			this.Rb.AddForce(this.MoveDir * push, ForceMode.VelocityChange);
			if (this.MoveDir != Vector3.zero)
			{
				Quaternion jumpRotation = Quaternion.LookRotation(this.MoveDir, Vector3.up);
				jumpRotation *= Quaternion.Euler(-90f, 0f, 0f);
				this.RotTarget = jumpRotation;
			}
		}
	}

	/// <summary>
	/// SlimeSpin turns at 20°/s per unit of squared speed, plus 150 in the air, capped at 500;
	/// speed 3 on the ground gives 180°/s. Head bob falls from 0.7 at rest towards 0.2 as speed
	/// rises.
	/// </summary>
	private void LegRotation()
	{
		float spinSpeed = this.Rb.velocity.sqrMagnitude * 20f;
		if (!this.Grounded)
		{
			spinSpeed += 150f;
		}
		spinSpeed = Mathf.Clamp(spinSpeed, 0f, 500f);
		this.SlimeSpin.Rotate(Vector3.up * spinSpeed * Time.deltaTime, Space.Self);
		this.headBobHeight = 0.2f + 0.5f / (1f + this.Rb.velocity.sqrMagnitude * 2f);
		if (this.PlayerControl)
		{
			if (this.rewiredPlayer.GetButton("Duck"))
			{
				this.headBobHeight = -0.15f;
			}
		}
		else if (this.DuckingWitch != null && this.DuckingWitch.Ducking)
		{
			this.headBobHeight = -0.15f;
		}
		// When airborne, on a wall, in the pose after a pound, or with the body's up axis within
		// about 50° of straight down, the head sits at 0.227 and LegDown is cleared.
		if (!this.Grounded || this.OnWall || this.ButtUp || Quaternion.Angle(Quaternion.LookRotation(base.transform.up, Vector3.up), Quaternion.LookRotation(Vector3.down, Vector3.up)) < 50f)
		{
			this.headBobHeight = 0.227f;
			this.LegDown = false;
		}
		else
		{
			this.LegDown = true;
		}
		Vector3 localPosition = this.HeadBob.localPosition;
		localPosition.y = this.headBobHeight;
		// Easing with 1-exp(-10·dt) closes about 15% of the gap per frame at 60 fps.
		this.HeadBob.localPosition = Vector3.Lerp(this.HeadBob.localPosition, localPosition, 1f - Mathf.Exp(-10f * Time.deltaTime));
	}

	/// <summary>
	/// Eases the transform towards RotTarget with 1-exp(-10·dt) each frame. Attacks freeze
	/// rotation, and casting spins 720°/s instead.
	/// </summary>
	private void WitchRotation()
	{
		float turnRate = 10f;
		if (this.Sword.Swinging || this.Bow.Shooting || this.Bomb.Throwing)
		{
			return;
		}
		if (this.Book.Casting)
		{
			base.transform.Rotate(Vector3.up * 720f * Time.deltaTime, Space.Self);
			return;
		}
		// In free flight faster than 1 unit/s, RotTarget drifts towards the velocity direction,
		// tipped 90°, closing about half the gap per second.
		if (!this.Grounded && !this.OnWall && !this.ButtUp && this.Rb.velocity.sqrMagnitude > 1f)
		{
			Quaternion flightRotation = Quaternion.LookRotation(this.Rb.velocity);
			flightRotation *= Quaternion.Euler(-90f, 0f, 0f);
			this.RotTarget = Quaternion.Slerp(this.RotTarget, flightRotation, 1f - Mathf.Exp(-0.69f * Time.deltaTime));
		}
		Quaternion rotTarget = this.RotTarget;
		// While hooked, the rotation lines up with the line from the hook point, whatever
		// RotTarget holds.
		if (this.Hook.Hooked)
		{
			rotTarget = Quaternion.LookRotation(base.transform.position - this.Hook.CurrentHook.position, Vector3.up);
			rotTarget *= Quaternion.Euler(90f, 0f, 0f);
		}
		base.transform.rotation = Quaternion.Slerp(base.transform.rotation, rotTarget, 1f - Mathf.Exp(-turnRate * Time.deltaTime));
	}

	/// <summary>
	/// In the air, a sphere cast of radius 0.25 reaching 100 down places DropMarker 0.25 above the
	/// point below. The marker is hidden on the ground or when nothing is found.
	/// </summary>
	private void DropMarking()
	{
		if (!this.Grounded)
		{
			RaycastHit raycastHit;
			if (Physics.SphereCast(base.transform.position, 0.25f, -Vector3.up, out raycastHit, 100f, this.Ground.GroundLayer))
			{
				if (!this.DropMarker.activeSelf)
				{
					this.DropMarker.SetActive(true);
				}
				this.DropMarker.transform.position = raycastHit.point + Vector3.up * 0.25f;
				this.DropMarker.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
				return;
			}
			if (this.DropMarker.activeSelf)
			{
				this.DropMarker.SetActive(false);
				return;
			}
		}
		else if (this.DropMarker.activeSelf)
		{
			this.DropMarker.SetActive(false);
		}
	}

	private Player rewiredPlayer;

	/// <summary>
	/// Also gates WitchHealth's per-frame handling, and decides whether ducking is read from input
	/// or from DuckingWitch.
	/// </summary>
	public bool PlayerControl = true;

	public GroundCheck Ground;

	public Rigidbody Rb;

	/// <summary>
	/// Velocity added per physics step for full input on the ground.
	/// </summary>
	public float MoveSpeed;

	public bool Grounded;

	public Vector3 MoveDir;

	public bool Butting;

	public WitchAnimation WitchAnim;

	public DummyWitch DummyWitch;

	public DummyWitch DuckingWitch;

	public Buoyancy Buoy;

	public Spellbook Book;

	private Health health;

	private float rollCd;

	private bool rollLoaded;

	private float rollUnloadTimer;

	private float headBobHeight;

	private float unbuttTimer;

	public AudioSource RollSound;

	public bool OnWall;

	/// <summary>
	/// Set when a pound starts. It is cleared by a ground jump, by ground input while not casting,
	/// or by bouncing out of a pound, and it holds the facing and head-bob pose in the meantime.
	/// </summary>
	public bool ButtUp;

	public bool LegDown;

	private float wallTimer;

	private float wallSuckTimer;

	private float justJumped;

	private float justButted;

	/// <summary>
	/// Written by the movement, wall, jump and pound code and by WitchAnimation; WitchRotation
	/// eases towards it.
	/// </summary>
	public Quaternion RotTarget;

	public Transform SlimeSpin;

	public Transform HeadBob;

	public HookThings Hook;

	private Vector3 wallNormal;

	private Vector3 lastWallNormal;

	public ParticleSystem OnWallPart;

	public ParticleSystem GroundedPart;

	public PartyControl PartyCont;

	public GameObject XmasPresent;

	public GameObject DropMarker;

	public WeaponThings Weap;

	public SwordThings Sword;

	public BowThings Bow;

	public BombThings Bomb;

	private float botvariation;
}
