/*
 * Loads the saved shadowLevel into the slider at start and writes each later position back to
 * GameControl.
 */
using UnityEngine;

public class GS_Shadows : GS_SliderBase
{
    protected override void Start()
    {
        base.Start();
        GetSavedValue(GameControl.control.shadowLevel);
    }

    protected override void OnSliderValueChange()
    {
        SetShadow();
    }

    void SetShadow()
    {
        slider.value = Value;
        GameControl.control.shadowLevel = Value;
    }
}
