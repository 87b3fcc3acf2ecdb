/*
 * Treats the resolutionScale slider as a window-mode choice. Position 4 switches to a borderless
 * fullscreen window at the first display's native size. Any other position sets a 1280×720 window.
 * Each position is stored in GameControl before it is applied.
 */
using UnityEngine;
using UnityEngine.UI;

public class GS_ResolutionScale : GS_SliderBase
{
    protected override void Start()
    {
        base.Start();
        GetSavedValue(GameControl.control.resolutionScale);
        // Assigns the same value again after GetSavedValue; an unchanged value raises no second
        // change event.
        slider.value = GameControl.control.resolutionScale;
    }

    protected override void OnSliderValueChange()
    {
        SetScale();
    }

    void SetScale()
    {
        slider.value = Value;
        GameControl.control.resolutionScale = Value;
        int width;
        int height;
        if (Value == 4) //borderless fullscreen
        {
            // Records monitor 0 as the chosen one, matching the display whose size is used.
            PlayerPrefs.SetInt("UnitySelectMonitor", 0);
            Display displayFullscreen = Display.displays[0];
            width = displayFullscreen.systemWidth;
            height = displayFullscreen.systemHeight;
            // Setting the mode before the resolution call makes the fullscreen request borderless
            // rather than exclusive.
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
            Screen.SetResolution(width, height, true);
            return;
        }
        PlayerPrefs.SetInt("UnitySelectMonitor", 0);
        Display display = Display.displays[0];
        width = display.systemWidth;
        height = display.systemHeight;
        float w = 1280f;
        float h = 720f;
        Screen.SetResolution(Mathf.RoundToInt(w), Mathf.RoundToInt(h), false);
        // Clears fullscreen explicitly after requesting the windowed size.
        Screen.fullScreen = false;
    }

    private void Update()
    {
    }
}
