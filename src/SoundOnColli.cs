/*
 * Spawns short-lived hit effects at collision points, choosing light, medium or heavy by impact
 * speed. It also spawns dust at a random contact point while the object stays in contact.
 */
using UnityEngine;
using pelberia;

public class SoundOnColli : MonoBehaviour
{
    public GameObject HitFXLight;
    public GameObject HitFXMedium;
    public GameObject HitFXHeavy;
    public GameObject DustFX;
    private float timer;
    public bool StayPart = true;

    private void Start() {
    }

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;
    }

    private void OnCollisionEnter(Collision collision) {
        // A 0.1 s cooldown, restarted by any impact faster than 1, limits how often hit effects
        // spawn.
        if (timer < 0) {
            if(collision.relativeVelocity.magnitude > 1f) {
                timer = 0.1f;
                float vel = 3f;
                Vector3 hitPoint = collision.contacts[0].point;
                // Faces from this object toward the hit point, with the point's z set to zero.
                Quaternion hitRot = Quaternion.LookRotation(new Vector3(hitPoint.x, hitPoint.y, 0f) - transform.position);
                // With vel at 3, the cutoffs are 18, 9 and 3; impacts between 1 and 3 spawn
                // nothing but still restart the cooldown.
                if (collision.relativeVelocity.magnitude > 6f * vel) {
                    SpawnFX(HitFXHeavy, hitPoint, hitRot, 2.1f );
                } 
                else if (collision.relativeVelocity.magnitude > 3f * vel) {
                    SpawnFX(HitFXMedium, hitPoint, hitRot, 2.1f);
                } 
                else if (collision.relativeVelocity.magnitude > 1f * vel) {
                    SpawnFX(HitFXLight, hitPoint, hitRot, 2.1f);
                }
            }
        }
    }
    private void OnCollisionStay(Collision collision) {
        if (!StayPart) {
            return;
        }
        if (DustFX != null) {
            if(collision.relativeVelocity.magnitude > 1f) {
                // Dust has no cooldown, so it can spawn on every physics step of contact.
                int rand = Random.Range(0, collision.contacts.Length);
                Vector3 hitPoint = collision.contacts[rand].point;
                Quaternion hitRot = Quaternion.LookRotation(new Vector3(hitPoint.x, hitPoint.y, 0f) - transform.position);
                SpawnFX(DustFX, hitPoint, hitRot, 1.1f);
            }
        }
    }
    private void SpawnFX(GameObject fx, Vector3 pos, Quaternion rot, float life) {
        GameObject newFX = Instantiate(fx, pos, rot);
        Destroy(newFX, life);
    }
}
