/*
 * Shared base for settings sliders. Awake finds the Slider and the main camera. Start registers
 * two change listeners, one for the subclass's setting logic and one for the label, and fills a
 * child Text named "Value". Subclasses call base.Start before GetSavedValue, so loading a saved
 * value also runs both listeners. The preset hooks are empty defaults for subclasses to override.
 */
using UnityEngine;
using UnityEngine.UI;

public class GS_SliderBase : MonoBehaviour
{

    protected Camera cam;

    protected Text displayValue;
    protected Slider slider;
    /// <summary>
    /// Optional labels indexed by slider position; when any are given, they must cover every
    /// position the slider can take.
    /// </summary>
    public string[] displayLabels;

    /// <summary>
    /// Truncates toward zero, so 2.9 reads as 2.
    /// </summary>
    protected int Value
    {
        get
        {
            return (int)(slider.value);
        }
    }

    private void Awake()
    {
        cam = Camera.main;
        slider = GetComponent<Slider>();
    }

    protected virtual void Start()
    {
        slider.onValueChanged.AddListener((float a) => OnSliderValueChange());
        slider.onValueChanged.AddListener((float a) => OnSliderValueChangeSetDisplayText());
        // Requires a child named "Value" that carries a Text component.
        displayValue = transform.Find("Value").GetComponent<Text>();
        displayValue.text = slider.value.ToString();

        if (displayLabels.Length > 0)
        {
            displayValue.text = displayLabels[Value];
        }
    }

    /// <summary>
    /// The slider clamps the value to its range and raises onValueChanged only if the value
    /// actually changes.
    /// </summary>
    protected virtual void GetSavedValue(int savedValue)
    {
        slider.value = savedValue;
    }

    protected virtual void GraphicsPresetLow()
    {
    }

    protected virtual void GraphicsPresetMedium()
    {
    }

    protected virtual void GraphicsPresetHigh()
    {
    }

    protected virtual void GraphicsPresetUltra()
    {
    }

    protected virtual void OnSliderValueChange()
    {
    }

    protected virtual void OnSliderValueChangeSetDisplayText()
    {
        if (displayLabels.Length > 0)
        {
            displayValue.text = displayLabels[Value];
            return;
        }

        // With no labels, the label shows the truncated integer, not the raw float.
        displayValue.text = Value.ToString();
    }
}
