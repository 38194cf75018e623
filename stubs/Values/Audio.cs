// Stand-in for Unity's AudioClip, AudioSource and AudioListener (no engine here: nothing is heard, only the state is kept)
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public AudioClip() { }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }

		public float length { get; private set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public bool mute;
		public float pitch = 1f;
		public bool playOnAwake = true;

		/// <summary>Every clip given to PlayOneShot, in order.</summary>
		public readonly List<AudioClip> playedOneShots = new List<AudioClip>();

		bool _playing;
		bool _paused;
		float _startTime;

		// A clip plays for its length (audio ignores the time scale), or until stopped when it loops.
		public bool isPlaying => _playing && !_paused && clip != null
			&& (loop || Time.unscaledTime - _startTime < clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));

		public void Play() { _playing = true; _paused = false; _startTime = Time.unscaledTime; }
		public void Stop() { _playing = false; _paused = false; }
		public void Pause() { _paused = true; }
		public void UnPause() { _paused = false; }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { playedOneShots.Add(clip); }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
