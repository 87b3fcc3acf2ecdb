/*
 * Ties a two-position slider to the window's fullscreen state. The slider loads from
 * Screen.fullScreen. Position 1 goes fullscreen at the first display's native size, and 0 leaves
 * fullscreen. Update re-syncs the slider when fullscreen changes elsewhere. Through the change
 * handler this re-runs SetFullscreen with the state that already holds, so no second switch
 * happens.
 */
using UnityEngine;

public class GS_FullscreenToggle : GS_SliderBase
{
    protected override void Start()
    {
        base.Start();

        if (Screen.fullScreen == true) { GetSavedValue(1); }
        else { GetSavedValue(0); }
    }

    protected override void OnSliderValueChange()
    {
        SetFullscreen();
    }

    void SetFullscreen()
    {
        slider.value = Value;
        if (Value == 1)
        {
            if (Screen.fullScreen == false)
            {
                // Records monitor 0 as the chosen one, matching the display whose size is used
                // below.
                PlayerPrefs.SetInt("UnitySelectMonitor", 0);
                // Fullscreen always uses the first display, at its native size.
                Display displayFullscreen = Display.displays[0];
                int width = displayFullscreen.systemWidth;
                int height = displayFullscreen.systemHeight;
                Screen.SetResolution(width, height, true);
            }
        }
        else
        {
            if (Screen.fullScreen == true) { Screen.fullScreen = false; }
        }
    }

    private void Update()
    {
        // Each check fires only on a mismatch, so a slider already in step is left alone.
        if (Screen.fullScreen && Value == 0) { GetSavedValue(1); }
        if (!Screen.fullScreen && Value == 1) { GetSavedValue(0); }
    }
}
