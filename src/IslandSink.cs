/*
 * Sinks an island once StartSink is called, and can put it back. Start caches the starting pose
 * that Reset restores. Update applies a slow constant descent and tilt, plus a faster plunge
 * between 15 and 20 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class IslandSink : MonoBehaviour
{
    private void Start()
    {
        this.startPos = base.transform.position;
        this.startRot = base.transform.rotation;
    }

    private void Update()
    {
        if (!this.sinking)
        {
            return;
        }
        this.sinkingTimer += Time.deltaTime;
        // Rotate takes degrees, so in this window the roll nets -1 + 0.25 = -0.75 degrees per
        // second and the drop about 2 units per second, roughly 10 units over the five seconds.
        if (this.sinkingTimer > 15f && this.sinkingTimer < 20f)
        {
            base.transform.Translate(Vector3.down * 2f * Time.deltaTime, Space.World);
            base.transform.Rotate(Vector3.forward * -1f * Time.deltaTime, Space.Self);
        }
        base.transform.Translate(Vector3.down * 0.01f * Time.deltaTime, Space.World);
        base.transform.Rotate(Vector3.forward * 0.25f * Time.deltaTime, Space.Self);
    }

    public void StartSink()
    {
        this.sinking = true;
        this.sinkingTimer = 0f;
    }

    public void Reset()
    {
        this.sinking = false;
        base.transform.position = this.startPos;
        base.transform.rotation = this.startRot;
    }

    private Vector3 startPos;

    private Quaternion startRot;

    private bool sinking;

    private float sinkingTimer;
}
