/*
 * Shows the showFPS flag as a two-position slider. True loads as 1 and false as 0. Write-back sets
 * true only when the position is exactly 1.
 */
using UnityEngine;

public class GS_ShowFPSToggle : GS_SliderBase
{
    protected override void Start()
    {
        base.Start();
        if (GameControl.control.showFPS == true) { GetSavedValue(1); }
        else { GetSavedValue(0); }
    }

    protected override void OnSliderValueChange()
    {
        SetShowFPS();
    }

    void SetShowFPS()
    {
        slider.value = Value;
        if (Value == 1)
        {
            GameControl.control.showFPS = true;
        }
        else
        {
            GameControl.control.showFPS = false;
        }
    }
}
