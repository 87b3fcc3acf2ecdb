/*
 * Keeps this object pinned to a Target transform and turns button presses into timed spell casts
 * for a witch character. Input flows from Update through SpellInput and LoadSpell to ReadySpell,
 * which sends an RPC through the dummy witch's PhotonView when one exists and then runs
 * RPCReadySpell locally, so remote copies start the same half-second windup. While Casting, Update
 * turns the witch toward the cast point and counts castTimer down; once it drops below zero,
 * CastSpell spawns the effect for castNr, hides the orbs and unhooks the legs. A separate group of
 * members tracks how long each button has been held, in swordCharge.
 */
using UnityEngine;
using static pelberia.Online;
using Photon.Pun;
using Rewired;

public class Spellbook : MonoBehaviour
{
    public GameObject HealFX;
    public PhotonView PV;
    public LayerMask FlammableLayer;

    Player rewiredPlayer; // The Rewired Player

    public WitchMovement WitchMove;
    public FloatingOrb[] FloatingOrbs;

    public Transform Target;
    public bool Casting;
    HookThings hookThings;
    float castTimer,legTimer;
    int castNr;
    Vector3 castPos;
    Quaternion castRot;

    public GameObject PreSpell,Fireball,WaterSphere,GrassHealFX;
    Health health;
    int loadedSpell;

    private void Awake()
    {
        rewiredPlayer = ReInput.players.GetPlayer(0); // get the player with id 0

        // Orbs start dark; LoadSpell lights one and CastSpell turns them all off again.
        foreach(FloatingOrb f in FloatingOrbs)
        {
            f.EmitToggle(false);
        }

        health = GetComponentInParent<Health>();
        hookThings = GetComponentInParent<HookThings>();

        // One hold-time slot per button: 0 fire, 1 grass, 2 water.
        swordCharge = new float[3];
    }

    private void Update()
    {
        transform.position = Target.position;
        transform.rotation = Target.rotation;

        if(Casting)
        {
            if(!WitchMove.Butting)
            {
                // Zeroing y keeps the witch's turn around the vertical axis only.
                Vector3 dir = castPos - transform.position;
                dir.y = 0;
                Quaternion lookRot = Quaternion.LookRotation(dir, Vector3.up);
                WitchMove.RotTarget = lookRot;
            }

            legTimer += Time.deltaTime;
            if(legTimer>0.2f)
            {
                legTimer = 0;
            }

            castTimer -= Time.deltaTime;
            if(castTimer<0)
            {
                Casting = false;
                CastSpell(castNr,castPos,castRot,swordRotSpeed);
            }
        }
        else
        {
            // While HitPoints is below zero, Casting stays cleared and no new input is read.
            if(health.HitPoints<0)Casting = false;
            else 
            {
                if(!WitchMove.PlayerControl || WitchMove.Buoy.Watering || GameControl.control.noMove)return;
                SpellInput();
            }
        }


    }

    void SpellInput()
    {
        // Each pressed button restarts the windup, so if Fire and Water go down in the same frame,
        // Water's spell is cast, though both orbs light.
        if (rewiredPlayer.GetButtonDown("Fire")) // check for input
        {
            LoadSpell(1, false);
        }
        if (rewiredPlayer.GetButtonDown("MouseFire")) // check for input
        {
            LoadSpell(1, true);
        }
        if (rewiredPlayer.GetButtonDown("Grass")) // check for input
        {
            LoadSpell(2, false);
        }
        if (rewiredPlayer.GetButtonDown("Water")) // check for input
        {
            GameControl.control.botTest = false;
            LoadSpell(3, false);
        }
    }

    void LoadSpell(int i,bool mouse)
    {
        // i is 1-based, so i = 3 lights orb 2 and readies spell 2.
        FloatingOrbs[i - 1].EmitToggle(true);
         if (i == 1)
             ReadySpell(0, mouse);
         if (i == 2)
             ReadySpell(1, mouse);
         if (i == 3)
             ReadySpell(2, mouse);
    }

