/*
 * Loads the saved mouseSens into the slider at start and writes each later slider position back to
 * GameControl.
 */
using UnityEngine;

public class GS_CameraSense : GS_SliderBase
{
    protected override void Start()
    {
        base.Start();

        GetSavedValue(GameControl.control.mouseSens);
    }

    protected override void OnSliderValueChange()
    {
        SetCameraSense();
    }

    void SetCameraSense()
    {
        slider.value = Value;
        GameControl.control.mouseSens = Value;
    }
}
