/*
 * Handles the local witch's bomb throw. Holding one of three sword buttons charges a throw and
 * shows an aim line. Releasing it starts an Attack state, and once that state has run 0.15 s a
 * projectile set to explode on hit is spawned. At 0.2 s the state returns to Idle. BombInput reads
 * the buttons, BombAttack and ThrowBomb start the throw, and BombMovement runs the state machine
 * each frame while easing the bag mesh toward its pose. BombStateSyncing passes state changes to a
 * DummyWitch. Because ThrowBomb takes a sync time, a copy started late begins partway into the
 * wind-up.
 */
using UnityEngine;
using TMPro;
using Rewired;
using UnityEngine.UI;
using static pelberia.Online;

public class BombThings : MonoBehaviour
{
    private Player rewiredPlayer;
    private WeaponThings weap;
    private WitchMovement witchMove;
    private Health health;

    public bool Throwing;
    public bool Aiming;

    private Vector3 aimDir;
    private Vector3 swingDir;
    private Vector3 shootPos;
    private int shootkind;
    /// <summary>
    /// Set by ThrowBomb and cleared when the projectile spawns, so each throw launches only once.
    /// </summary>
    private bool attackStart;
    /// <summary>
    /// Seconds since the throw started. It can start above 0 when ThrowBomb is called late.
    /// </summary>
    public float AttackTimer;

    /// <summary>
    /// Seconds the matching button has been held. On release the throw uses this value, clamped to
    /// 1 in BombAttack.
    /// </summary>
    private float pressLeftTimer;
    private float pressUpTimer;
    private float pressRightTimer;
    private float attackForce;

    public Transform BombBagMesh;
    public Transform BagIdle;
    public Transform BagLoaded;

    public AudioSource LoadSound;
    public AudioSource LaunchSound;
    public ParticleSystem LoadPart;
    public ParticleSystem LaunchPart;
    public GameObject Sharper;
    public GameObject Smoker;
    public GameObject AimLine;
    public Collider PlayerColli;

    private LegStepper[] legs;
    /// <summary>
    /// The leg currently reaching for the bag. StopBombing releases it.
    /// </summary>
    private LegStepper bombLeg;

    public State CurrentState;
    public State SyncedState;

    public enum State
    {
        Idle = 0,
        Left = 1,
        Up = 2,
        Right = 3,
        Attack = 4
    }
    void Awake()
    {
        rewiredPlayer = ReInput.players.GetPlayer(0);
        weap = GetComponentInParent<WeaponThings>();
        witchMove = GetComponentInParent<WitchMovement>();
        health = GetComponentInParent<Health>();

        legs = witchMove.GetComponentsInChildren<LegStepper>();

        // Both particle emitters stay off until a throw turns them on.
        ParticleSystem.EmissionModule loadEmission = LoadPart.emission;
        loadEmission.enabled = false;
        ParticleSystem.EmissionModule launchEmission = LaunchPart.emission;
        launchEmission.enabled = false;

        // The aim line is moved under the TempDad object, so OnDestroy must destroy it explicitly.
        AimLine.transform.parent = GameObject.FindWithTag("TempDad").transform;
        AimLine.SetActive(false);
    }

    void Update()
    {
        BombInput();
        BombMovement();

        BombStateSyncing();
    }

