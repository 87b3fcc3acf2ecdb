/*
 * Fires cannon balls from player input or from BotShot, and replays shots across the network. When
 * in a Photon room with a photonView, CannonShot sends the shot and its start time to other
 * clients. It then runs the same RPC locally, so each copy spawns its ball through RPCCannonShot.
 * That method applies recoil, then moves the ball forward by the time elapsed since firing, so
 * remote copies roughly line up with the shooter's.
 */
using UnityEngine;
using Rewired;
using pelberia;
using static pelberia.Online;
using Photon.Pun;

public class CarriageCannon : MonoBehaviour
{

    public LayerMask CannonLayer;
    public float Firepower = 10f;
    public Rigidbody Rb;
    public CannonBall Ball;
    public GameObject ShootFx;
    public PhotonView photonView;

    private Player rewiredPlayer;
    public bool Aiming, Active = true;
    public GameObject AimLine;
    public Transform CannonEnd;
    public Transform Cannon;
    float fireTimer;

    public Transform[] SelfCollies;

    public OnlineDummy Dummy;

    public GameObject[] Recharge;

    private void Awake()
    {
        rewiredPlayer = ReInput.players.GetPlayer(0);
        AimLine.SetActive(false);
        foreach(GameObject rec in Recharge)
        {
            rec.SetActive(false);
        }
    }

    private void Update()
    {
        Vector3 cagPos = new Vector3(0f, 1f, -1f);
        if(Aiming)
        {
            cagPos = new Vector3(0f, 1.5f, -1f);
        }
        // The barrel eases toward its rest or aim offset even when Active is false, so the kick
        // from a shot still settles.
        Cannon.localPosition = Vector3.Lerp(Cannon.localPosition, cagPos, Time.deltaTime * 6f);

        if (!Active)
            return;

        if (rewiredPlayer.GetButtonDown("Aim"))
        {
            Aiming = !Aiming;
        }
        AimLine.SetActive(Aiming);
        transform.rotation = Camera.main.transform.rotation;

        float streak = 0f;
        if(Dummy!=null)
        {
            streak = Dummy.Streak;
        }
        if(streak>5f)
        {
            streak = 5f;
        }

        // Dummy.Streak is capped at 5, so reload speed ranges from 1x to 1.5x; at streak 5 the
        // one-second timer empties in about 0.67 seconds.
        fireTimer -= (1f + (streak * 0.1f)) * Time.deltaTime;
        if (rewiredPlayer.GetButton("Fire") && fireTimer < 0f)
        {
            fireTimer = 1f;
            Aiming = false;

            Vector3 velo = Rb.velocity + transform.forward * Firepower;

            CannonShot(CannonEnd.position, velo);

            foreach (GameObject rec in Recharge)
            {
                rec.SetActive(false);
            }
        }
        // Segments light as the timer falls below 0.75, 0.5, 0.25 and 0, so Recharge needs four
        // entries.
        if(fireTimer<0.75f)
        {
            Recharge[0].SetActive(true);
        }
        if (fireTimer < 0.5f)
        {
            Recharge[1].SetActive(true);
        }
        if (fireTimer < 0.25f)
        {
            Recharge[2].SetActive(true);
        }
        if (fireTimer < 0f)
        {
            Recharge[3].SetActive(true);
        }
    }

    public void BotShot()
    {
        // Skips input and aims slightly above forward, but shares fireTimer and its reload with
        // the player path.
        if (fireTimer > 0f)
            return;

        fireTimer = 1f;
        Vector3 ShootDir =transform.forward+(Vector3.up*0.1f);
        Vector3 velo = Rb.velocity + ((ShootDir) * Firepower);

        CannonShot(CannonEnd.position, velo);
    }

    public void CannonShot(Vector3 pos, Vector3 velo)
    {
        string shooterName = GameControl.control.playerName;

        if (PhotonNetwork.InRoom && photonView != null)
        {
            photonView.RPC("RPCCannonShot", RpcTarget.Others, pos,velo,Things.CurrentTime,shooterName,false);
        }
        RPCCannonShot(pos, velo, Things.CurrentTime, shooterName,true);
    }
    [PunRPC]
    void RPCCannonShot(Vector3 pos, Vector3 velo,float st,string shooterName,bool local)
    {
        Cannon.localPosition= new Vector3(0f, 1.5f, -1f);
        CannonBall ba = Instantiate(Ball);
        ba.ShooterName = shooterName;
        ba.DontExplodeOnThese = SelfCollies;
        ba.ShooterDummy = Dummy;
        ba.LocalShot = local;
        Quaternion rotation = Quaternion.LookRotation(velo, Vector3.up);
        transform.rotation = rotation;
        // The recoil impulse pushes the body back along the shot direction by Firepower times the
        // ball's mass, applied at the muzzle position.
        Rb.AddForceAtPosition(-transform.forward*(Firepower*ba.Mass), pos,ForceMode.Impulse);
        float extra = Things.CurrentTime - st;
        // If st is later than the current time, the gap is clamped to zero so no backward
        // correction is applied.
        if(extra < 0)
        {
            extra = 0f;
        }
        // Drift uses the velocity from before gravity is added. Example: a message 0.1 s late with
        // velocity (0,0,20) places the ball 2 units ahead and, with default gravity, lowers its
        // vertical speed by about 0.98.
        Vector3 drift = velo * (extra);
        velo += Physics.gravity * (extra);
        velo *= 1f - ba.Drag * extra * Time.fixedDeltaTime;
        ba.transform.position = pos;
        ba.Velocity = velo;
        ba.AdjustShellPosition(pos + drift);
        Destroy(Instantiate(ShootFx,pos,rotation),2f);
    }
}
