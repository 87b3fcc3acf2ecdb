/*
 * Spins a beam about its Y axis at rotSpeed degrees per second while widening it along local X,
 * then shrinks and destroys it. At the default settings, the width grows from 1 to maxWide in
 * about 2 seconds. The beam is destroyed at once if a boss has just died.
 */
using System;
using UnityEngine;

public class SpinBeam : MonoBehaviour
{
    private void Start()
    {
        this.ResetThings();
    }

    private void Update()
    {
        if (this.wide < this.maxWide)
        {
            this.wide += Time.deltaTime * this.growSpeed;
        }
        base.transform.localScale = new Vector3(this.wide, 1f, 1f);
        base.transform.Rotate(new Vector3(0f, -1f, 0f) * Time.deltaTime * this.rotSpeed);
        if (GameControl.control.bossJustDied > 0f)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
        this.timer += Time.deltaTime;
        if (this.timer > this.lifeTime)
        {
            // Growth above still runs while the width is under maxWide, so the net shrink is twice
            // growSpeed: by default 100 per second, falling under 1 in about a second.
            this.wide -= Time.deltaTime * this.growSpeed * 3f;
            if (this.wide < 1f)
            {
                UnityEngine.Object.Destroy(base.gameObject);
            }
        }
    }

    private void ReturnToPool()
    {
        this.ResetThings();
        this.po.ReturnToPool();
    }

    /// <summary>
    /// Restores the timer, the width and the scale to their starting values.
    /// </summary>
    private void ResetThings()
    {
        this.timer = 0f;
        this.wide = 1f;
        base.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    public PooledObject po;

    public float lifeTime = 5f;

    public float maxWide = 100f;

    public float growSpeed = 50f;

    public float rotSpeed = 50f;

    private float timer;

    private float wide = 1f;
}
