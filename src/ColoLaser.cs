/*
 * Sweeping boss laser: StartLaser points it straight down with its up axis toward a target, and
 * after the wait it turns about its local X at RotSpeed degrees per second. Its Z scale eases open
 * while it is active and starts closing at 2.5 s. At 2.9 s, or when a boss dies, StopLaser ends
 * it.
 */
using UnityEngine;
using UnityEngine.Events;

public class ColoLaser : MonoBehaviour
{
    private float waitTime;
    private float laserTime;
    public bool Lasering;
    public float RotSpeed;
    private Quaternion startRot;

    private void Start()
    {
        // The resting rotation that StopLaser restores.
        this.startRot = base.transform.rotation;
    }

    private void Update()
    {
        this.LaserThings();
        if (GameControl.control.bossJustDied > 0f)
        {
            this.StopLaser();
        }
    }

    private void LaserThings()
    {
        // The laser starts closing 0.4 s before it stops, so the beam fades before the reset snaps
        // its rotation back.
        if (this.laserTime > 2.5f || !this.Lasering)
        {
            Vector3 closedScale = new Vector3(1f, 1f, 0f);
            base.transform.localScale = Vector3.Lerp(base.transform.localScale, closedScale, Time.deltaTime * 10f);
        }
        else
        {
            base.transform.localScale = Vector3.Lerp(base.transform.localScale, Vector3.one, Time.deltaTime * 10f);
        }
        if (!this.Lasering)
        {
            return;
        }
        this.waitTime -= Time.deltaTime;
        if (this.waitTime > 0f)
        {
            return;
        }
        this.laserTime += Time.deltaTime;
        Vector3 sweep = new Vector3(-this.RotSpeed, 0f, 0f);
        base.transform.Rotate(sweep * Time.deltaTime, Space.Self);
        if (this.laserTime > 2.9f)
        {
            this.StopLaser();
        }
    }

    public void StartLaser(Vector3 dir, float wt)
    {
        if (this.Lasering)
        {
            return;
        }
        // Forward points down and up points along dir, so turning about local X sweeps the beam in
        // the plane that holds the downward direction and dir.
        base.transform.rotation = Quaternion.LookRotation(Vector3.down, dir);
        this.Lasering = true;
        this.waitTime = wt;
        this.laserTime = 0f;
    }

    private void StopLaser()
    {
        // Stopping closes it (Z scale 0) and turns it back to the start rotation.
        base.transform.localScale = new Vector3(1f, 1f, 0f);
        this.Lasering = false;
        base.transform.rotation = this.startRot;
    }
}
