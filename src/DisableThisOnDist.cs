/*
 * Switches a part of the level on and off by its distance from the main camera's parent. Beyond
 * MaxDist it disables DisableThis and the boss and resets the sinking island. On coming back in
 * range it enables them, restores the boss's health and resets the island again.
 * DisableThis.activeSelf records which side the camera was on, so each change happens once per
 * crossing.
 */
using UnityEngine;

public class DisableThisOnDist : MonoBehaviour
{
    private Transform cameraDad;
    public GameObject DisableThis;
    public GameObject Boss;
    public IslandSink ISink;
    public float MaxDist = 100f;

    private void Start()
    {
        this.cameraDad = Camera.main.transform.parent;
    }

    private void Update()
    {
        if (Vector3.Distance(this.cameraDad.position, base.transform.position) > this.MaxDist)
        {
            if (!this.DisableThis.activeSelf)
            {
                return;
            }
            this.DisableThis.SetActive(false);
            if (this.Boss != null)
            {
                this.Boss.SetActive(false);
            }
            if (this.ISink != null)
            {
                this.ISink.Reset();
                return;
            }
        }
        else
        {
            if (this.DisableThis.activeSelf)
            {
                return;
            }
            this.DisableThis.SetActive(true);
            if (this.Boss != null)
            {
                this.Boss.SetActive(true);
                // Coming back in range gives the boss a fresh start through BossHealth.Reset.
                BossHealth bossHealth = this.Boss.GetComponentInChildren<BossHealth>();
                if (bossHealth != null)
                {
                    bossHealth.Reset();
                }
            }
            if (this.ISink != null)
            {
                this.ISink.Reset();
            }
        }
    }

    public void BossDisable()
    {
        // Only the boss is hidden; DisableThis stays active, so the boss stays hidden until the
        // camera leaves range and comes back.
        if (this.Boss != null)
        {
            this.Boss.SetActive(false);
        }
    }
}
