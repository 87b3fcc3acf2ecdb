/*
 * Reacts to a straw hit in one of two ways. Normally it bursts the dummy into its loose
 * rigidbodies; when ConnectStraw is set, it starts the duel and clears the camera lock-on.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using pelberia;
using boatbuds;

public class Strawdummy : MonoBehaviour
{
    public bool ConnectStraw;
    public ConnectThings Connect;
    public DuelThings Duel;
    public void StrawHit(Vector3 dir) {
        if (!ConnectStraw) {
            Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>();
            foreach (var item in rigidbodies) {
                // Unparenting first keeps the parts alive when the root object is destroyed below.
                item.transform.parent = null;
                item.isKinematic = false;
                // Each part gets the same push along the hit direction, an upward push and spin on
                // three axes.
                item.AddForce(dir * 600f, ForceMode.Impulse);
                item.AddForce(Vector3.up * 300f, ForceMode.Impulse);
                item.AddTorque(dir * 1000f, ForceMode.Impulse);
                item.AddTorque(Vector3.up * 1000f, ForceMode.Impulse);
                item.AddTorque(Vector3.right * 1000f, ForceMode.Impulse);
            }
            Destroy(gameObject);
        }
        else {
            Duel.StartDuelThings(true);
            Camera.main.transform.GetComponentInParent<BudCamera>().LockOnTarget = null;
        }
    }   
}