    private void BombInput()
    {
        // Input is ignored when the witch is not player-controlled, its body is kinematic, it is
        // stunned, or its hit points are below zero.
        if (!witchMove.PlayerControl)
        {
            return;
        }

        if (witchMove.Rb.isKinematic)
        {
            return;
        }

        if (weap.StunTimer > 0)
        {
            return;
        }

        if (health.HitPoints < 0)
        {
            return;
        }

        bool left = rewiredPlayer.GetButton("SwordLeft");
        bool up = rewiredPlayer.GetButton("SwordUp");
        bool right = rewiredPlayer.GetButton("SwordRight");

        // Aims along the movement direction. If there is none, it uses the facing flattened to the
        // ground plane.
        aimDir = witchMove.MoveDir.normalized;
        if (aimDir == Vector3.zero)
        {
            aimDir = transform.forward;
            aimDir.y = 0;
        }

        AimLine.transform.position = transform.position;

        Quaternion aimRot = Quaternion.LookRotation(aimDir, Vector3.up);
        if (CurrentState != State.Attack)
        {
            // Quaternion.Lerp clamps t to 1, so a factor of 10 snaps the line straight to the aim.
            AimLine.transform.rotation = Quaternion.Lerp(AimLine.transform.rotation, aimRot, 10f);
        }

        // A throw is allowed while SwingsLeft is zero or more, and each throw decrements it.
        if (weap.SwingsLeft < 0)
        {
            return;
        }

        // A press during the throw's wind-up waits for it, so the throw still spawns its bomb.
        if (CurrentState == State.Attack)
        {
            return;
        }

        // Holding a button adds to its timer and zeroes the other two, and releasing it fires with
        // the time held. If several buttons are held, the later blocks zero the earlier timers, so
        // only the right button's timer keeps growing.
        if (left)
        {
            GameControl.control.botTest = false;
            CurrentState = State.Left;
            pressLeftTimer += Time.deltaTime * 1;
            pressRightTimer = 0;
            pressUpTimer = 0;
        }
        else if (pressLeftTimer > 0)
        {
            BombAttack(pressLeftTimer, 0);
            pressRightTimer = 0;
            pressLeftTimer = 0;
            pressUpTimer = 0;
        }
        if (up)
        {
            CurrentState = State.Up;
            pressUpTimer += Time.deltaTime * 1;
            pressLeftTimer = 0;
            pressRightTimer = 0;
        }
        else if (pressUpTimer > 0)
        {
            BombAttack(pressUpTimer, 1);
            pressRightTimer = 0;
            pressLeftTimer = 0;
            pressUpTimer = 0;
        }
        if (right)
        {
            CurrentState = State.Right;
            pressRightTimer += Time.deltaTime * 1;
            pressLeftTimer = 0;
            pressUpTimer = 0;
        }
        else if (pressRightTimer > 0)
        {
            BombAttack(pressRightTimer, 2);
            pressRightTimer = 0;
            pressLeftTimer = 0;
            pressUpTimer = 0;
        }
    }

    private void BombAttack(float force, int adir)
    {
        weap.SwingsLeft--;
        float currentTime = Things.CurrentTime;
        // Holding 0.5 s gives force 0.5. A 2 s hold clamps to 1.
        float clampedForce = Mathf.Clamp(force, 0, 1);
        Vector3 throwDir = aimDir;
        // Adding straight up to a flat aim such as (1,0,0) gives (1,1,0), a 45 degree lob. It is
        // not normalized, so the projectile speed ends up about 1.41 times throwForce.
        throwDir += Vector3.up * 1f;
        // The spawn point is 0.25 units from the witch along the unit throw direction.
        Vector3 shootingPos = witchMove.transform.position + (throwDir.normalized * 0.25f);

        ThrowBomb(currentTime, throwDir, adir, clampedForce, shootingPos);
        if (witchMove.DummyWitch != null)
        {
            witchMove.DummyWitch.ThrowBomb(currentTime, throwDir, shootingPos, adir, clampedForce);
        }
    }

    public void ThrowBomb(float syncTime, Vector3 swingD, int adir, float force, Vector3 sp)
    {
        // A call received 0.05 s late starts AttackTimer at 0.05, so the launch comes 0.10 s
        // later. A call 0.4 s late is clamped to 0.15 and launches on the next frame.
        float dif = Things.CurrentTime - syncTime;
        if (dif < 0)
        {
            dif = 0;
        }

        Throwing = true;
        shootPos = sp;
        attackStart = true;
        swingDir = swingD;
        shootkind = adir;
        AttackTimer = 0;
        attackForce = force;
        
        CurrentState = State.Attack;
        // Setting SyncedState too keeps BombStateSyncing from sending the Attack state again,
        // since the dummy is started through ThrowBomb.
        SyncedState = State.Attack;
        AttackTimer = 0 + dif;
        AttackTimer = Mathf.Clamp(AttackTimer, 0, 0.15f);

        LoadSound.Play();

        ParticleSystem.EmissionModule loadEmission = LoadPart.emission;
        loadEmission.enabled = true;
        
        LegMeetBomb();
    }

