/*
 * Drives a player's bow: holding one of three attack buttons charges a shot kind, releasing it
 * fires, and each shot plays out over a short wind-up before arrows spawn. Update runs input, then
 * bow animation, then network state sync, in that order each frame. Input only changes charge
 * timers and CurrentState, while BowMovement reads CurrentState to place the bow mesh and, in the
 * Attack state, spawns the arrows once. ShootBow is the shared entry for both the local release
 * and the dummy copy, and it allows for network delay by starting the wind-up timer later.
 * StopBowing returns everything to Idle and releases the leg that was reaching for the bow.
 */
using System;
using UnityEngine;
using Photon.Pun;
using Rewired;
using TMPro;

public class BowThings : MonoBehaviour
{
    /// <summary>
    /// Input always comes from Rewired player 0.
    /// </summary>
    private Rewired.Player rewiredPlayer;
    private WeaponThings weap;
    private WitchMovement witchMove;
    private Health health;
    public bool Shooting;
    public bool Aiming;
    /// <summary>
    /// Flat aim direction taken from the movement input, or from the body's forward with Y zeroed
    /// when there is no input; ShootBow copies it into swingDir when a shot starts.
    /// </summary>
    private Vector3 aimDir;
    private Vector3 swingDir;
    private Vector3 shootPos;
    private int shootkind;
    /// <summary>
    /// Set by ShootBow and cleared once the arrows spawn, so each shot fires only once even though
    /// the Attack state lasts several frames.
    /// </summary>
    private bool bowStart;
    public float AttackTimer;
    /// <summary>
    /// Seconds each button has been held; a value above zero on a frame when the button is up means
    /// it was just released, and that triggers the shot.
    /// </summary>
    private float bowLeftTimer;
    private float bowUpTimer;
    private float bowRightTimer;
    /// <summary>
    /// Hold time clamped to 0..1; only the bomb shot reads it.
    /// </summary>
    private float attackForce;
    public Transform BowMesh;
    public Transform BowIdlePoint;
    public Transform BowLoadedStraightPoint;
    public Transform BowLoadedHighPoint;
    public Transform BowLoadedUpPoint;
    public AudioSource LoadSound;
    public AudioSource LaunchSound;
    public ParticleSystem LoadPart;
    public ParticleSystem LaunchPart;
    public GameObject Arrow;
    public GameObject AimLine;
    public GameObject BonusArrowStraight;
    public GameObject BonusArrowHigh;
    public GameObject BonusArrowUp;
    public GameObject BombArrow;
    public Collider PlayerColli;
    private LegStepper[] legs;
    /// <summary>
    /// Leg picked by LegMeetBow to reach for the bow; StopBowing clears its special target.
    /// </summary>
    private LegStepper bowLeg;
    public State CurrentState;
    /// <summary>
    /// Last state sent to the dummy; BowStateSyncing compares it with CurrentState so that only
    /// changes are sent.
    /// </summary>
    public State SyncedState;

    private void Awake()
    {
        this.rewiredPlayer = ReInput.players.GetPlayer(0);
        this.weap = base.GetComponentInParent<WeaponThings>();
        this.witchMove = base.GetComponentInParent<WitchMovement>();
        this.health = base.GetComponentInParent<Health>();
        this.legs = this.witchMove.GetComponentsInChildren<LegStepper>();
        ParticleSystem.EmissionModule loadEmission = this.LoadPart.emission;
        loadEmission.enabled = false;
        ParticleSystem.EmissionModule launchEmission = this.LaunchPart.emission;
        launchEmission.enabled = false;
        // The aim line is moved out from under the player, so it is placed and turned by hand each
        // frame; because it is no longer a child, OnDestroy has to destroy it separately.
        this.AimLine.transform.parent = GameObject.FindWithTag("TempDad").transform;
        this.AimLine.SetActive(false);
    }

    private void Update()
    {
        this.BowInput();
        this.BowMovement();
        this.BowStateSyncing();
    }

