/*
 * Tracks a player's hit points, regenerates them, draws a health bar that faces the camera, and
 * handles death and respawn across the network through Photon RPCs. The copy with Local set counts
 * down the respawn timer while dead, kills itself below a set depth and sends its health to the
 * others every 3 seconds. On other copies, hits from the local shooter are batched for 0.05 s and
 * then sent to the owner through RPCRecieveDamage, which applies them through LocalHealth. Death
 * and respawn run locally and are sent to the others, so every copy switches the bodies in
 * RbsToDisable together. Respawn needs RbsToDisable to hold at least four bodies.
 */
using Photon.Pun;
using pelberia;
using UnityEngine;
using UnityEngine.UI;

public class DemonHealth : MonoBehaviour
{
    public GameObject DeadFx;
    public GameObject RPCHitFX;
    public GameObject BurnFX;
    private float hitPoints;
    public float MaxHitPoins = 10;
    public bool Dead;
    public bool Local = true;
    public GoodVibrations GoodVibrations;
    public Transform HealthBar;
    public PhotonView PV;
    public Rigidbody [] RbsToDisable;
    private float deadTimer;
    public FlagHolder LocalHolder;
    public OnlineDummy LocalDummy;
    public OnlineDummy ParentDummy;
    public DemonHealth LocalHealth;
    private float extraDamageTimer;
    private float extraDamageAmount = 0;
    private string extraDamageName;
    private float syncTimer;
    public bool AutoRespawn = true;

    private void Start()
    {
        hitPoints = MaxHitPoins;
    }

    private void Update(){

        ExtraDamageThings();
        // The ratio is taken before this frame's regeneration and kept at 0.01 or more, so the bar
        // never collapses; for example, -3 of 10 points gives -0.3, which is drawn as 0.01.
        float barAmount = hitPoints / MaxHitPoins;
        if (barAmount < 0.01f){barAmount = 0.01f;}
        if(hitPoints < MaxHitPoins){
            // Regenerates 0.5 points per second whether or not the player is dead.
            hitPoints += Time.deltaTime * 0.5f;
        }
        // Copies the camera's rotation so the bar stays flat to the view.
        HealthBar.rotation = Camera.main.transform.rotation;
        HealthBar.localScale = new Vector3(barAmount, 1, 1);

        if(Local){
            if(Dead){
                deadTimer += Time.deltaTime;
                // After 6 seconds dead, a zero position makes Respawn pick a random spawn; with
                // AutoRespawn off, EarningsMenu.ReEnterBattle does the respawn.
                if(deadTimer > 6 && AutoRespawn){
                    deadTimer = 0;
                    Respawn(Vector3.zero, Quaternion.identity);
                }
                
            }
            else{
                // Falling below y = -150 deals 100 damage with no shooter dummy, which kills
                // whenever hit points are 100 or less.
                float depth = RbsToDisable[0].transform.position.y;
                if (depth < -150){
                    RecieveDamage (100, "self", null, false);
                }

                syncTimer += Time.deltaTime;
                if(syncTimer > 3){
                    syncTimer = 0;
                    if(Photon.Pun.PhotonNetwork.InRoom){
                        // The owner's value overwrites the others' copies through RPCSyncHealth,
                        // which corrects any drift from regeneration or display-only hits.
                        PV.RPC("RPCSyncHealth", RpcTarget.Others, hitPoints);
                    }
                }
            }
        }
    }

