/*
 * Steers the lead body from Rewired player 0's axes. Each physics step checks for ground, then
 * applies control while Active is set. After 10 seconds without forward input it drives itself:
 * full throttle, a cannon bot shot each step and a new random turn every 1.5 s. On the ground
 * speed is damped and capped at SpeedLimit, while in the air drive and turn drop to 5%.
 */
using UnityEngine;
using Rewired;

public class LeadingHorse : MonoBehaviour
{
    private Player rewiredPlayer;
    public LayerMask Layer;
    private bool grounded;
    public float SpeedLimit;
    public float Speed;
    public float RotSpeed;
    public Rigidbody Rb;
    public Rigidbody [] FollowRbs;
    public bool Active = true;
    private float botTimer;
    private float botTurn;
    private float tippTimer;
    public Collider [] DisableThese;
    public CarriageCannon Cannon;

    private void Awake(){
        rewiredPlayer = ReInput.players.GetPlayer(0);
    }


    void Start(){
        // Colliders in DisableThese are switched on only for an active horse.
        if(Active){
            foreach (Collider coll in DisableThese){
                coll.enabled = true;
            }
        }
    }

    void FixedUpdate()
    {
        GroundCheck();
        if(!Active){return;}
        HorseControl();
    }

    private void GroundCheck(){
        if(Physics.Raycast(transform.position + (transform.up * 0.5f), -transform.up, 1.5f, Layer)){
            grounded = true;
        }
        else{
            grounded = false;
        }
        // Tilting more than 80° from upright counts as airborne even when the ray hits.
        if (Vector3.Angle(-transform.up, Vector3.down) > 80){grounded = false;}
    }
    private void HorseControl(){

        
        float MoveX = rewiredPlayer.GetAxis("Horizontal");
            float MoveZ = rewiredPlayer.GetAxis("Vertical");
            bool moveMode = rewiredPlayer.GetButton("Lean");

            if(MoveZ == 0){
                botTimer += Time.deltaTime;
            }
            else{botTimer = 0;}
            // The timer loops between 10 and 11.5, so bot turns change every 1.5 s; botTurn starts
            // at 0, so the first run goes straight.
            if(botTimer > 10){
                Cannon.BotShot();
                MoveZ = 1;
                MoveX = botTurn;
            }
            if(botTimer > 11.5f){
                botTimer = 10;
                botTurn = Random.Range(-1.5f, 1.5f);
            }



            float _Speed = Speed;
            float _RotSpeed = RotSpeed;
            // Roll help shrinks with speed: speed 10 gives 0.05 + 0.2 = 0.25, and speeds under
            // about 4.6 are capped at 1, as is a speed of zero.
            float airAdjust = 0.05f + (20 / Rb.velocity.sqrMagnitude);
            if(airAdjust > 1){airAdjust = 1;}

            
            //do it when on ground
            if(grounded){
                Rb.velocity *= 0.99f;
                Rb.velocity = Vector3.ClampMagnitude(Rb.velocity, SpeedLimit);
                Rb.angularVelocity *= 0.3f;
                // On the ground the roll term is reversed and cut to a tenth; for example, 0.25
                // becomes -0.025.
                airAdjust = -airAdjust * 0.1f;;

            }    
            //otherwise
            else{
                _Speed *= 0.05f;
                _RotSpeed *= 0.05f;
                Rb.angularVelocity *= 0.75f;
                
            }

            // Below speed 2, the Lean button has no effect.
            if(Rb.velocity.magnitude < 2){
                moveMode = false;
            }
            // Reverse is limited to a tenth of full forward input.
            MoveZ = Mathf.Clamp(MoveZ, -0.1f, 1);
            Rb.AddForce(transform.forward * _Speed * MoveZ, ForceMode.Impulse);
            if(moveMode){
                MoveX *= 2.25f;
            }
            Rb.AddTorque(transform.up * _RotSpeed * MoveX, ForceMode.Impulse);
            // The roll torque uses the full RotSpeed, not the airborne-reduced value.
            Rb.AddTorque(transform.forward * RotSpeed * MoveX * airAdjust, ForceMode.Impulse);
    }
}
