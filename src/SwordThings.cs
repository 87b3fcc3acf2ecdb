/*
 * Drives one witch's sword. Each physics step it reads hold-and-release input (or a test bot),
 * turns a release into a timed swing, and moves the sword mesh toward pose transforms. During the
 * strike window it sweeps a capsule that parries other swords, deflects arrows and balls, and
 * damages and knocks back other witches. FixedUpdate runs movement, then input, then the bot, then
 * syncing. SwordAttack spends a charge from the parent WeaponThings and starts the swing both here
 * and on the DummyWitch with a shared timestamp, so the remote copy can catch up by the lag.
 */
using UnityEngine;
using Photon.Pun;
using Rewired;

public class SwordThings : MonoBehaviour
{
	public LayerMask HurtLayer;
	public LayerMask SwordLayer;
	
	private Rewired.Player rewiredPlayer;
	private WitchMovement witchMove;
	
	public bool Swinging = false;
	public bool ActiveSwing = false;
	/// <summary>
	/// Set by StartSwing and cleared on the first strike step, so the launch impulse, particles and
	/// sound fire once per swing.
	/// </summary>
	private bool swingStart = false;
	private float swingTimer = 0f;
	private float hurtTimer = 0f;
	private float swingDelay = 0f;
	private float loadedSword = 0f;
	private Vector3 swingDir;
	
	public Transform SwordStunnedPoint;
	
	private LegStepper[] legs;
	private LegStepper swordedLeg;
	
	private Health health;
	
	public Collider ThisSword;
	
	public ParticleSystem PreSwingPart;
	public ParticleSystem SwingPart;
	
	public AudioSource LoadSound;
	public AudioSource LaunchSound;
	public AudioSource ParrySound;
	
	public Transform SwordMesh;
	public Transform SwordIdleTransform;
	public Transform SwordLeftTransform;
	public Transform SwordUpTransform;
	public Transform SwordRightTransform;
	public Transform SwordLeftAttackTransform;
	public Transform SwordUpAttackTransform;
	public Transform SwordRightAttackTransform;
	
	/// <summary>
	/// Swing side: -1 left, 0 up, 1 right; picks both the hold pose and the attack pose.
	/// </summary>
	public int AttackDir;
	/// <summary>
	/// Seconds into the current swing: below 0.15 is wind-up, from 0.15 the strike moves the body
	/// and checks hits, and above 0.4 the swing ends.
	/// </summary>
	public float AttackTimer;
	/// <summary>
	/// Between 0.1 and 0.5 when set through SwordAttack; scales pose speed, launch impulse and
	/// parry stun.
	/// </summary>
	private float attackForce;
	
	/// <summary>
	/// Seconds each direction button has been held; a release passes that time to SwordAttack as
	/// force, and holding one button zeroes the other two.
	/// </summary>
	public float SwordLeftTimer;
	public float swordUpTimer;
	public float swordRightTimer;
	
	/// <summary>
	/// Sent to the DummyWitch as an int, so the declaration order fixes the values: Idle is 0 and
	/// Block is 5.
	/// </summary>
	public enum State
	{
		Idle,
		Left,
		Up,
		Right,
		Attack,
		Block
	}
	public State CurrentState;
	/// <summary>
	/// Last state sent to the DummyWitch; compared with CurrentState so a state is sent only when
	/// it changes.
	/// </summary>
	public State SyncedState;
	
	/// <summary>
	/// Next bot direction, -1 to 1; botAttackTimer counts up to 1 second between bot swings.
	/// </summary>
	public int botAttackDir;
	public float botAttackTimer;
	
	private WeaponThings weap;
	
	private void Awake()
	{
		rewiredPlayer = ReInput.players.GetPlayer(0);
	}
	private void Start()
	{
		weap = GetComponentInParent<WeaponThings>();
		witchMove = GetComponentInParent<WitchMovement>();
		health = GetComponentInParent<Health>();
		
		legs = witchMove.GetComponentsInChildren<LegStepper>();
		
		var preSwingEmission = PreSwingPart.emission;
		preSwingEmission.enabled = false;
		
		var swingEmission = SwingPart.emission;
		swingEmission.enabled = false;
		
		// Starting part-way puts the first bot swing 0.15 to 0.55 seconds after start.
		botAttackTimer = Random.Range(0.45f, 0.85f);
	}
	