    public void RecieveDamage(float amt, string shooterName, OnlineDummy shooterDummy, bool LocalShot){
        
           
        
        // Rumble fires even while dead; damage and death logic run only while alive.
        float vibAmt = amt;
        if(GoodVibrations != null){
            GoodVibrations.ShortVib(vibAmt);
        }
        if(!Dead){
            hitPoints -= amt;
            if(!Local){
                if(LocalShot){
                    // Each hit resets the 0.05 s window, so hits close together merge into one
                    // RPC; for example, 2 then 3 damage sends a single 5 under the last shooter's
                    // name.
                    extraDamageTimer = 0.05f;
                    extraDamageAmount += amt;
                    extraDamageName = shooterName;
                    Online.Things.HitTimer = 0.3f;
                }
            }
            
            // Only the owning copy decides death; on other copies the subtraction only changes the
            // bar.
            if(hitPoints <= 0 && Local){
                CarriageCamera localCam = Camera.main.GetComponentInParent<CarriageCamera>();
                // Killer is cleared first and set again only when another player made the kill.
                localCam.Killer = null;
                if(Photon.Pun.PhotonNetwork.InRoom){
                    PV.RPC("RPCDied", RpcTarget.Others);
                }
                // The others get RPCDied first, then this copy runs it directly.
                RPCDied();
                if(shooterDummy != null){
                    
                    // When the shooter is the local dummy, the death is self-inflicted and costs
                    // that dummy a point instead of crediting a kill.
                    if(shooterDummy != LocalDummy){
                        if(Online.Things != null){Online.Things.OnlineChat("«« " + shooterName + " rekt " + GameControl.control.playerName + " »»");}
                        shooterDummy.KilledSomeone(RbsToDisable[0].transform.position, shooterName);
                        localCam.Killer = shooterDummy.Carriage;
                    }
                    else{
                        if(Online.Things != null){Online.Things.OnlineChat("«« rip in pieces " + GameControl.control.playerName + " »»");}
                        shooterDummy.Score-=1;
                    }
                    
                }
                if(LocalDummy != null){
                    // A shooter named "LIGHT" also costs the local dummy a point.
                    if(shooterName == "LIGHT"){
                        LocalDummy.Score -= 1;
                    }
                    // Every death with a local dummy resets its streak and syncs the score.
                    LocalDummy.Streak = 0;
                    LocalDummy.SyncScore(false);
                }

            }
        }
        
    }

    public void FullHeal(){
        // Resetting the timer delays the next health broadcast by a full 3 seconds.
        syncTimer = 0;
        hitPoints = MaxHitPoins;
    }

    private void ExtraDamageThings(){
        // The timer keeps counting below zero, so a single hit flushes on the next frame once the
        // window ends; the batch is cleared even outside a room.
        extraDamageTimer -= Time.deltaTime;
        if(extraDamageAmount != 0 && extraDamageTimer < 0){
            if(Photon.Pun.PhotonNetwork.InRoom){
                PV.RPC("RPCRecieveDamage", RpcTarget.Others, extraDamageAmount, extraDamageName);
            }
            extraDamageAmount = 0;
        }
        
    }

    public void BurnEffect(Vector3 pos, Quaternion rot){
        Destroy(Instantiate(BurnFX, pos, rot), 2);
    }

    [PunRPC]
    void RPCRecieveDamage(float amt, string shooterName){
        // Only the owner applies remote damage, and hits on a dead player are ignored.
        if(!PV.IsMine || Dead){return;}
        OnlineDummy shooterDummy = null;
        
        // Finds the shooter by matching Photon nicknames against shooterName; the last match wins,
        // and with no match there is no kill credit.
        foreach(OnlineDummy thisDummy in GameObject.FindWithTag("Dummies").GetComponentsInChildren<OnlineDummy>()){
            if(thisDummy.PV.Owner.NickName == shooterName){shooterDummy = thisDummy;}
        }
        // LocalShot is false, so the hit is not batched and sent again.
        LocalHealth.RecieveDamage (amt, shooterName, shooterDummy, false);
        Vector3 hitFXPos = RbsToDisable[1].transform.position;
        Quaternion hitFXrot = RbsToDisable[1].transform.rotation;
        Destroy(Instantiate(RPCHitFX, hitFXPos, hitFXrot), 2);
    }

