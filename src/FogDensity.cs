/*
 * Thins fog with height: density is 0.0055 at y = 20, falls by 0.000012 per unit above that and is
 * held at zero from about y = 478.
 */
using UnityEngine;

public class FogDensity : MonoBehaviour
{
    public float FogD = 0.005f;

    private void Update()
    {
        float heightAbove20 = (transform.position.y - 20);

        FogD = 0.0055f - (heightAbove20 * 0.000012f);
        if (FogD < 0)
            FogD = 0;

        RenderSettings.fogDensity = FogD;
    }
}
