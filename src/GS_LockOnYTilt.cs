/*
 * Lets the slider show its position through the base label; its change handler writes no setting.
 */
using UnityEngine;

public class GS_LockOnYTilt : GS_SliderBase
{
    protected override void Start()
    {
        base.Start();
    }

    protected override void OnSliderValueChange()
    {
        SetCameraTilt();
    }

    void SetCameraTilt()
    {
        slider.value = Value;
    }
}
