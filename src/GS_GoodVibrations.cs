/*
 * Maps goodVibrations to slider steps of 0.05. The stored float times 20 is rounded to a position,
 * and a position divided by 20 is written back; 0.35 and position 7 correspond.
 */
using UnityEngine;

public class GS_GoodVibrations : GS_SliderBase
{
    protected override void Start()
    {
        base.Start();
        float launchSetting = GameControl.control.goodVibrations * 20f;
        GetSavedValue(Mathf.RoundToInt(launchSetting));
    }

    protected override void OnSliderValueChange()
    {
        SetGoodVibrations();

    }

    void SetGoodVibrations()
    {
        slider.value = Value;
        GameControl.control.goodVibrations = Value / 20f;
    }
}
