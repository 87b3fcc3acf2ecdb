/*
 * Adds menu feedback to a UI element. Hovering with the pointer selects it. While selected, its
 * Image pulses between two highlight colours. Selection, submit and slider changes play sounds
 * through a parent MenuAudioManager. It shares the hovered object and the last submitted button
 * through ShowPanels.instance, and it reports the selected Selectable to an assigned
 * RaceStartMenu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GS_Selectable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, ISubmitHandler, ISelectHandler
{
    public Color normalColor;
    public Color highlightColorInitial;
    public Color highlightColorFadeTo;

    /// <summary>
    /// Seconds per fade leg: t grows by deltaTime / fadeSpeed, so 0.75 gives a full colour sweep in
    /// 0.75 seconds.
    /// </summary>
    public float fadeSpeed = .75f;
    /// <summary>
    /// Lerp progress of the current fade leg. It is not reset on deselection, so a reselected
    /// element resumes mid-fade.
    /// </summary>
    float t;
    bool fadeDown = true;

    /// <summary>
    /// Looked up in Awake and again in Start if still null. It may stay null, and every use checks
    /// for that.
    /// </summary>
    public MenuAudioManager AudioManager;
    public RaceStartMenu RaceStart;

    Button button;
    Slider slider;
    Image image;

    /// <summary>
    /// The mouse position from the last frame. A hover reselects the element only when the mouse
    /// moves, so keyboard navigation is not overridden by a resting pointer.
    /// </summary>
    Vector3 lastPointerPositon;

    void Awake()
    {
        AudioManager = GetComponentInParent<MenuAudioManager>();
    }

    void Start()
    {
        // An Image on this object is required, because Update writes its colour every frame.
        image = GetComponent<Image>();
        button = GetComponent<Button>();
        slider = GetComponent<Slider>();
        if (slider != null)
        {
            // Any slider change, whatever its cause, plays the slider sound.
            slider.onValueChanged.AddListener((float a) => OnSliderValueChange());
        }

        if (AudioManager == null)
            AudioManager = GetComponentInParent<MenuAudioManager>();
    }

    void Update()
    {
        // when the mouse hovers the current gameobject, it will always get selected
        if (ShowPanels.instance.currentMouseOverGameObject == gameObject && Input.mousePosition != lastPointerPositon)
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        if (EventSystem.current.currentSelectedGameObject == gameObject)
        {
            // The frame after t passes 1 resets t and reverses direction, giving a continuous
            // ping-pong between the two colours.
            if (t <= 1)
            {
                t += (Time.deltaTime / fadeSpeed);
                if (fadeDown)
                    image.color = Color.Lerp(highlightColorInitial, highlightColorFadeTo, t);
                else
                    image.color = Color.Lerp(highlightColorFadeTo, highlightColorInitial, t);
            }
            else
            {
                t = 0;
                fadeDown = !fadeDown;
            }
        }
        else
        {
            // Unselected elements snap straight to the normal colour without fading.
            image.color = normalColor;
        }

        lastPointerPositon = Input.mousePosition;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowPanels.instance.currentMouseOverGameObject = gameObject;
        EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ShowPanels.instance.currentMouseOverGameObject = null;
    }

    // This function gets called when the object is selected by script or user navigation
    public void OnSelect(BaseEventData eventData)
    {
        if (AudioManager != null)
        {
            AudioManager.PlayHoverSound();
        }

        if (RaceStart != null)
        {
            // Comes from this object; it is null if no Selectable is attached.
            RaceStart.Selected = base.GetComponent<Selectable>();
        }
    }

    // This function gets called when the object is pressed
    public void OnPointerUp(PointerEventData eventData)
    {
    }
    public void OnSubmit(BaseEventData eventData)
    {
        // Only buttons become the current button and play the click; submitting a slider does
        // nothing here.
        if (button == null)
            return;

        ShowPanels.instance.currentButton = button;

        if (AudioManager != null)
        {
            AudioManager.PlayClickSound();
        }
    }

    public void OnSliderValueChange()
    {
        if (AudioManager != null)
            AudioManager.PlaySliderSound();
    }
}
