/*
 * Moves and turns a camera rig using input from Rewired player 0. While LocalHealth is alive,
 * PlayerControl blends between a far follow pose and a close aim pose when Cannon.Aiming changes.
 * It also applies stick input and turns toward ThisRotation's heading or toward a lock-on target.
 * After death, the rig drifts toward Killer instead. rSpeed is the shared catch-up rate for these
 * turns: input and mode changes reset it, and it then recovers toward RotSpeed.
 */
using UnityEngine;
using Rewired;

public class CarriageCamera : MonoBehaviour
{
    public LayerMask LockOnLayer;
    private Player rewiredPlayer;

    public Transform ThisPosition, ThisRotation, Offset;
    public float PosSpeed=8f, RotSpeed=2f;
    float rSpeed;

    public CarriageCannon Cannon;
    public DemonHealth LocalHealth;
    public Transform Killer;
    bool aiming;
    float yLerp;

    public Transform LockOnTarget, DontLockOnToThis;
    public GameObject LockOnMarker;

    private void Awake()
    {
        rewiredPlayer = ReInput.players.GetPlayer(0);
        LockOnMarker.transform.parent = transform.parent;
    }
    private void Update()
    {
        if (!LocalHealth.Dead)
        {
            PlayerControl();
        }
        else
        {
            if (Killer != null)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, Killer.rotation, Time.deltaTime * rSpeed * 0.25f);
                transform.position = Vector3.Lerp(transform.position, Killer.position, Time.deltaTime * PosSpeed * 0.5f);
            }
        }
    }

    void PlayerControl()
    {
        if (aiming != Cannon.Aiming)
        {
            aiming = Cannon.Aiming;
            if (!aiming)
            {
                // Leaving aim mode restarts rotation catch-up from 0.1, so the view does not snap
                // straight back to the heading.
                rSpeed = 0.1f;
            }
        }
        if (!aiming)
        {
            transform.position=Vector3.Lerp(transform.position, ThisPosition.position, Time.deltaTime*PosSpeed);
            Offset.localPosition = Vector3.Lerp(Offset.localPosition, new Vector3(0f, 6f, -13f), Time.deltaTime*8f);
            yLerp = Cannon.transform.position.y;
        }
        else
        {
            Vector3 wantedPos = Cannon.transform.position;           
            // Only the height is smoothed, at rate 12, before the position lerp, which keeps the
            // cannon's vertical bobbing out of the aiming view.
            yLerp = Mathf.Lerp(yLerp,Cannon.transform.position.y, Time.deltaTime * 12f);
            wantedPos.y = yLerp;
            transform.position = Vector3.Lerp(transform.position, wantedPos, Time.deltaTime * PosSpeed*2f);
            Offset.localPosition = Vector3.Lerp(Offset.localPosition, new Vector3(0f, 2f, -3f), Time.deltaTime * 12f);      
        }
        float h = rewiredPlayer.GetAxis("CameraHorizontal");
        float v = rewiredPlayer.GetAxis("CameraVertical");
        Vector3 eulerAngleVelocity = new Vector3(-v * 0.69f, h, 0);
        // With mouseSens 2 this gives 40 + 50 = 90 degrees per second at full axis; vertical input
        // is also scaled by 0.69.
        float camSpeed = 40f + (GameControl.control.mouseSens * 25f);
        transform.Rotate(eulerAngleVelocity * camSpeed * Time.deltaTime, Space.Self);

        // Any camera input resets rSpeed, which then climbs back toward RotSpeed.
        if(h!=0 || v != 0)
        {
            rSpeed = 0f;
        }
        rSpeed = Mathf.Lerp(rSpeed, RotSpeed, Time.deltaTime * 1f);

        if (!aiming)
        {
            Vector3 localF = ThisRotation.forward;
            // The flattened target has no pitch, so the view levels out while it turns toward the
            // heading.
            localF.y = 0;          
            Quaternion rotationTarget = Quaternion.LookRotation(localF, Vector3.up);
            transform.rotation = Quaternion.Lerp(transform.rotation, rotationTarget, Time.deltaTime*rSpeed);
        }

        if (LockOnTarget != null)
        {
            Vector3 lockOnF = LockOnTarget.position - Camera.main.transform.position;
            lockOnF.y = 0;
            Quaternion rotationTarget = Quaternion.LookRotation(lockOnF, Vector3.up);
            LockOnMarker.SetActive(true);
            LockOnMarker.transform.position = LockOnTarget.position;
            // Lock-on turns ten times faster than heading-follow but still scales with rSpeed, so
            // it pauses while the player moves the stick.
            transform.rotation = Quaternion.Lerp(transform.rotation, rotationTarget, Time.deltaTime * rSpeed*10f);
        }
        else
        {
            LockOnMarker.SetActive(false);
        }

        if (rewiredPlayer.GetButtonDown("LockOn"))
        {
            FindLockOnTarget();
        }
    }

    void FindLockOnTarget()
    {
        print("tried to lockon");
        // Pressing LockOn while a target is already set only releases that target.
        if(LockOnTarget!=null)
        {
            LockOnTarget = null;
            rSpeed = 0.1f;
            return;
        }
        RaycastHit[] hits;
        Vector3 start = Camera.main.transform.position;
        Vector3 dir = Camera.main.transform.forward;
        hits =Physics.SphereCastAll(start, 10f, dir, 500f, LockOnLayer);

        float dist = Mathf.Infinity;
        Transform tr = null;

        foreach(var hit in hits)
        {
            if(hit.transform != DontLockOnToThis)
            {
                print(hit.transform.name);
                // Candidates are ranked by distance from this rig, not from the camera. With no
                // hits, or only DontLockOnToThis, tr stays null and no target is set.
                float hitDist = Vector3.Distance(transform.position, hit.transform.position);
                if (hitDist < dist)
                {
                    dist = hitDist;
                    tr = (hit.transform);
                }
            }
        }
        LockOnTarget = tr;
    }
}
