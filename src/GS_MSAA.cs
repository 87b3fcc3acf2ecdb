/*
 * Loads the saved MSAA index into the slider. On each change it stores the index and applies the
 * matching sample count to the active render pipeline asset.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.LWRP;

public class GS_MSAA : GS_SliderBase
{
    protected override void Start()
    {
        base.Start();

        GetSavedValue(GameControl.control.MSAA);
    }

    protected override void OnSliderValueChange()
    {
        SetMSAA();
    }

    void SetMSAA()
    {
        slider.value = Value;
        GameControl.control.MSAA = Value;

        // Requires the active pipeline asset to be a LightweightRenderPipelineAsset; for any other
        // type the as cast gives null.
        var asset = GraphicsSettings.renderPipelineAsset as LightweightRenderPipelineAsset;
        // Uses the same index table as at startup: 0, 1, 2 and 3 map to 0, 2, 4 and 8 samples.
        // Other indices leave the asset unchanged.
        switch (GameControl.control.MSAA)
        {
            case 0:
                asset.msaaSampleCount = 0;
                break;
            case 1:
                asset.msaaSampleCount = 2;
                break;
            case 2:
                asset.msaaSampleCount = 4;
                break;
            case 3:
                asset.msaaSampleCount = 8;
                break;
            default:
                break;
        }
    }
}
