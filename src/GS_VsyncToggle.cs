/*
 * Loads the current QualitySettings.vSyncCount into the slider and applies each position directly
 * as the new count.
 */
using UnityEngine;

public class GS_VsyncToggle : GS_SliderBase
{
    protected override void Start()
    {
        base.Start();
        GetSavedValue(QualitySettings.vSyncCount);
    }

    protected override void OnSliderValueChange()
    {
        SetVsync();
    }

    void SetVsync()
    {
        slider.value = Value;

        QualitySettings.vSyncCount = Value;
    }
}
