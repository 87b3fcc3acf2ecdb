// Stand-in for Unity's audio types (AudioSource, AudioClip, AudioMixer), written for this project: no Unity code, no sound.
using System.Collections.Generic;

namespace UnityEngine {
	public class AudioClip : Object {
		public float length { get; }
		/// <summary>For the host: a clip of that name lasting length seconds (0 = plays until stopped).</summary>
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	/// <summary>Plays nothing, but knows whether it is playing: from Play until Stop, until its clip's
	/// length has run (unscaled time, faster with pitch) unless it loops, or until it is disabled.</summary>
	public class AudioSource : Behaviour {
		// Playback is not part of what Instantiate copies: a readonly holder stays with its source.
		sealed class Playback { internal bool on; internal float startedAt; }
		readonly Playback playback = new Playback();
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float pitch { get; set; } = 1f;
		public int priority { get; set; } = 128;
		public bool isPlaying {
			get {
				if (!playback.on || !isActiveAndEnabled) return false;
				if (clip == null || clip.length <= 0 || loop) return true;
				return (Time.unscaledTime - playback.startedAt) * System.Math.Abs(pitch) < clip.length;
			}
		}
		public void Play() { playback.on = true; playback.startedAt = Time.unscaledTime; }
		public void Stop() => playback.on = false;
		// Unity plays a source with a clip when it becomes enabled (playOnAwake) and stops it when disabled.
		void OnEnable() { if (playOnAwake && clip != null) Play(); }
		void OnDisable() => playback.on = false;
	}
}

namespace UnityEngine.Audio {
	public class AudioMixer : Object {
		readonly Dictionary<string, float> values = new Dictionary<string, float>();
		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
	}
}
