/*
 * Labels the slider's vertical field of view together with the matching horizontal angle for the
 * main camera's aspect. The change handler here writes no setting.
 */
using UnityEngine;

public class GS_FieldOfView : GS_SliderBase
{
    protected override void Start()
    {
        base.Start();
        SetFieldOfViewDisplayText();
    }

    protected override void OnSliderValueChange()
    {
    }

    protected override void OnSliderValueChangeSetDisplayText()
    {
        SetFieldOfViewDisplayText();
    }

    void SetFieldOfViewDisplayText()
    {
        float hFOV;
        // hFOV = 2·atan(aspect·tan(vFOV/2)); for example 60° vertical at 16:9 gives about 91.5°.
        hFOV = 2 * Mathf.Atan(cam.aspect * Mathf.Tan(Value * Mathf.Deg2Rad / 2));
        hFOV *= Mathf.Rad2Deg;
        displayValue.text = "V." + Value.ToString() + ": H." + hFOV.ToString("0") + ":";
    }
}
