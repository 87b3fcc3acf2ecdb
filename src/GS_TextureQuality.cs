/*
 * Maps a quality position from 0 to 3 onto masterTextureLimit, which counts mip levels dropped.
 * Position 0 gives limit 3, the lowest detail, and position 3 gives limit 0, full resolution. The
 * presets pick 0, 1, 2 and 3.
 */
using UnityEngine;

public class GS_TextureQuality : GS_SliderBase
{
    protected override void GraphicsPresetLow()
    {
        SetTextureQuality(0);
    }

    protected override void GraphicsPresetMedium()
    {
        SetTextureQuality(1);
    }

    protected override void GraphicsPresetHigh()
    {
        SetTextureQuality(2);
    }

    protected override void GraphicsPresetUltra()
    {
        SetTextureQuality(3);
    }

    protected override void OnSliderValueChange()
    {
        SetTextureQuality(Value);
    }

    void SetTextureQuality(int value)
    {
        QualitySettings.masterTextureLimit = (3 - value);
        slider.value = value;
    }
}
