/*
 * Loads the saved cannonAltRot into the slider at start and writes each later slider position back
 * to GameControl.
 */
using UnityEngine;

public class GS_AltCannon : GS_SliderBase
{
    protected override void Start()
    {
        base.Start();

        GetSavedValue(GameControl.control.cannonAltRot);
    }

    protected override void OnSliderValueChange()
    {
        SetCannonAltRot();
    }

    void SetCannonAltRot()
    {
        slider.value = Value;
        GameControl.control.cannonAltRot = Value;
    }
}