	private void FixedUpdate()
	{
		// Movement runs before input, so a swing started this step is first animated on the next
		// step.
		SwordMovement();
		
		SwordInput();
		if(GameControl.control.botTest)
		{
			BotSword();
		}
		
		SwordStateSyncing();
	}
	private void SwordStateSyncing()
	{
		if(witchMove.PlayerControl)
		{
			if(witchMove.DummyWitch != null)
			{
				// StartSwing also sets SyncedState to Attack, so a swing is not sent from here; it
				// reaches the dummy through DummyWitch.StartSwing instead.
				if(SyncedState != CurrentState)
				{
					SyncedState = CurrentState;
					int st = (int)SyncedState;
					witchMove.DummyWitch.SyncSwordState(st);
				}
			}
		}
	}
	
	private void SwordMovement()
	{
		Transform targetT = SwordIdleTransform;
		float rotThing = 30;
		// Blend rates per second for the idle and hold poses; the attack case raises them.
		float posThing = 30;
		
		switch(CurrentState)
		{
			case State.Idle:
				AttackTimer = 0;
				targetT = SwordIdleTransform;
				Swinging = false;
				break;
			case State.Left:
				AttackTimer = 0;
				targetT = SwordLeftTransform;
				Swinging = false;
				break;
			case State.Up:
				AttackTimer = 0;
				targetT = SwordUpTransform;
				Swinging = false;
				break;
			case State.Right:
				AttackTimer = 0;
				targetT = SwordRightTransform;
				Swinging = false;
				break;
			case State.Attack:
				// 1 - e^(-rate*dt) keeps the smoothing independent of step length; with rate 20
				// and a 0.02 s step, about 33% of the gap closes per step.
				float blend = 1f-Mathf.Exp(-20*Time.deltaTime);
				var swingFacing = Quaternion.LookRotation(swingDir, Vector3.up);
				witchMove.transform.rotation = Quaternion.Lerp(witchMove.transform.rotation, swingFacing, blend);
				witchMove.RotTarget = swingFacing;
				
				AttackTimer+=Time.deltaTime;
				// Wind-up: rate 1000 snaps the sword to the hold pose of AttackDir, since with a
				// 0.02 s step 1 - e^-20 is almost 1.
				if(AttackTimer < 0.15f)
				{
					posThing = 1000;
					rotThing = 1000;
					switch(AttackDir)
					{
						case -1:
							targetT = SwordLeftTransform;
							break;
						case 0:
							targetT = SwordUpTransform;
							break;
						case 1:
							targetT = SwordRightTransform;
							break;
					}
				}
				else
				{
					// Pose speed grows with force, from 13.5 at force 0.1 to 27.5 at force 0.5.
					posThing = 10 + (attackForce * 35);
					rotThing = 10 + (attackForce * 35);
					if(swingStart)
					{
						ActiveSwing = true;
						witchMove.transform.rotation = swingFacing;
						witchMove.RotTarget = swingFacing;
						// Launch impulse along the swing is 5.2 to 6 depending on force, plus 2
						// upward.
						float addForce = 5f + attackForce * 2;
						witchMove.Rb.AddForce(swingDir * addForce, ForceMode.VelocityChange);
						witchMove.Rb.AddForce(Vector3.up * 2, ForceMode.VelocityChange);
						witchMove.Butting = false;
						witchMove.ResetWallThings();
						swingStart = false;
						
						var swingEmission = SwingPart.emission;
						swingEmission.enabled = true;
						
						var preSwingEmission = PreSwingPart.emission;
						preSwingEmission.enabled = false;
						
						LaunchSound.Play();
					}
					switch(AttackDir)
					{
						case -1:
							targetT = SwordLeftAttackTransform;
							break;
						case 0:
							targetT = SwordUpAttackTransform;
							break;
						case 1:
							targetT = SwordRightAttackTransform;
							break;
					}
					SwordHurting();
				}
				// The strike starts at 0.15 s, so hits are checked for about 0.25 s before the
				// swing ends.
				if(AttackTimer > 0.4f)
				{
					StopSwinging();
				}
				break;
			case State.Block:
				// Holds the stunned pose until the stun timer, which WeaponThings.Update counts
				// down, drops below zero.
				targetT = SwordStunnedPoint;
				if(weap.StunTimer < 0)
				{
					CurrentState = State.Idle;
				}
				break;
		}
		
		float posBlend = 1f-Mathf.Exp(-posThing*Time.deltaTime);
		float rotBlend = 1f-Mathf.Exp(-rotThing*Time.deltaTime);
		SwordMesh.localPosition = Vector3.Lerp(SwordMesh.localPosition, targetT.localPosition, posBlend);
		SwordMesh.localRotation = Quaternion.Lerp(SwordMesh.localRotation, targetT.localRotation, rotBlend);
	}
	