    private void BowInput()
    {
        // No aiming or shooting while the player lacks control, the body is kinematic, the weapon
        // is stunned, or hit points are below zero.
        if (!this.witchMove.PlayerControl)
        {
            return;
        }
        if (this.witchMove.Rb.isKinematic)
        {
            return;
        }
        if (this.weap.StunTimer > 0f)
        {
            return;
        }
        if (this.health.HitPoints < 0f)
        {
            return;
        }
        bool leftHeld = this.rewiredPlayer.GetButton("SwordLeft");
        bool upHeld = this.rewiredPlayer.GetButton("SwordUp");
        bool rightHeld = this.rewiredPlayer.GetButton("SwordRight");
        this.aimDir = this.witchMove.MoveDir.normalized;
        // With no movement input, aim along the body's forward, flattened to the ground plane.
        if (this.aimDir == Vector3.zero)
        {
            this.aimDir = base.transform.forward;
            this.aimDir.y = 0f;
        }
        this.AimLine.transform.position = base.transform.position;
        Quaternion aimRotation = Quaternion.LookRotation(this.aimDir, Vector3.up);
        if (this.CurrentState != State.Attack)
        {
            // Lerp clamps its factor to 1, so a factor of 10 snaps the aim line straight to the
            // aim rotation; during Attack the line keeps its last direction.
            this.AimLine.transform.rotation = Quaternion.Lerp(this.AimLine.transform.rotation, aimRotation, 10f);
        }
        // Each release spends one of weap.SwingsLeft in BowAttack; firing stops once the count is
        // below zero.
        if (this.weap.SwingsLeft < 0f)
        {
            return;
        }
        // A press during the shot's wind-up waits for it, so the shot still fires.
        if (this.CurrentState == State.Attack)
        {
            return;
        }
        // Buttons are handled in the order left, up, right. Holding one zeroes the other two
        // timers, so only one shot kind charges at a time, and the last held button in that order
        // sets CurrentState.
        if (leftHeld)
        {
            this.AimLine.SetActive(true);
            // Any left press also clears the bot-test flag in GameControl.
            GameControl.control.botTest = false;
            this.CurrentState = State.Left;
            this.bowLeftTimer += Time.deltaTime * 1f;
            this.bowRightTimer = 0f;
            this.bowUpTimer = 0f;
        }
        else if (this.bowLeftTimer > 0f)
        {
            // On release the hold time becomes the force, and 0, 1 or 2 picks the straight, high
            // or bomb shot; all timers are then zeroed so the shot fires only once.
            this.BowAttack(this.bowLeftTimer, 0);
            this.bowRightTimer = 0f;
            this.bowLeftTimer = 0f;
            this.bowUpTimer = 0f;
        }
        if (upHeld)
        {
            this.AimLine.SetActive(true);
            this.CurrentState = State.Up;
            this.bowUpTimer += Time.deltaTime * 1f;
            this.bowLeftTimer = 0f;
            this.bowRightTimer = 0f;
        }
        else if (this.bowUpTimer > 0f)
        {
            this.BowAttack(this.bowUpTimer, 1);
            this.bowRightTimer = 0f;
            this.bowLeftTimer = 0f;
            this.bowUpTimer = 0f;
        }
        if (rightHeld)
        {
            this.AimLine.SetActive(true);
            this.CurrentState = State.Right;
            this.bowRightTimer += Time.deltaTime * 1f;
            this.bowLeftTimer = 0f;
            this.bowUpTimer = 0f;
        }
        else if (this.bowRightTimer > 0f)
        {
            this.BowAttack(this.bowRightTimer, 2);
            this.bowRightTimer = 0f;
            this.bowLeftTimer = 0f;
            this.bowUpTimer = 0f;
        }
        // With no button held, the aim line hides.
        if (!rightHeld && !upHeld && !leftHeld)
        {
            this.AimLine.SetActive(false);
        }
    }

