/*
 * Each frame this copies a target's rotation and its position, which can be smoothed or keep this
 * object's own height.
 */
using UnityEngine;

public class FollowPosRot : MonoBehaviour
{
    public Transform Target;
    public bool Pos = true, Rot = true;
    public bool Lerp;
    public float LerpSpeed;

    public bool NotY;

    // Update is called once per frame
    void Update()
    {
        if (Target == null) return;

        if (Pos)
        {
            Vector3 TargetPos = Target.position;
            if (NotY)
                TargetPos.y = transform.position.y;

            if (!Lerp)
            {
                transform.position = TargetPos;
            }
            else
            {
                // The factor is frame-rate independent: a LerpSpeed of 10 at 0.016 s closes about
                // 0.15 of the gap.
                transform.position = Vector3.Lerp(transform.position, TargetPos, 1f - Mathf.Exp(- LerpSpeed * Time.deltaTime));
            }
        }

        // Rotation is copied directly even when Lerp is on.
        if (Rot)
            transform.rotation = Target.rotation;
    }


}
