/*
 * Drives maxDot or dotDist, chosen by inspector flags, as a slider in thirds. On load the stored
 * float is multiplied by 3 and rounded. On write the position is divided by 3. For example 0.5
 * gives 1.5, which rounds to 2 and saves back as about 0.667.
 */
using UnityEngine;

public class GS_DotFadeSettings : GS_SliderBase
{
    public bool maxDot;
    public bool dotDist;
    protected override void Start()
    {
        base.Start();
        // If both flags are set, both load and the dotDist value ends up on the slider. Each
        // change then writes the same position to both settings.
        if (maxDot)
        {
            float launchSetting = GameControl.control.maxDot * 3f;
            GetSavedValue(Mathf.RoundToInt(launchSetting));
        }
        if (dotDist)
        {
            float launchSetting = GameControl.control.dotDist * 3f;
            GetSavedValue(Mathf.RoundToInt(launchSetting));
        }
    }

    protected override void OnSliderValueChange()
    {
        SetSetting();
    }

    void SetSetting()
    {
        if (maxDot)
        {
            slider.value = Value;
            GameControl.control.maxDot = Value / 3f;
        }
        if (dotDist)
        {
            slider.value = Value;
            GameControl.control.dotDist = Value / 3f;
        }
    }
}
