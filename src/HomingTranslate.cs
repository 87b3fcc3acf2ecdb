/*
 * Flies this object toward Target with a speed that rises by 10 units per second every second and
 * a turn rate that rises by one radian per second every second, and destroys it once it comes
 * within 4 units.
 */
using UnityEngine;

public class HomingTranslate : MonoBehaviour
{
    public Transform Target;
    public float Speed;
    public float Turn;

    // Update is called once per frame
    void Update()
    {
        if (Target == null) {
            return;
        }
        Speed += Time.deltaTime * 10f;
        Turn += Time.deltaTime;
        Vector3 targetDir = Target.transform.position - transform.position;
        // Turn times dt is the largest angle, in radians, that the heading may rotate this frame.
        Vector3 newDir = Vector3.RotateTowards(transform.forward, targetDir, Turn * Time.deltaTime, 0.0f);
        transform.rotation = Quaternion.LookRotation(newDir);
        transform.Translate(transform.forward * Speed * Time.deltaTime ,Space.World);
        if (Vector3.Distance(transform.position, Target.transform.position) < 4f) {
            Destroy(gameObject);
        }

    }
}
