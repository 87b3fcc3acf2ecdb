/*
 * Loads the saved jukeBox value into the slider at start and writes each later position back to
 * GameControl.
 */
using UnityEngine;

public class GS_Jukebox : GS_SliderBase
{
    protected override void Start()
    {
        base.Start();

        GetSavedValue(GameControl.control.jukeBox);
    }

    protected override void OnSliderValueChange()
    {
        SetJukebox();
    }

    void SetJukebox()
    {
        slider.value = Value;
        GameControl.control.jukeBox = Value;
    }
}
