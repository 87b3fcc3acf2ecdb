/*
 * Moves the game to the monitor picked by slider index in two steps. The change handler stores the
 * index and drops to a small window. Update then switches to fullscreen at that display's native
 * size once more than 0.05 seconds have passed. Update also replaces the slider's label with the
 * current screen size.
 */
using UnityEngine;

public class GS_DisplaySelection : GS_SliderBase
{
    /// <summary>
    /// Seconds since the last selection change; SetDisplay resets it.
    /// </summary>
    private float timer = 0;
    /// <summary>
    /// Set by each change and cleared by the single fullscreen switch it allows.
    /// </summary>
    bool canSet = false;
    protected override void Start()
    {
        base.Start();
    }

    protected override void OnSliderValueChange()
    {
        SetDisplay();
    }

    void SetDisplay()
    {
        slider.value = Value;
        PlayerPrefs.SetInt("UnitySelectMonitor", Value);
        // Drops to a 600×600 window at 30 Hz first; the fullscreen switch comes later from Update.
        Screen.SetResolution(600, 600, false, 30);
        timer = 0;
        canSet = true;
    }

    private void Update()
    {
        ActuallySetDisplay();
        displayValue.text = (Screen.width + "x" + Screen.height);
    }

    void ActuallySetDisplay()
    {
        //for some reason this only works if delayed
        timer += Time.deltaTime;
        if (timer > 0.05f)
        {
            if (canSet == true)
            {
                canSet = false;
                PlayerPrefs.SetInt("UnitySelectMonitor", Value);
                // Value must be a valid index into Display.displays.
                Display display = Display.displays[Value];
                int width = display.systemWidth;
                int height = display.systemHeight;
                Screen.SetResolution(width, height, true);
            }
        }
    }
}
