using UnityEngine;

/// <summary>
/// Build-mode camera. Its position trails behind and above the target (the cursor or the selected
/// piece) and it looks at the target. RotDelay holds the turn for that long after a grid step;
/// Slow() eases the move after the cursor jumps to a new large tile, back to full speed in 1 s.
/// </summary>
public class BuildCamera : MonoBehaviour
{
    public Transform Target;
    public float RotDelay;

    private float moveSpeed = 4f;
    private float rotSpeed = 4f;
    private float slowAmount = 1f;

    public void Slow()
    {
        slowAmount = 0.2f;
    }

    // Late, so the cursor moved in Update is followed in the same frame.
    private void LateUpdate()
    {
        if (Target == null)
        {
            return;
        }

        slowAmount = Mathf.MoveTowards(slowAmount, 1f, Time.deltaTime);

        Vector3 pos_target = Target.position - (Target.forward * 15f) + (Vector3.up * 10f);
        transform.position = Vector3.Lerp(transform.position, pos_target, 1f - Mathf.Exp(-moveSpeed * slowAmount * Time.deltaTime));

        RotDelay -= Time.deltaTime;
        if (RotDelay > 0f)
        {
            return;
        }
        Quaternion rot_target = Quaternion.LookRotation(Target.position - transform.position, Vector3.up);
        transform.rotation = Quaternion.Slerp(transform.rotation, rot_target, 1f - Mathf.Exp(-rotSpeed * Time.deltaTime));
    }
}
