/*
 * Drives a chase camera rig toward a point just behind Target on each physics step. While airborne
 * it aims ahead of the car along its clamped velocity, and while grounded it aims along the car's
 * forward. Position and rotation ease in with exponential smoothing. The main camera's local pose
 * is eased back toward the values captured in Start, so any offset applied to it elsewhere settles
 * out.
 */
using UnityEngine;

public class CarCamera : MonoBehaviour
{

    //PUBLIC
    public float MoveSpeed = 4f;
    public float RotSpeed = 4f;
    public bool NoVelo;
    public Transform Target;

    //PRIVATE

    private Rigidbody rb;
    private Racecar racecar;

    //BOOST
    public float MoveSpeedBoost;


    // LOCAL POS
    private Vector3 localPos;
    private Quaternion localRot;


    private void Start() {
        rb = Target.GetComponent<Rigidbody>();
        racecar = Target.GetComponent<Racecar>();
        localPos = Camera.main.transform.localPosition;
        localRot = Camera.main.transform.localRotation;
    }

    private void FixedUpdate() {

        if (Target == null) {
            return;
        }

        // The follow point sits one unit behind the target.
        Vector3 pos_target = Target.position - (Target.forward * 1f); 
        // Caps the velocity lead at 20 units, so fast flight can't push the aim point far ahead.
        Vector3 vel_target = Vector3.ClampMagnitude(rb.velocity, 20f);
        Vector3 dir_target = (Target.position + (Target.forward * 2f) + vel_target) - transform.position; 

        float ms = MoveSpeed;

        Vector3 up = Vector3.up;

        //IF GROUNDED WE KEEP AS IS, AND POINT THE ROTATION TOWARDS FORWARD INSTEAD
        if (racecar.Grounded || NoVelo) {
            dir_target = (Target.position + (Target.forward * 20f)) - transform.position;
            if (rb.isKinematic) {
                // While the body is kinematic, a stored nonzero VeloMemory replaces the look
                // direction.
                if (racecar.VeloMemory != Vector3.zero) {
                    dir_target = racecar.VeloMemory;
                }
            }
        }
        else {
            ms = MoveSpeed * 0.95f;
        }

        //BOOST
        MoveSpeedBoost -= Time.deltaTime * 2f;
        if (MoveSpeedBoost > 0f) {
            ms += MoveSpeedBoost;
        }

        //FLATTEN THE VERTICAL LOOK DIRECTION
        dir_target.y *= 0.7f;

        //CLAMP
        if (Vector3.Angle(dir_target, Vector3.up) < 20f) {
            dir_target = Target.forward - (Target.up * 0.5f);
        }


        Quaternion rot_target = Quaternion.LookRotation(dir_target, up);

        if (pos_target.y < -27f) {
            pos_target.y = -27f;
        }


        // 1 - exp(-k·dt) gives an ease that doesn't depend on frame rate; with ms 4 and a 0.02 s
        // step, about 7.7% of the remaining gap is closed.
        transform.position = Vector3.Lerp(transform.position, pos_target, 1f - Mathf.Exp(-ms * Time.deltaTime));
        transform.rotation = Quaternion.Slerp(transform.rotation, rot_target, 1f - Mathf.Exp(-RotSpeed * Time.deltaTime));

        //LOCAL POS
        float step = 1f - Mathf.Exp(-2f * Time.deltaTime);
        Camera.main.transform.localPosition = Vector3.Lerp(Camera.main.transform.localPosition, localPos, step);
        Camera.main.transform.localRotation = Quaternion.Lerp(Camera.main.transform.localRotation, localRot, step);
    }
}
