/*
 * Applies the saved frame-rate cap and anti-aliasing level once, when the scene starts.
 */
using UnityEngine;

public class GS_ActivateSettings : MonoBehaviour
{
    private void Start()
    {
        Application.targetFrameRate = GameControl.control.maxFPS;
        // MSAA index 0, 1, 2 or 3 maps to 0, 2, 4 or 8 samples; for example index 2 gives 4x. Any
        // other index leaves the quality setting as it is.
        switch (GameControl.control.MSAA)
        {
            case 0:
                QualitySettings.antiAliasing = 0;
                break;
            case 1:
                QualitySettings.antiAliasing = 2;
                break;
            case 2:
                QualitySettings.antiAliasing = 4;
                break;
            case 3:
                QualitySettings.antiAliasing = 8;
                break;
            default:
                break;
        }
    }
    private void Update()
    {
    }
}