    private void BowMovement()
    {
        // The bow mesh eases toward the point for the current state. Idle and the three charging
        // states only set flags and the target point, while Attack also turns the body and fires.
        Transform targetPoint = this.BowIdlePoint;
        float posRate = 30f;
        float rotRate = 30f;
        switch (this.CurrentState)
        {
            case State.Idle:
                this.AttackTimer = 0f;
                this.Shooting = false;
                this.Aiming = false;
                break;
            case State.Left:
                targetPoint = this.BowLoadedStraightPoint;
                this.AttackTimer = 0f;
                this.Shooting = false;
                this.Aiming = true;
                break;
            case State.Up:
                targetPoint = this.BowLoadedHighPoint;
                this.AttackTimer = 0f;
                this.Shooting = false;
                this.Aiming = true;
                break;
            case State.Right:
                targetPoint = this.BowLoadedUpPoint;
                this.AttackTimer = 0f;
                this.Shooting = false;
                this.Aiming = true;
                break;
            case State.Attack:
            {
                this.AimLine.SetActive(false);
                // Frame-rate independent easing: t = 1 - e^(-20·dt) is about 0.28 at 60 fps and
                // turns the body toward the shot direction.
                float t = 1f - Mathf.Exp(-20f * Time.deltaTime);
                Quaternion swingFacing = Quaternion.LookRotation(this.swingDir, Vector3.up);
                this.witchMove.transform.rotation = Quaternion.Lerp(this.witchMove.transform.rotation, swingFacing, t);
                this.witchMove.RotTarget = swingFacing;
                this.AttackTimer += Time.deltaTime;
                // For the first 0.15 s the bow snaps into the loaded pose faster (rate 100 instead
                // of 30); the arrows leave on the first frame after that.
                if (this.AttackTimer < 0.15f)
                {
                    posRate = 100f;
                    rotRate = 100f;
                }
                else if (this.bowStart)
                {
                    this.Aiming = false;
                    // At release the body faces the shot exactly and gets a backward impulse of
                    // 100 against the shot direction.
                    this.witchMove.transform.rotation = swingFacing;
                    this.witchMove.RotTarget = swingFacing;
                    this.witchMove.ResetWallThings();
                    this.witchMove.Rb.AddForce(this.swingDir * -100f, ForceMode.Impulse);
                    this.bowStart = false;
                    ParticleSystem.EmissionModule launchEmission = this.LaunchPart.emission;
                    launchEmission.enabled = true;
                    ParticleSystem.EmissionModule loadEmission = this.LoadPart.emission;
                    loadEmission.enabled = false;
                    this.LaunchSound.Play();
                    Vector3 shotDir = this.swingDir;
                    float shotSpeed = 40f;
                    // Shot kinds: 0 is straight at speed 40 with a slight lift, 1 is lobbed at 30
                    // with more lift, and 2 is a bomb under gravity whose speed depends on hold
                    // time.
                    switch (this.shootkind)
                    {
                        case 0:
                        {
                            shotDir += Vector3.up * 0.05f;
                            // Bonus arrows come as one prefab group that is destroyed after 20 s;
                            // each child flies along its own forward at the shot speed, while the
                            // main arrow uses shotDir.
                            GameObject bonusArrows = UnityEngine.Object.Instantiate<GameObject>(this.BonusArrowStraight, this.shootPos, swingFacing);
                            UnityEngine.Object.Destroy(bonusArrows, 20f);
                            Arrow[] bonusArrowList = bonusArrows.GetComponentsInChildren<Arrow>();
                            for (int j = 0; j < bonusArrowList.Length; j++)
                            {
                                Arrow bonusArrow = bonusArrowList[j];
                                bonusArrow.IgnoreThisColli = this.PlayerColli;
                                bonusArrow.Velocity = bonusArrow.transform.forward * shotSpeed;
                            }
                            Arrow mainArrow = UnityEngine.Object.Instantiate<GameObject>(this.Arrow, this.shootPos, swingFacing).GetComponent<Arrow>();
                            mainArrow.IgnoreThisColli = this.PlayerColli;
                            mainArrow.Velocity = shotDir * shotSpeed;
                            break;
                        }
                        case 1:
                        {
                            shotDir += Vector3.up * 0.5f;
                            shotSpeed *= 0.75f;
                            GameObject bonusArrows = UnityEngine.Object.Instantiate<GameObject>(this.BonusArrowHigh, this.shootPos, swingFacing);
                            UnityEngine.Object.Destroy(bonusArrows, 20f);
                            Arrow[] bonusArrowList = bonusArrows.GetComponentsInChildren<Arrow>();
                            for (int i = 0; i < bonusArrowList.Length; i++)
                            {
                                Arrow bonusArrow = bonusArrowList[i];
                                bonusArrow.IgnoreThisColli = this.PlayerColli;
                                bonusArrow.Velocity = bonusArrow.transform.forward * shotSpeed;
                            }
                            Arrow mainArrow = UnityEngine.Object.Instantiate<GameObject>(this.Arrow, this.shootPos, swingFacing).GetComponent<Arrow>();
                            mainArrow.IgnoreThisColli = this.PlayerColli;
                            // shotDir is not normalized for this kind: with a level, unit-length
                            // swingDir its length is about 1.118, so the main arrow leaves at
                            // about 33.5 instead of 30.
                            mainArrow.Velocity = shotDir * shotSpeed;
                            break;
                        }
                        case 2:
                        {
                            shotDir += Vector3.up * 1.25f;
                            // Bomb speed is 10 × (0.75 + force). A 0.4 s hold gives 11.5, and any
                            // hold of 1 s or more gives 17.5; the direction is normalized, so only
                            // this speed counts.
                            shotSpeed = 10f * (0.75f + this.attackForce);
                            Arrow bombArrow = UnityEngine.Object.Instantiate<GameObject>(this.BombArrow, this.shootPos, swingFacing).GetComponent<Arrow>();
                            bombArrow.Gravity = 1f;
                            bombArrow.IgnoreThisColli = this.PlayerColli;
                            bombArrow.Velocity = shotDir.normalized * shotSpeed;
                            break;
                        }
                    }
                }
                // After firing, the bow holds the loaded pose for its kind until the attack ends.
                switch (this.shootkind)
                {
                    case 0:
                        targetPoint = this.BowLoadedStraightPoint;
                        break;
                    case 1:
                        targetPoint = this.BowLoadedHighPoint;
                        break;
                    case 2:
                        targetPoint = this.BowLoadedUpPoint;
                        break;
                }
                // The whole attack lasts 0.2 s of AttackTimer, after which StopBowing returns the
                // bow to Idle.
                if (this.AttackTimer > 0.2f)
                {
                    this.StopBowing();
                }
                break;
            }
        }
        // Exponential easing: at 60 fps the blend is about 0.39 per frame with rate 30 and about
        // 0.81 with rate 100.
        float posBlend = 1f - Mathf.Exp(-posRate * Time.deltaTime);
        float rotBlend = 1f - Mathf.Exp(-rotRate * Time.deltaTime);
        this.BowMesh.localPosition = Vector3.Lerp(this.BowMesh.localPosition, targetPoint.localPosition, posBlend);
        this.BowMesh.localRotation = Quaternion.Lerp(this.BowMesh.localRotation, targetPoint.localRotation, rotBlend);
    }

