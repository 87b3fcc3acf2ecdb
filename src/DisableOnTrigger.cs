/*
 * Hides the DisableThis object while the locally controlled witch is inside this trigger and shows
 * it again when that witch leaves; it is forced visible at start.
 */
using UnityEngine;

public class DisableOnTrigger : MonoBehaviour
{
    public GameObject DisableThis;

    private void Start()
    {
        DisableThis.SetActive(true);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("BulletHit"))
        {
            if (other.GetComponent<WitchMovement>().PlayerControl)
                DisableThis.SetActive(false);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("BulletHit"))
        {
            if (other.GetComponent<WitchMovement>().PlayerControl)
                DisableThis.SetActive(true);
        }
    }
}