    bool ReadySpell(int spell, bool mouse)
    {
        WitchMove.WitchAnim.RollingTimer *=0.5f;
        Vector3 playerDir = WitchMove.transform.forward;
        // Aim priority is camera forward for mouse casts, then move direction, then facing,
        // flattened and normalized so the aim stays horizontal.
        if (WitchMove.MoveDir != Vector3.zero)
            playerDir = WitchMove.MoveDir;
        if (mouse)
            playerDir = Camera.main.transform.forward;
        playerDir.y = 0;
        playerDir.Normalize();

        Quaternion spellLook = Quaternion.LookRotation(playerDir, Vector3.up);
        Vector3 spellPos = WitchMove.transform.position;
        
        if (WitchMove.DummyWitch != null)
            WitchMove.DummyWitch.Book.PV.RPC("RPCReadySpell", RpcTarget.Others, spell, spellPos, spellLook, Things.CurrentTime);
        RPCReadySpell(spell, spellPos, spellLook,Things.CurrentTime);

        return true;
    }

    [PunRPC]
    void RPCReadySpell(int spell,Vector3 pos,Quaternion rot,float time)
    {
        castNr = spell;
        castPos = pos;
        castRot = rot;
        // If sent at 10.0 and received at 10.2, realTimer is 0.2 and castTimer 0.3. A negative gap
        // is clamped to 0, and a delay over 0.5 makes the cast fire on the next Update.
        float realTimer = Things.CurrentTime-time;
        if(realTimer<0)realTimer = 0;
        castTimer = 0.5f-realTimer;
        Casting = true;
        // The marker lives exactly as long as the undelayed windup.
        GameObject g = Instantiate(PreSpell, pos, rot);
        Destroy(g, 0.5f);
        legTimer = 0;
        hookThings.HookALeg(pos,false);
    }

    void CastSpell(int spell,Vector3 pos,Quaternion rot,float spd)
    {
        foreach(FloatingOrb f in FloatingOrbs)
        {
            f.EmitToggle(false);
        }

        switch (spell)
        {
            case 0:
                 // Spawned one unit up, pushed 19 forward and 10 up as velocity changes regardless
                 // of mass, spun about its forward axis, and removed after 6 seconds.
                 GameObject fb = Instantiate(Fireball, pos + Vector3.up, rot);
                 Rigidbody frb = fb.GetComponent<Rigidbody>();
                 frb.AddForce(frb.transform.forward * (19), ForceMode.VelocityChange);
                 frb.AddTorque(frb.transform.forward * 15, ForceMode.VelocityChange);
                 frb.AddForce(Vector3.up * 10, ForceMode.VelocityChange);
                 Destroy(fb, 6);
                 break;
            case 1:
                 GameObject grassfx = Instantiate(GrassHealFX, pos, rot);
                 Destroy(grassfx, 0.8f);
                 // Every collider on FlammableLayer within 5 units is reset if it has a Flammable and,
                 // if it has Health, healed by 0.5.
                 Collider[] coll = Physics.OverlapSphere(pos, 5, FlammableLayer);
                 for (int i = 0; i < coll.Length; i++)
                 {
                     Flammable fl = coll[i].GetComponent<Flammable>();
                     if (fl != null)
                         fl.Reset();
                     Health h = coll[i].GetComponent<Health>();
                     if (h != null)
                     {
                         h.RecieveHealing(0.5f);
                     }
                 }
                 break;
            case 2:
                 GameObject w = Instantiate(WaterSphere, pos, rot);
                 Destroy(w, 5);
                 break;
        }
        // Releases the leg hooked at the cast position in RPCReadySpell.
        hookThings.UnHookLegs();
    }

    void OnDestroy()
    {
        // Orb objects go away together with this component.
        foreach (FloatingOrb f in FloatingOrbs)
        {
            Destroy(f.gameObject);
        }
    }


    // SWORDS

    public GameObject[] Swords;

    float[] swordCharge;

    void SwordInput()
    {
        bool fire = rewiredPlayer.GetButton("Fire");
        bool grass = rewiredPlayer.GetButton("Grass");
        bool water = rewiredPlayer.GetButton("Water");

        // Holding Water turns botTest off, as pressing it does in SpellInput.
        if(water)GameControl.control.botTest = false;

        // With botTest on, slot 0 climbs to 1 and is reset on the following call, cycling about
        // once a second.
        if(GameControl.control.botTest)
        {
            if (swordCharge[0] < 1)
                SwordCharge(true, 0);
            else SwordCharge(false, 0);
        }
        else
        {
            SwordCharge(fire, 0);
            SwordCharge(grass, 1);
            SwordCharge(water, 2);
        }
    }

    float swordRotSpeed;

    void SwordCharge(bool press,int i)
    {
        if (press)
        {
            // Holding accumulates frame time and any release resets it, so the value is the
            // seconds of the current continuous hold.
            swordCharge[i] += Time.deltaTime;
        }
        else
        {
            swordCharge[i] = 0;
        }
    }


}