	private void SwordInput()
	{
		// Only the local player reads input, and not while the body is kinematic, stunned or at
		// negative hit points.
		if(witchMove.PlayerControl == false)
		{
			return;
		}
		if(witchMove.Rb.isKinematic == true)
		{
			return;
		}
		if(weap.StunTimer > 0)
		{
			return;
		}
		if(health.HitPoints < 0)
		{
			return;
		}
		
		bool swordLeft = rewiredPlayer.GetButton("SwordLeft");
		bool swordUp = rewiredPlayer.GetButton("SwordUp");
		bool swordRight = rewiredPlayer.GetButton("SwordRight");
		
		if(swordLeft == true)
		{
			GameControl.control.botTest = false; //Dirty hack to turn off
		}
		
		// With charges below zero no swing can start; the button timers and pose stay as they are.
		if(weap.SwingsLeft < 0)
		{
			return;
		}
		// A press during a swing waits for it, so the swing still strikes.
		if(CurrentState == State.Attack)
		{
			return;
		}
		
		// Buttons are checked in the order up, left, right. While held, a button shows its pose
		// and counts time; on the first step after release it fires SwordAttack with the held
		// time. For example, holding up for 0.3 s and releasing swings up with force 0.3.
		if(swordUp == true)
		{
			CurrentState = State.Up;
			swordUpTimer+=Time.deltaTime * 1f;
			SwordLeftTimer = 0;
			swordRightTimer = 0;
		}
		else if(swordUpTimer > 0)
		{
			SwordAttack(swordUpTimer, 0);
			SwordLeftTimer = 0;
			swordUpTimer = 0f;
			swordRightTimer = 0;
		}
		
		if(swordLeft == true)
		{
			CurrentState = State.Left;
			SwordLeftTimer+=Time.deltaTime * 1f;
			swordUpTimer = 0;
			swordRightTimer = 0;
		}
		else if(SwordLeftTimer > 0)
		{
			SwordAttack(SwordLeftTimer, -1);
			SwordLeftTimer = 0;
			swordUpTimer = 0;
			swordRightTimer = 0;
		}
		
		if(swordRight == true)
		{
			CurrentState = State.Right;
			swordRightTimer+=Time.deltaTime * 1f;
			swordUpTimer = 0;
			SwordLeftTimer = 0;
		}
		else if(swordRightTimer > 0)
		{
			SwordAttack(swordRightTimer, 1);
			SwordLeftTimer = 0;
			swordUpTimer = 0;
			swordRightTimer = 0;
		}
	}
	
	private void BotSword()
	{
		if(witchMove.PlayerControl == false)
		{
			return;
		}
		if(witchMove.Rb.isKinematic == true)
		{
			return;
		}
		if(witchMove.DummyWitch != null)
		{
			if(witchMove.DummyWitch.MyRb.isKinematic == true)
			{
				return;
			}
		}
		if(weap.StunTimer > 0)
		{
			return;
		}
		if(health.HitPoints < 0)
		{
			return;
		}
		
		// Waits while a swing or block is in progress.
		if(CurrentState == State.Attack || CurrentState == State.Block)
		{
			return;
		}
		
		if(weap.SwingsLeft < 0)
		{
			return;
		}
		
		botAttackTimer+=Time.deltaTime;
		// Shows the chosen pose for the first 0.7 s, then swings with force 0.5 once the timer
		// passes 1 s.
		if(botAttackTimer < 0.7f)
		{
			switch(botAttackDir)
			{
				case -1:
					CurrentState = State.Left;
					break;
				case 0:
					CurrentState = State.Up;
					break;
				case 1:
					CurrentState = State.Right;
					break;
			}
		}
		if(botAttackTimer > 1f)
		{
			// Restarting between 0.25 and 0.85 leaves 0.15 to 0.75 s before the next bot swing.
			botAttackTimer = UnityEngine.Random.Range(0.25f, 0.85f);
			SwordAttack(0.5f, botAttackDir);

			// The int overload of Random.Range excludes 3, so the next direction is -1, 0 or 1.
			botAttackDir = UnityEngine.Random.Range(0,3) - 1; 
		}
	}
	
