// Stand-in for Unity's AudioClip, AudioSource and AudioListener (no engine here: nothing is heard, only the state is kept)
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public AudioClip() { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public bool mute;
		public float pitch = 1f;

		/// <summary>Every clip given to PlayOneShot, in order.</summary>
		public readonly List<AudioClip> playedOneShots = new List<AudioClip>();

		public void Play() { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { playedOneShots.Add(clip); }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}
}
