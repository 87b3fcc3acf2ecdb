/*
 * When a BulletHit-tagged collider enters, marks its Buoyancy as in water and gives it this
 * trigger's height as the surface; the flag is cleared when it leaves. Such colliders must carry a
 * Buoyancy component.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using boatbuds;

public class WaterTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.CompareTag("BulletHit")) {
            Buoyancy b = other.GetComponent<Buoyancy>();
            b.Watering = true;
            b.SurfaceY = transform.position.y;
        }
    }
    private void OnTriggerExit(Collider other) {
        if (other.gameObject.CompareTag("BulletHit")) {
            Buoyancy b = other.GetComponent<Buoyancy>();
            b.Watering = false;
        }
    }
}
