using UnityEngine;

/// <summary>
/// Plays the player's kill song: the clip picked by the jukebox setting, on this object's AudioSource.
/// </summary>
public class YoutubeDownloader : MonoBehaviour
{
    public AudioClip[] KillSongs;
    private AudioSource songPlayer;

    private void Awake()
    {
        songPlayer = GetComponent<AudioSource>();
    }

    public void PlayMyKillSong()
    {
        songPlayer.clip = KillSongs[GameControl.control.jukeBox];
        songPlayer.Play();
    }
}
