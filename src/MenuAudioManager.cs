using UnityEngine;

/// <summary>
/// Plays the menu's sounds; GS_Selectable finds it on a parent of the menu items.
/// </summary>
public class MenuAudioManager : MonoBehaviour
{
    public AudioSource hoverSound;
    public AudioSource clickSound;
    public AudioSource sliderSound;

    public void PlayHoverSound()
    {
        hoverSound.Play();
    }

    public void PlayClickSound()
    {
        clickSound.Play();
    }

    public void PlaySliderSound()
    {
        sliderSound.Play();
    }
}
