/*
 * Hotkeys handled every frame: M starts or stops the audio on the object named Music, F3 steps
 * through four frame-pacing presets, and F4 switches between borderless fullscreen at the primary
 * display's native size and a 1280x720 window. Awake begins with vsync off and a 60 fps cap, and
 * syncInt holds which preset the next F3 press applies.
 */
using UnityEngine;

namespace pelberia
{
    public class KeyShortcuts : MonoBehaviour
    {
        /// <summary>
        /// Next vsync preset to apply, 0 to 3; it starts at 0, so the first F3 press after Awake's
        /// default turns vsync on.
        /// </summary>
        int syncInt;
        private void Awake()
        {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 60;
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.M))
            {
                MusicToggle();
            }
            if (Input.GetKeyDown(KeyCode.F3))
            {
                VsyncToggle();
            }
            if (Input.GetKeyDown(KeyCode.F4))
            {
                FullscreenToggle();
            }
        }

        void MusicToggle()
        {
            // Needs an object named exactly Music carrying an AudioSource; without the object the
            // key does nothing.
            GameObject music = GameObject.Find("Music");

            if(music != null)
            {
                AudioSource au = music.GetComponent<AudioSource>();
                if (au.isPlaying)
                {
                    au.Stop();
                }
                else
                {
                    au.Play();
                }
            }
        }

        void FullscreenToggle()
        {
            if (!Screen.fullScreen)
            {
                // Records display 0 under the UnitySelectMonitor preference and sizes the screen
                // to that display's system resolution.
                PlayerPrefs.SetInt("UnitySelectMonitor", 0);
                Display display = Display.displays[0];
                int width = display.systemWidth;
                int height = display.systemHeight;
                Screen.SetResolution(width, height, true);
                Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
            }
            else
            {
                // Leaving fullscreen always returns to a fixed 1280x720 window, not to any earlier
                // size.
                const float set_x = 1280;
                const float set_y = 720;
                Screen.SetResolution(Mathf.RoundToInt(set_x), Mathf.RoundToInt(set_y), false);
            }
        }

        void VsyncToggle()
        {
            // Cycle: 0 turns vsync on, 1 turns it off with a 60 fps cap, 2 off with 120, 3 off
            // with 144. Four presses starting from 0 run through all four and land back at 0. Chat
            // notices appear only on this client and are skipped when no Online instance exists.
            switch (syncInt)
            {
                case 0:
                    QualitySettings.vSyncCount = 1;
                    if (Online.Things != null)
                    {
                        Online.Things.LocalChat("[vsync - on]");
                    }
                    break;
                case 1:
                    QualitySettings.vSyncCount = 0;
                    Application.targetFrameRate = 60;
                    if (Online.Things != null)
                    {
                        Online.Things.LocalChat("[vsync - off]");
                    }
                    if (Online.Things != null)
                    {
                        Online.Things.LocalChat("[fps limit 60]");
                    }
                    break;
                case 2:
                    QualitySettings.vSyncCount = 0;
                    Application.targetFrameRate = 120;
                    if (Online.Things != null)
                    {
                        Online.Things.LocalChat("[vsync - off]");
                    }
                    if (Online.Things != null)
                    {
                        Online.Things.LocalChat("[fps limit 120]");
                    }
                    break;
                case 3:
                    QualitySettings.vSyncCount = 0;
                    Application.targetFrameRate = 144;
                    if (Online.Things != null)
                    {
                        Online.Things.LocalChat("[vsync - off]");
                    }
                    if (Online.Things != null)
                    {
                        Online.Things.LocalChat("[fps limit 144]");
                    }
                    break;
            }
            // Advance and wrap so syncInt stays within 0..3.
            syncInt++;
            if (syncInt > 3)
            {
                syncInt = 0;
            }
        }
    }
}
