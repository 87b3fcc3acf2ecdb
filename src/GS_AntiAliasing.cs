/*
 * Maps the graphics presets Low, Medium, High and Ultra to slider positions 0, 1, 2 and 2. On a
 * change it only re-assigns the slider's own integer value.
 */
using UnityEngine;

public class GS_AntiAliasing : GS_SliderBase
{
    protected override void GraphicsPresetLow()
    {
        SetAntiAliasing(0);
    }

    protected override void GraphicsPresetMedium()
    {
        SetAntiAliasing(1);
    }

    protected override void GraphicsPresetHigh()
    {
        SetAntiAliasing(2);
    }

    protected override void GraphicsPresetUltra()
    {
        SetAntiAliasing(2);
    }

    protected override void OnSliderValueChange()
    {
        SetAntiAliasing(Value);
    }

    void SetAntiAliasing(int value)
    {
        slider.value = value;
    }
}