    [PunRPC]
    void RPCDied(){
        Dead = true;
        // vel ends up as the velocity of the last body in the array, and the debris uses it for
        // both linear and angular velocity.
        Vector3 vel = Vector3.zero;
        foreach (Rigidbody rb in RbsToDisable){
            vel = rb.velocity;
            rb.isKinematic = true;
            rb.gameObject.SetActive(false);
        }
        GameObject deadFx = Instantiate(DeadFx, RbsToDisable[0].transform.position, RbsToDisable[0].transform.rotation);
        
        Rigidbody [] FxRbs = deadFx.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody fxRb in FxRbs){
            fxRb.velocity = vel;
            fxRb.angularVelocity = vel;
        }
        Destroy(deadFx, 30);
        // A dying holder drops the flag, and the dummy leaves the round.
        if(LocalHolder != null && LocalHolder.Holding){
            LocalHolder.DroppedFlag();
        }
        if(LocalDummy != null){
            LocalDummy.ChangeActiveInRound(false);
        }
    }

    public void Respawn(Vector3 pos, Quaternion rot){
        // A zero position means "choose a spawn point", so the world origin can't be asked for
        // directly.
        if (pos == Vector3.zero){
            // Picks a random point on a ring of radius 300 at height 120.
            Vector2 ranSpawnCircle = Random.insideUnitCircle.normalized * 300;

            pos = new Vector3 (ranSpawnCircle.x, 120, ranSpawnCircle.y);
            Vector3 dirToCenter = Vector3.zero - pos;
            Vector3 flatDirToCenter = Vector3.Cross(-dirToCenter, Vector3.up);

            // Faces halfway between the centre and the ring's tangent; at (300,120,0) this gives
            // the direction (-150,-60,150), inward, sideways and slightly down.
            rot = Quaternion.LookRotation((dirToCenter + flatDirToCenter) * 0.5f, Vector3.up);
        }
        
        if(Photon.Pun.PhotonNetwork.InRoom){
            PV.RPC("RPCRespawn", RpcTarget.Others, pos, rot);
        }
        
        // The others get RPCRespawn first, then it is applied here.
        RPCRespawn(pos, rot);
    }

    [PunRPC]
    void RPCRespawn(Vector3 pos, Quaternion rot){

        
        hitPoints = MaxHitPoins;
        
        Dead=false;
        Vector3 spawnForceDir = new Vector3(0, 0.1f, -0.5f);
        TeamBalance musselman = GameObject.FindWithTag("Control").GetComponentInChildren<TeamBalance>();
        if(LocalHolder != null && musselman != null){
            if(LocalHolder.Team.Blue){
                spawnForceDir = musselman.BlueSpawn.position * 4000;
            }
            else{
                spawnForceDir = musselman.RedSpawn.position * 4000;
            }
        }
        // The head is placed first so its forward matches rot, then bodies 1 to 3 are lined up
        // 2.8, 5.8 and 10.8 units behind it.
        RbsToDisable[0].transform.position = pos;
        RbsToDisable[0].transform.rotation = rot;
        RbsToDisable[1].transform.position = pos - (RbsToDisable[0].transform.forward * 2.8f);
        RbsToDisable[1].transform.rotation = rot;
        RbsToDisable[2].transform.position = pos - (RbsToDisable[0].transform.forward * 5.8f);
        RbsToDisable[2].transform.rotation = rot;
        RbsToDisable[3].transform.position = pos - (RbsToDisable[0].transform.forward * 10.8f);
        RbsToDisable[3].transform.rotation = rot;

        if(ParentDummy != null){
            ParentDummy.transform.position = pos;
            ParentDummy.transform.rotation = rot;
            // The parent dummy takes the same pose with its motion cleared.
            ParentDummy.MyRb.velocity = Vector3.zero;
            ParentDummy.MyRb.angularVelocity = Vector3.zero;
        }

        foreach (Rigidbody rb in RbsToDisable){
            rb.isKinematic = false;
            rb.gameObject.SetActive(true);
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            
            // Each body is re-enabled with its motion zeroed, then launched with an impulse of
            // 4000 along its own forward.
            rb.AddForce(rb.transform.forward * 4000, ForceMode.Impulse);
        }
    }

    [PunRPC]
    void RPCSyncHealth(float hp){
        // Overwrites the local value outright, with no range check.
        hitPoints = hp;
    }
}