	public void SwordAttack(float force, int adir)
	{
		// Spends one charge; SwordInput and BotSword refuse to start a swing while charges are
		// negative.
		weap.SwingsLeft--;
		
		// Shared clock stamp sent with the swing, so remote copies can skip the time already
		// passed.
		float legTime = pelberia.Online.Things.CurrentTime;
		Vector3 dir = witchMove.MoveDir.normalized;
		// Without move input the swing follows the sword's forward, flattened onto the ground
		// plane.
		if(dir == Vector3.zero)
		{
			dir = transform.forward;
			dir.y = 0;
		}
		// A tap gives force 0.1, and holding longer than 0.5 s gives 0.5.
		float actualForce = Mathf.Clamp(force, 0.1f, 0.5f);
		StartSwing(legTime, dir, adir, actualForce);
		
		if(witchMove.DummyWitch != null)
		{
			witchMove.DummyWitch.StartSwing(legTime, dir, witchMove.transform.position, adir, actualForce);
		}
	}
	public void StartSwing(float syncTime, Vector3 swingD, int adir, float force)
	{
		// Time since the swing was stamped, floored at 0; for the local call it is about 0.
		float diff = pelberia.Online.Things.CurrentTime - syncTime;
		if(diff < 0)
		{
			diff = 0;
		}
		
		Swinging = true;
		swingStart = true;
		swingTimer = 0 + diff;
		swingTimer = Mathf.Clamp(swingTimer, 0, 0.2f);
		swingDir = swingD;
		swingDelay = 0.01f;
		AttackDir = adir;
		AttackTimer = 0;
		attackForce = force;
		
		CurrentState = State.Attack;
		SyncedState = State.Attack;
		AttackTimer = 0 + diff;
		// Capped at 0.15, so a late copy jumps at most to the start of the strike and still runs
		// its launch and hit checks.
		AttackTimer = Mathf.Clamp(AttackTimer, 0, 0.15f);
		LegMeetSword();
		
		LoadSound.Play();
		
		var preSwingEmission = PreSwingPart.emission;
		preSwingEmission.enabled = true;
		
	}
	private void Parried(Vector3 pos)
	{
		Vector3 dir = witchMove.transform.position - pos; 
		witchMove.Rb.velocity *= 0.5f;
		witchMove.Rb.drag = 0;
		witchMove.Rb.AddForce(dir.normalized * 10, ForceMode.VelocityChange);
		// Stun grows with time into the swing and shrinks with force; for example, AttackTimer 0.2
		// and force 0.5 give 0.25 + 0.05 - 0.125 = 0.175 s.
		weap.StunTimer = 0.25f + (AttackTimer * 0.25f) - (attackForce * 0.25f);
		AttackTimer = 0;
		StopSwinging();
		CurrentState = State.Block;
		
		if(witchMove.PlayerControl == true)
		{
			ParrySound.Play();
		}
		
		if(witchMove.DummyWitch != null)
		{
			witchMove.DummyWitch.DontSyncTimer = 0.1f;
			witchMove.DummyWitch.SlowLerpTimer = 0.2f;
		}
	}
	
