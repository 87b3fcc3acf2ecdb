using UnityEngine;

public class MenuAudioManager : MonoBehaviour
{
    public void PlayHoverSound()
    {
    }

    public void PlayClickSound()
    {
    }

    public void PlaySliderSound()
    {
    }
}
