/*
 * Binds the saved frame-rate cap to the slider.
 */
using UnityEngine;

public class GS_MaxFPS : GS_SliderBase
{
    protected override void Start()
    {
        base.Start();

        GetSavedValue(GameControl.control.maxFPS);
    }

    protected override void OnSliderValueChange()
    {
        SetMaxFPS();
    }

    void SetMaxFPS()
    {
        slider.value = Value;
        GameControl.control.maxFPS = Value;
        // Applied at once here; ShowPanels also reapplies the saved cap every frame.
        Application.targetFrameRate = GameControl.control.maxFPS;
    }
}