	private void SwordHurting()
	{
		// Checks hits at most once every 0.025 s.
		hurtTimer+=Time.deltaTime;
		if(hurtTimer < 0.025f)
		{
			return;
		}
		hurtTimer = 0;
		
		// The capsule starts 0.15 ahead of the sword mesh and runs 1.75 along its forward, with
		// radius 0.25.
		float thingHeight = 1.75f;
		Vector3 p1 = SwordMesh.position + (SwordMesh.forward * 0.15f);
		Vector3 p2 = p1 + SwordMesh.forward * thingHeight;
		float thingWidth = 0.25f;
		
		Collider[] hitColliders = Physics.OverlapCapsule(p1, p2, thingWidth, SwordLayer, QueryTriggerInteraction.Collide);
		for(int i = 0; i < hitColliders.Length; i++)
		{
			Collider col = hitColliders[i];
			if(col != ThisSword)
			{
				SwordThings sword = col.GetComponentInParent<SwordThings>();
				if(sword != null)
				{
					// When two striking swords meet, both are parried and this tick ends, so no
					// damage is dealt.
					if(sword.ActiveSwing)
					{
						Parried(sword.witchMove.transform.position);
						sword.Parried(witchMove.transform.position);
						return;
					}
				}
				
				Arrow arrow	= col.GetComponent<Arrow>();
				if(arrow != null)
				{
					arrow.BounceArrow(SwordMesh.forward);
				}
				
				PongBall ball = col.GetComponent<PongBall>();
				if(ball != null)
				{
					Vector3 sDir = swingDir;
					sDir.y = 0;
					bool fromPlayer = false;
					if(witchMove.PlayerControl)
					{
						fromPlayer = true;
					}
					ball.BallHit(sDir, fromPlayer);
					
					// Hitting the ball also parries this swing, and for the forces SwordAttack
					// allows that sets a positive stun, so the damage pass below is skipped.
					Parried(ball.transform.position);
				}
			}
		}
		
		// A stunned sword, including one parried earlier in this tick, deals no damage.
		if(weap.StunTimer > 0)
		{
			return;
		}
		
		Collider[] hitColliders2 = Physics.OverlapCapsule(p1, p2, thingWidth, HurtLayer, QueryTriggerInteraction.Collide);
		for(int i = 0; i < hitColliders2.Length; i++)
		{
			Collider col = hitColliders2[i];
			// Colliders tagged BulletHit carry a witch's Health; any other collider may be a
			// flammable object or a straw dummy.
			if(col.gameObject.CompareTag("BulletHit"))
			{
				Health healthO = col.GetComponent<Health>();
				// Skips the attacker's own Health.
				if(healthO != null && healthO != health)
				{
					healthO.RecieveDamage(0.25f);
					WitchMovement witchO = healthO.GetComponent<WitchMovement>();
					if(witchO != null)
					{
						if(witchO.DummyWitch != null)
						{
							witchO.DummyWitch.GotSworded(witchO.transform.position);
						}
						
						Vector3 dir = witchO.transform.position - witchMove.transform.position; 
						witchO.Rb.velocity *= 0.5f;
						witchO.Rb.drag = 0;
						witchO.Rb.AddForce(dir.normalized * 10, ForceMode.VelocityChange);
						witchO.Weap.StunTimer = 0.25f;
						// Turns the hit witch to face the attacker, pitched back by 80 degrees.
						Quaternion tRot = Quaternion.LookRotation(-dir, Vector3.up);
						tRot *= Quaternion.Euler(-80,0,0);
						witchO.RotTarget = tRot;
					}
				}
			}
			else
			{
				Flammable fFlammable = col.GetComponent<Flammable>();
				if(fFlammable != null)
				{
					fFlammable.MakeBurnt();
				}
				
				Strawdummy fStrawdummy = col.GetComponent<Strawdummy>();
				if(fStrawdummy != null)
				{
					fStrawdummy.StrawHit(transform.forward);
				}
			}
		}
	}
	private void LegMeetSword()
	{
		LegStepper chosenLeg = null;
		
		// Clears every leg's target, then picks the leg nearest a point 2 units right of the idle
		// pose whose TargetPoint is zero and sets it to follow the sword mesh; StopSwinging
		// releases it.
		float chosenDist = Mathf.Infinity;
		Vector3 lookPoint = SwordIdleTransform.position + transform.right * 2;
		foreach(LegStepper l in legs)
		{
			l.UnTarget();
			float lDist = Vector3.Distance(lookPoint, l.transform.position);
			if(lDist < chosenDist)
			{
				if(l.TargetPoint == Vector3.zero)
				{
					chosenLeg = l;
					chosenDist = lDist;
				}
			}
		}
		if(chosenLeg == null)
		{
			return;
		}
		
		swordedLeg = chosenLeg;
		chosenLeg.GetSpecialTarget(SwordMesh);
	}
	
	public void Reset()
	{
		// Sets charges to 3; SwingCounterThings clamps this to 2.1 on the next Update of a locally
		// controlled witch.
		weap.SwingsLeft = 3;
	}
	private void StopSwinging()
	{
		CurrentState = State.Idle;
		ActiveSwing = false;
		Swinging = false;
		var swingEmission = SwingPart.emission;
		swingEmission.enabled = false;
		
		if(swordedLeg != null)
		{
		    swordedLeg.SpecialTarget = null;
		}
		
		// Clearing the timers means a button still held when a swing ends starts counting from
		// zero.
		SwordLeftTimer = 0;
		swordUpTimer = 0;
		swordRightTimer = 0;
	}
	private void OnDisable()
	{
		// Ends any swing, so the leg target and strike particles don't carry over while the object
		// is disabled.
		StopSwinging();
	}
}
