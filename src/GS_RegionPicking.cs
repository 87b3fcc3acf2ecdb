/*
 * Loads the saved SelectedRegion into the slider at start and writes each later position back to
 * GameControl.
 */
using UnityEngine;

public class GS_RegionPicking : GS_SliderBase
{
    protected override void Start()
    {
        base.Start();

        GetSavedValue(GameControl.control.SelectedRegion);
    }

    protected override void OnSliderValueChange()
    {
        SetRegion();
    }

    void SetRegion()
    {
        slider.value = Value;
        GameControl.control.SelectedRegion = Value;
    }
}