    private void BombMovement()
    {
        // Idle poses the bag at BagIdle. Every charging state and Attack use BagLoaded.
        Transform target = BagIdle;

        float speedM = 30;
        float speedR = 30;

        switch (CurrentState)
        {
            case State.Idle:
                AttackTimer = 0;
                Throwing = false;
                Aiming = false;
                AimLine.SetActive(false);
                break;

            case State.Left:
                target = BagLoaded;
                AttackTimer = 0;
                Throwing = false;
                Aiming = true;
                AimLine.SetActive(true);
                break;

            case State.Up:
                target = BagLoaded;
                AttackTimer = 0;
                Throwing = false;
                Aiming = true;
                AimLine.SetActive(true);
                break;

            case State.Right:
                target = BagLoaded;
                AttackTimer = 0;
                Throwing = false;
                Aiming = true;
                AimLine.SetActive(true);
                break;

            case State.Attack:
                target = BagLoaded;
                AimLine.SetActive(false);

                // 1 - exp(-k*dt) gives frame-rate-independent easing. At 60 fps, k = 50 moves
                // about 57% of the way each frame.
                float rotSpeed = 1f - Mathf.Exp(-50f * Time.deltaTime);
                Quaternion dirRot = Quaternion.LookRotation(swingDir, Vector3.up);
                // Tilts the witch 40 degrees about its local X axis from the throw direction.
                dirRot *= Quaternion.Euler(40, 0, 0);
                witchMove.transform.rotation = Quaternion.Lerp(witchMove.transform.rotation, dirRot, rotSpeed);
                witchMove.RotTarget = dirRot;

                AttackTimer += Time.deltaTime;
                if (AttackTimer < 0.15f)
                {
                    speedM = 100;
                    speedR = 100;
                }
                else if (attackStart)
                {
                    Aiming = false;
                    witchMove.transform.rotation = dirRot;
                    witchMove.RotTarget = dirRot;
                    witchMove.ResetWallThings();
                    // An impulse of 10 against the throw direction pushes the witch back.
                    witchMove.Rb.AddForce(swingDir * -10, ForceMode.Impulse);
                    attackStart = false;
                    ParticleSystem.EmissionModule launchEmission = LaunchPart.emission;
                    launchEmission.enabled = true;
                    ParticleSystem.EmissionModule loadEmission = LoadPart.emission;
                    loadEmission.enabled = false;
                    LaunchSound.Play();

                    Vector3 frc = swingDir;
                    // Throw speed depends on the held force: 5 * (0.75 + force), so 3.75 at no hold
                    // up to 8.75 at a full second.
                    float throwForce = 5 * (0.75f + attackForce);

                    Arrow arr = Instantiate(Sharper, shootPos, dirRot).GetComponent<Arrow>();
                    // Passes the thrower's collider to the projectile as IgnoreThisColli.
                    arr.IgnoreThisColli = PlayerColli;
                    arr.Velocity = frc * throwForce;
                    arr.ExplodeOnHit = true;
                }
                if (AttackTimer > 0.2f)
                {
                    StopBombing();
                }
                break;
        }

        // At 60 fps, a speed of 30 covers about 39% of the gap per frame, and the wind-up speed of
        // 100 covers about 81%.
        float speed01 = 1f - Mathf.Exp(-speedM * Time.deltaTime);
        float speed02 = 1f - Mathf.Exp(-speedR * Time.deltaTime);
        BombBagMesh.localPosition = Vector3.Lerp(BombBagMesh.localPosition, target.localPosition, speed01);
        BombBagMesh.localRotation = Quaternion.Lerp(BombBagMesh.localRotation, target.localRotation, speed02);
    }

    private void StopBombing()
    {
        CurrentState = State.Idle;
        Throwing = false;
        Aiming = false;
        AttackTimer = 0;
        ParticleSystem.EmissionModule launchEmission = LaunchPart.emission;
        launchEmission.enabled = false;

        // Releases the leg that was reaching for the bag.
        if (bombLeg != null)
        {
            bombLeg.SpecialTarget = null;
        }

        // Clearing the timers means no charge carries over into the next throw.
        pressLeftTimer = 0;
        pressUpTimer = 0;
        pressRightTimer = 0;
        AimLine.SetActive(false);
    }

    private void BombStateSyncing()
    {
        // Only the locally controlled witch that has a dummy sends updates, and only when the
        // state changes.
        if (!witchMove.PlayerControl)
        {
            return;
        }

        if (witchMove.DummyWitch == null)
        {
            return;
        }

        if (SyncedState != CurrentState)
        {
            SyncedState = CurrentState;
            int syncState = (int)SyncedState;
            witchMove.DummyWitch.SyncBombState(syncState);
        }
    }

    void OnDisable()
    {
        // Disabling mid-throw returns to Idle and frees the leg.
        StopBombing();
    }

    void OnDestroy()
    {
        if (AimLine != null)
        {
            Destroy(AimLine);
        }
    }

    void LegMeetBomb()
    {
        // Clears every leg's target. It then picks the leg nearest the bag whose TargetPoint is
        // still the zero vector.
        LegStepper met = null;
        float dis = Mathf.Infinity;
        Vector3 pos = BombBagMesh.position;
        foreach (LegStepper l in legs)
        {
            l.UnTarget();
            float cDis = Vector3.Distance(pos, l.transform.position);
            if (cDis < dis && l.TargetPoint == Vector3.zero)
            {
                met = l;
                dis = cDis;
            }
        }

        // If no leg qualifies, bombLeg keeps its earlier value.
        if (met == null)
        {
            return;
        }

        bombLeg = met;
        met.GetSpecialTarget(BombBagMesh);
    }
}
