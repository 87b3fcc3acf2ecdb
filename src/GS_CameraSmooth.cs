/*
 * Shows the cameraSmooth flag as a two-position slider. True loads as 1 and false as 0.
 */
using UnityEngine;

public class GS_CameraSmooth : GS_SliderBase
{
    protected override void Start()
    {
        base.Start();
        int savedResult = 0;
        if (GameControl.control.cameraSmooth) { savedResult = 1; }

        GetSavedValue(savedResult);
    }

    protected override void OnSliderValueChange()
    {
        SetCameraSmooth();
    }

    void SetCameraSmooth()
    {
        slider.value = Value;
        // On write-back, 0 means off and any other position means on.
        if (Value == 0) { GameControl.control.cameraSmooth = false; }
        else { GameControl.control.cameraSmooth = true; }
    }
}
