/*
 * Boss beam that widens along X: after StartGrow's wait it grows for 3 s, then StopGrow drops its
 * target size so the scale eases back down to 0.1; a boss death also stops it.
 */
using UnityEngine;
using UnityEngine.Events;

public class ColoBeam : MonoBehaviour
{
    private float waitTime;
    private float growTime;
    public bool Growing;
    public float GrowSpeed;

    private void Update()
    {
        this.GrowThings();
        if (GameControl.control.bossJustDied > 0f)
        {
            this.StopGrow();
        }
    }

    private void GrowThings()
    {
        // Scale eases toward growTime + 0.1 at 5·dt per frame even when idle, which is why
        // stopping shrinks the beam smoothly.
        Vector3 targetScale = new Vector3(this.growTime + 0.1f, 1f, 1f);
        base.transform.localScale = Vector3.Lerp(base.transform.localScale, targetScale, Time.deltaTime * 5f);
        if (!this.Growing)
        {
            return;
        }
        this.waitTime -= Time.deltaTime;
        if (this.waitTime > 0f)
        {
            return;
        }
        this.growTime += Time.deltaTime;
        if (this.growTime > 3f)
        {
            this.StopGrow();
        }
    }

    public void StartGrow(float wt)
    {
        // A new start while the beam is growing is ignored, and a negative wait caused by network
        // delay starts growth at once.
        if (this.Growing)
        {
            return;
        }
        this.Growing = true;
        this.waitTime = wt;
        this.growTime = 0f;
    }

    public void StopGrow()
    {
        this.growTime = 0f;
        this.Growing = false;
    }
}
