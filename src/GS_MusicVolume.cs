/*
 * Maps musicVol to tenths of the slider. The stored float times 10 is rounded to a position, and a
 * position divided by 10 is written back; 0.7 and position 7 correspond.
 */
using UnityEngine;

public class GS_MusicVolume : GS_SliderBase
{
    protected override void Start()
    {
        base.Start();
        float launchSetting = GameControl.control.musicVol * 10f;
        GetSavedValue(Mathf.RoundToInt(launchSetting));
    }

    protected override void OnSliderValueChange()
    {
        SetMusicVolume();
    }

    void SetMusicVolume()
    {
        slider.value = Value;
        GameControl.control.musicVol = Value / 10f;
    }
}