    private void BowAttack(float force, int adir)
    {
        // Runs on release: it spends a swing, clamps the hold time to 0..1, stamps a shared
        // network time, and starts the shot both locally and on the dummy so that other clients
        // replay it.
        this.weap.SwingsLeft -= 1f;
        float syncTime = pelberia.Online.Things.CurrentTime;
        float actualForce = Mathf.Clamp(force, 0f, 1f);
        // Arrows spawn 0.25 units ahead of the body along the aim direction.
        Vector3 spawnPos = this.witchMove.transform.position + this.aimDir.normalized * 0.25f;
        this.ShootBow(syncTime, this.aimDir, adir, actualForce, spawnPos);
        if (this.witchMove.DummyWitch != null)
        {
            this.witchMove.DummyWitch.ShootBow(syncTime, this.aimDir, spawnPos, adir, actualForce);
        }
    }

    public void ShootBow(float syncTime, Vector3 swingD, int adir, float force, Vector3 sp)
    {
        // Delay is how long ago the sender started the shot, measured on the shared clock; clock
        // skew that gives a negative value counts as zero.
        float delay = pelberia.Online.Things.CurrentTime - syncTime;
        if (delay < 0f)
        {
            delay = 0f;
        }
        this.Shooting = true;
        this.shootPos = sp;
        this.bowStart = true;
        this.swingDir = swingD;
        this.shootkind = adir;
        this.AttackTimer = 0f;
        this.attackForce = force;
        // Setting SyncedState as well keeps BowStateSyncing from sending the Attack change again,
        // since the shot itself was already relayed.
        this.CurrentState = State.Attack;
        this.SyncedState = State.Attack;
        this.AttackTimer = 0f + delay;
        // The wind-up starts late by the delay, capped at 0.15 s. A copy that arrives 0.1 s late
        // fires about 0.05 s after arrival, and one 0.15 s or more late fires on its next frame.
        this.AttackTimer = Mathf.Clamp(this.AttackTimer, 0f, 0.15f);
        this.LoadSound.Play();
        ParticleSystem.EmissionModule loadEmission = this.LoadPart.emission;
        loadEmission.enabled = true;
        this.LegMeetBow();
    }

