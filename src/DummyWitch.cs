using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class DummyWitch : MonoBehaviour
{
    public GameObject SwordedFX;

    public PhotonView PV;
    public Rigidbody LocalWitchRb, MyRb, WitchRb;
    public GameObject NotLocalThings;
    public pelberia.PingCheck Ping;
    public pelberia.ClippingCheck clip;
    public WitchMovement WitchMove;
    public WitchAnimation WitchAnim;
    public Spellbook Book;

    public bool DeadWitch, Hooked, Ducking;
    public GameObject Cross;

    public float Gold;
    /// <summary>
    /// Gold is sent at most once per second, and only when it differs from lastSyncedGold; see
    /// GoldThings.
    /// </summary>
    float goldSyncTimer, lastSyncedGold;

    /// <summary>
    /// These are counted down each physics step on remote copies. While DontSyncTimer is between 0
    /// and 0.2, steering is skipped, and a positive SlowLerpTimer lowers the speed multiplier.
    /// </summary>
    public float DontSyncTimer, SlowLerpTimer;
    TableControl table;
    IEnumerator coroutine;
    /// <summary>
    /// Vector3.SmoothDamp reads and updates this running velocity, so it must persist across
    /// frames.
    /// </summary>
    Vector3 velocity = Vector3.zero;

    public bool Hidden = true;

    public GameObject[] Hearts;
    /// <summary>
    /// This starts at -1 so that the first HealthSync with any real value differs from it and is
    /// sent.
    /// </summary>
    public float DummyHp = -1;


    void Awake()
    {
        // Both start hidden. Update shows NotLocalThings on remote copies, and RPCHealthSync turns
        // hearts on.
        NotLocalThings.SetActive(false);

        foreach (GameObject item in Hearts)
        {
            item.SetActive(false);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        Gold = 0;

        // Every instance, owned or not, is parented under the object tagged Dummies, so such an
        // object must exist in the scene.
        transform.parent = GameObject.FindGameObjectWithTag("Dummies").transform;
        table = FindObjectOfType<TableControl>();

        if (PV.IsMine)
        {
            NotLocalThings.SetActive(false);
            return;
        }

        // On remote copies the witch movement no longer takes player input and ducks through this
        // object. NotLocalThings is moved out to this object's parent, which is why OnDestroy
        // removes it explicitly.
        WitchMove.DuckingWitch = this;
        WitchMove.PlayerControl = false;
        NotLocalThings.SetActive(true);
        NotLocalThings.transform.parent = transform.parent;
        GameControl.control.playerName = pelberia.NameCheck.IsThisTaken(GameControl.control.playerName);
    }

    void Update()
    {
        // This runs on all copies, so the marker follows DeadWitch whether it was set locally or
        // by RPC.
        Cross.SetActive(DeadWitch);

        if (PV.IsMine)
            return;

        NotLocalThings.SetActive(!Hidden);
    }

    public void XmasPresentToggle(bool act)
    {
        PV.RPC("RPCXmasPresentToggle", RpcTarget.Others, act);
    }

    [PunRPC]
    private void RPCXmasPresentToggle(bool act)
    {
        if (WitchMove != null)
            WitchMove.XmasPresent.SetActive(act);
    }

    private void FixedUpdate()
    {
        if (PV.IsMine)
        {
            if (LocalWitchRb == null)
            {
                // When the real witch is gone, the networked object is destroyed through Photon,
                // so other clients lose their copy too.
                PhotonNetwork.Destroy(PV);
                return;
            }

            MyRb.velocity = LocalWitchRb.velocity;
            MyRb.angularVelocity = LocalWitchRb.angularVelocity;
            transform.position = LocalWitchRb.transform.position;
            transform.rotation = LocalWitchRb.transform.rotation;

            // The nickname follows GameControl's player name, so later renames reach other
            // players.
            if (PV.Owner.NickName != GameControl.control.playerName)
            {
                PV.Owner.NickName = GameControl.control.playerName;
            }

            GoldThings();

        }
        else
        {
            DontSyncTimer -= Time.deltaTime;
            SlowLerpTimer -= Time.deltaTime;

            // Example: RPCStartSwing with a 0.05 s delay sets 0.30. Steering continues for about
            // 0.1 s until the timer drops under 0.2, then pauses for 0.2 s. Bow and bomb set at
            // most 0.15, so they pause at once.
            if (DontSyncTimer > 0 && DontSyncTimer < 0.2f)
            {

                return;
            }

            // The lead time is 0.05 s plus 0.0002 per ping unit. A combined ping of 100 gives
            // 0.07, so a velocity of 10 leads the target by 0.7 units. ClippingCheck may change
            // that offset based on the witch's current pose.
            float totalPing = (Ping.ping + Ping.onlinePing);
            Vector3 futureMove = MyRb.velocity * (0.05f + totalPing * 0.0002f);
            futureMove = clip.AdjustCheck(WitchRb.transform.position, futureMove, WitchRb.transform.rotation);

            Vector3 TargetPos = transform.position;
            TargetPos += futureMove;

            float LocalSpeedMultiplier = 15;

            // A SlowLerpTimer of 0.2 lowers the multiplier from 15 to 3.
            if (SlowLerpTimer > 0)
                LocalSpeedMultiplier -= SlowLerpTimer * 60;

            // Example: at 15 with a 0.02 s step this is about 0.26. The result is passed to
            // SmoothDamp as its smooth time.
            float calculatedLerpSpeed = 1f - Mathf.Exp(-LocalSpeedMultiplier * Time.deltaTime);

            WitchRb.transform.position = Vector3.SmoothDamp(WitchRb.transform.position, TargetPos, ref velocity, calculatedLerpSpeed);
            WitchRb.transform.rotation = transform.rotation;

            // The visible witch snaps when it has drifted more than 10 units from the replicated
            // position.
            if (Vector3.Distance(transform.position, WitchRb.transform.position) > 10f)
                WitchRb.transform.position = transform.position;

            // Velocity flows from the replicated body to the visible one, while drag and centre of
            // mass flow the other way.
            MyRb.drag = WitchRb.drag;
            WitchRb.velocity = MyRb.velocity;
            WitchRb.angularVelocity = MyRb.angularVelocity;
            MyRb.centerOfMass = WitchRb.centerOfMass;
        }

    }

    public void HealthSync(float hp)
    {
        // Only the owner sends, and an unchanged value is not resent.
        if (PV.IsMine == false) return;
        if (DummyHp == hp) return;

        DummyHp = hp;
        PV.RPC("RPCHealthSync", RpcTarget.Others, hp);
    }

    [PunRPC]
    private void RPCHealthSync(float hp)
    {
        DummyHp = hp;

        for (int i = 0; i < Hearts.Length; i++)
        {
            // Heart i shows when hp*4 >= i. For example, hp 0.5 gives 2 and lights hearts 0, 1 and
            // 2. Heart 0 stays lit for any hp of zero or more.
            if (DummyHp * 4f >= i)
            {
                Hearts[i].SetActive(true);
            }
            else
            {
                Hearts[i].SetActive(false);
            }
        }
    }

    public void StartSwing(float time, Vector3 dir, Vector3 pos, int adir, float force)
    {
        PV.RPC("RPCStartSwing", RpcTarget.Others, time, dir, pos, adir, force);
    }

    [PunRPC]
    private void RPCStartSwing(float time, Vector3 dir, Vector3 pos, int adir, float force)
    {
        // The delay is measured against pelberia.Online.Things.CurrentTime and clamped at zero, so
        // a sender clock ahead of ours cannot lengthen the pause.
        float delay = pelberia.Online.Things.CurrentTime - time;

        if (delay < 0) delay = 0;

        // A swing that arrives 0.35 s or more late sets no pause at all.
        DontSyncTimer = 0.35f - delay;

        WitchMove.Sword.StartSwing(time, dir, adir, force);

    }

    public void ShootBow(float time, Vector3 dir, Vector3 pos, int adir, float force)
    {
        PV.RPC("RPCShootBow", RpcTarget.Others, time, dir, pos, adir, force);
    }

    [PunRPC]
    private void RPCShootBow(float time, Vector3 dir, Vector3 pos, int adir, float force)
    {
        float delay = pelberia.Online.Things.CurrentTime - time;

        if (delay < 0) delay = 0;

        // The bow uses a shorter pause than the sword, and it also passes the firing position on.
        DontSyncTimer = 0.15f - delay;

        WitchMove.Bow.ShootBow(time, dir, adir, force, pos);

    }

    public void ThrowBomb(float time, Vector3 dir, Vector3 pos, int adir, float force)
    {
        PV.RPC("RPCThrowBomb", RpcTarget.Others, time, dir, pos, adir, force);
    }

    [PunRPC]
    private void RPCThrowBomb(float time, Vector3 dir, Vector3 pos, int adir, float force)
    {
        float delay = pelberia.Online.Things.CurrentTime - time;

        if (delay < 0) delay = 0;

        DontSyncTimer = 0.15f - delay;

        WitchMove.Bomb.ThrowBomb(time, dir, adir, force, pos);
    }

    public void SyncActiveWeapon(int i)
    {
        PV.RPC("RPCSyncActiveWeapon", RpcTarget.Others, i);
    }

    [PunRPC]
    private void RPCSyncActiveWeapon(int i)
    {
        WitchMove.Weap.ActiveWeapon = i;
        WitchMove.Weap.SwitchWeapon(0);
    }

    public void SyncSwordState(int i)
    {
        PV.RPC("RPCSyncSwordState", RpcTarget.Others, i);
    }

    [PunRPC]
    private void RPCSyncSwordState(int i)
    {
        // The int is cast straight to the weapon's State enum, so sender and receiver must share
        // the same enum order.
        WitchMove.Sword.CurrentState = (SwordThings.State)i;
    }

    public void SyncBowState(int i)
    {
        PV.RPC("RPCSyncBowState", RpcTarget.Others, i);
    }

    [PunRPC]
    private void RPCSyncBowState(int i)
    {
        WitchMove.Bow.CurrentState = (BowThings.State)i;
    }

    public void SyncBombState(int i)
    {
        PV.RPC("RPCSyncBombState", RpcTarget.Others, i);
    }

    [PunRPC]
    private void RPCSyncBombState(int i)
    {
        WitchMove.Bomb.CurrentState = (BombThings.State)i;
    }

    public void GotSworded(Vector3 pos)
    {
        if (!PV.IsMine) return;

        // Both timers are set before the dead check, so they apply even when no effect is sent.
        DontSyncTimer = 0.1f;
        SlowLerpTimer = 0.2f;

        if (DeadWitch) return;
        PV.RPC("RPCGotSworded", RpcTarget.Others, pos);

    }

    [PunRPC]
    private void RPCGotSworded(Vector3 pos)
    {
        // Each other client spawns the effect at the sent position and removes it after 2 seconds.
        GameObject fxx = Instantiate(SwordedFX, pos, WitchMove.transform.rotation);
        Destroy(fxx, 2);
    }

    IEnumerator Move(Vector3 startPoint, Vector3 endPoint, float lerptime)
    {
        float timeElapsed = 0;
        do
        {
            timeElapsed += Time.deltaTime;

            float lerpStep = timeElapsed / lerptime;

            WitchRb.transform.position = Vector3.Lerp(startPoint, endPoint, lerpStep);

            yield return null;

        } while (timeElapsed < lerptime);

    }

    public void DuckToggle(bool duc)
    {
        // Only changes are sent, so repeated calls with the same value produce no RPC.
        if (Ducking == duc) return;
        Ducking = duc;
        PV.RPC("RPCDuckToggle", RpcTarget.Others, duc);

    }

    [PunRPC]
    private void RPCDuckToggle(bool duc)
    {
        Ducking = duc;
    }

    public void StartHook(Vector3 hp)
    {

        // Hooked is set here so that EndHook knows a matching end RPC is due.
        Hooked = true;
        PV.RPC("RPCStartHook", RpcTarget.Others, hp);
    }

    [PunRPC]
    private void RPCStartHook(Vector3 hp)
    {

        // Remote copies free all legs first, then point the closest leg at the sent hook position.
        WitchMove.Hook.HookALeg(hp, true);
    }

    public void EndHook()
    {
        if (!Hooked) return;
        Hooked = false;
        PV.RPC("RPCEndHook", RpcTarget.Others);
    }

    public void EndHookLocal()
    {
        // This releases a non-owned copy's legs without any RPC. It does nothing on the owner or
        // when the witch has no hook.
        if(WitchMove.Hook != null)
        if (!PV.IsMine)
        {
            WitchMove.Hook.UnHookLegs();
        }
    }

    [PunRPC]
    private void RPCEndHook()
    {

        WitchMove.Hook.UnHookLegs();
    }

    public void StartRoll()
    {
        PV.RPC("RPCStartRoll", RpcTarget.Others);
    }

    [PunRPC]
    private void RPCStartRoll()
    {

        WitchAnim.StartRoll();

    }

    public void WitchDeadOrAlive(bool dead)
    {
        if (DeadWitch == dead) return;
        DeadWitch = dead;
        PV.RPC("RPCWitchDeadOrAlive", RpcTarget.Others, dead);

    }

    [PunRPC]
    private void RPCWitchDeadOrAlive(bool dead)
    {
        DeadWitch = dead;

        if (dead)
        {
            WitchAnim.DeadWitch();
        }
        else
        {
            // Revival resets WitchHealth on the witch object before leaving the dead pose.
            WitchMove.GetComponent<WitchHealth>().Reset(true);
            WitchAnim.NotDead();
        }
    }

    void GoldThings()
    {
        // Without the TableControl found in Start nothing here runs, including the gold sync.
        if (table == null) return;

        goldSyncTimer += Time.deltaTime;
        if (goldSyncTimer > 1 && lastSyncedGold != Gold)
        {
            goldSyncTimer = 0;
            lastSyncedGold = Gold;
            PV.RPC("RPCGoldSync", RpcTarget.Others, Gold);
        }


        // Order matters here: a winner's gold is reset to 0 first, so outside the Table state the
        // floor below raises it straight back to 500 in the same step.
        if (Gold >= 10000)
        {

            table.Winner(Gold, PV.Owner.NickName);

            Gold = 0;
        }

        if (table.Party.CurrentState != PartyControl.State.Table)
        {
            if (Gold < 500)
                Gold = 500;
        }
    }

    [PunRPC]
    private void RPCGoldSync(float g)
    {

        Gold = g;
    }

    void OnDestroy()
    {
        // On remote copies NotLocalThings was moved outside this hierarchy, so it is not destroyed
        // with this object.
        if (NotLocalThings != null)
            Destroy(NotLocalThings);
    }

    public void MoveLocalToPos(Vector3 pos, Quaternion rot)
    {
        // The owner applies the move directly. Other clients send an RPC, and the guard in
        // RPCMoveLocalToPos means only the owner's copy acts on it.
        if (PV.IsMine)
        {
            RPCMoveLocalToPos(pos, rot);
        }
        else
        {
            PV.RPC("RPCMoveLocalToPos", RpcTarget.Others, pos, rot);
        }
    }

    [PunRPC]
    private void RPCMoveLocalToPos(Vector3 pos, Quaternion rot)
    {
        if (!PV.IsMine) return; //only do if local player
        // This moves the real witch; FixedUpdate then copies its pose onto this object.
        LocalWitchRb.position = pos;
        LocalWitchRb.rotation = rot;
    }
}
