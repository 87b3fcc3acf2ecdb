using UnityEngine;

public class YoutubeDownloader : MonoBehaviour
{
    public void PlayMyKillSong()
    {
    }
}