    /// <summary>
    /// Ends a shot or charge: the state goes back to Idle, flags and all charge timers are cleared,
    /// launch particles stop and the bow leg is released; OnDisable calls it too, so disabling the
    /// component leaves the bow idle.
    /// </summary>
    private void StopBowing()
    {
        this.CurrentState = State.Idle;
        this.Shooting = false;
        this.Aiming = false;
        this.AttackTimer = 0f;
        ParticleSystem.EmissionModule launchEmission = this.LaunchPart.emission;
        launchEmission.enabled = false;
        if (this.bowLeg != null)
        {
            this.bowLeg.SpecialTarget = null;
        }
        this.bowLeftTimer = 0f;
        this.bowUpTimer = 0f;
        this.bowRightTimer = 0f;
        if (this.AimLine != null)
        {
            this.AimLine.SetActive(false);
        }
    }

    private void BowStateSyncing()
    {
        // Only the locally controlled witch that has a dummy sends state.
        if (!this.witchMove.PlayerControl)
        {
            return;
        }
        if (this.witchMove.DummyWitch == null)
        {
            return;
        }
        if (this.SyncedState != this.CurrentState)
        {
            this.SyncedState = this.CurrentState;
            // The enum is sent as its int value, so reordering State changes the numbers that are
            // sent.
            int syncState = (int)this.SyncedState;
            this.witchMove.DummyWitch.SyncBowState(syncState);
        }
    }

    private void OnDisable()
    {
        this.StopBowing();
    }

    private void OnDestroy()
    {
        if (this.AimLine != null)
        {
            UnityEngine.Object.Destroy(this.AimLine);
        }
    }

    private void LegMeetBow()
    {
        // Every leg is untargeted, then the leg nearest the bow among those whose TargetPoint is
        // zero is made to reach for the bow mesh; if no leg qualifies, nothing is targeted.
        Vector3 position = this.BowMesh.position;
        LegStepper chosenLeg = null;
        float chosenDist = float.PositiveInfinity;
        foreach (LegStepper leg in this.legs)
        {
            leg.UnTarget();
            float legDist = Vector3.Distance(position, leg.transform.position);
            if (legDist < chosenDist && leg.TargetPoint == Vector3.zero)
            {
                chosenLeg = leg;
                chosenDist = legDist;
            }
        }
        if (chosenLeg == null)
        {
            return;
        }
        this.bowLeg = chosenLeg;
        chosenLeg.GetSpecialTarget(this.BowMesh);
    }

    /// <summary>
    /// Values are Idle 0, Left 1, Up 2, Right 3 and Attack 4.
    /// </summary>
    public enum State
    {
        Idle,
        Left,
        Up,
        Right,
        Attack
    }
}
