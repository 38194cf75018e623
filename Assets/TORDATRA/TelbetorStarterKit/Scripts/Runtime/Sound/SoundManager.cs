using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Plays the music and the sound effects. The player's mute choices are kept in PlayerPrefs.
	/// </summary>
	public class SoundManager : SingletonMB<SoundManager>
	{
		public enum Sounds
		{
			SFX,
			Music,
			Both
		}

		private const string SFX_MUTED_KEY = "SFX_MUTED";
		private const string MUSIC_MUTED_KEY = "MUSIC_MUTED";

		#region Inspector properties
		[SerializeField, Tooltip("Sound effects played by name (the clip's name).")]
		private List<AudioClip> _sfxClips = new List<AudioClip>();
		[SerializeField, Tooltip("Pitch range of the sound effects played with a random pitch.")]
		private float _randomPitchRange = 0.1f;
		#endregion

		private AudioSource _musicSource;
		private AudioSource _sfxSource;

		public bool isSfxMuted { get; private set; }
		public bool isMusicMuted { get; private set; }
		/// <summary>
		/// True only when both are muted; one alone leaves it false.
		/// </summary>
		public bool isMuted { get { return isSfxMuted && isMusicMuted; } }

		protected override void OnAwake()
		{
			// Two sources so music and effects mute separately; the first is the music.
			_musicSource = gameObject.AddComponent<AudioSource>();
			_sfxSource = gameObject.AddComponent<AudioSource>();

			// A missing key means unmuted.
			isSfxMuted = PlayerPrefs.GetInt(SFX_MUTED_KEY, 0) == 1;
			isMusicMuted = PlayerPrefs.GetInt(MUSIC_MUTED_KEY, 0) == 1;
			_sfxSource.mute = isSfxMuted;
			_musicSource.mute = isMusicMuted;
		}

		#region Public methods
		public void ToggleSfx()
		{
			SetSfxMuted(!isSfxMuted);
		}

		public void ToggleMusic()
		{
			SetMusicMuted(!isMusicMuted);
		}

		/// <summary>Mutes both music and sound effects, or unmutes both when both are muted.</summary>
		public void ToggleSound()
		{
			// Example: only the music muted gives isMuted false, so both become muted.
			bool mute = !isMuted;
			SetSfxMuted(mute);
			SetMusicMuted(mute);
		}

		/// <summary>Volume of everything the game plays (0 while an ad plays).</summary>
		public void SetGlobalVolume(float volume)
		{
			AudioListener.volume = volume;
		}

		/// <summary>Plays the sound effect of the list whose clip has this name.</summary>
		public void PlaySfx(string sfxName, bool oneShot = true, float volume = 1f, bool loop = false)
		{
			AudioClip clip = _sfxClips.Find(sfx => sfx != null && sfx.name == sfxName);
			if (clip == null)
			{
				Debug.LogWarningFormat(this, "SoundManager: no sound effect named \"{0}\".", sfxName);
				return;
			}

			PlaySfx(clip, oneShot, volume, loop);
		}

		/// <param name="oneShot">Plays over the other sound effects; else replaces the current one (needed to loop it).</param>
		public void PlaySfx(AudioClip clip, bool oneShot = true, float volume = 1f, bool loop = false, bool randomPitch = false)
		{
			// Muted effects are not started at all, so unmuting later does not bring them back.
			if (clip == null || isSfxMuted)
			{
				return;
			}

			// The one effects source is shared, so this pitch also changes a looping sound already
			// playing.
			_sfxSource.pitch = randomPitch ? Random.Range(1f - _randomPitchRange, 1f + _randomPitchRange) : 1f;
			if (oneShot && !loop)
			{
				// Volume reset to 1 so PlayOneShot's own volume scale is the only one applied.
				_sfxSource.volume = 1f;
				_sfxSource.PlayOneShot(clip, volume);
			}
			else
			{
				// Replaces and restarts whatever clip the effects source held.
				_sfxSource.clip = clip;
				_sfxSource.volume = volume;
				_sfxSource.loop = loop;
				_sfxSource.Play();
			}
		}

		/// <summary>Loops the music; an intro is not played (the game has none).</summary>
		public void PlayMusic(AudioClip music, AudioClip intro)
		{
			// The intro argument is ignored.
			PlayMusicClip(music, true);
		}
		#endregion

		#region Private methods
		private void PlayMusicClip(AudioClip clip, bool loop)
		{
			_musicSource.clip = clip;
			_musicSource.loop = loop;
			_musicSource.Play();
		}

		private void SetSfxMuted(bool muted)
		{
			isSfxMuted = muted;
			_sfxSource.mute = muted;
			PlayerPrefs.SetInt(SFX_MUTED_KEY, muted ? 1 : 0);
			PlayerPrefs.Save();
		}

		private void SetMusicMuted(bool muted)
		{
			isMusicMuted = muted;
			_musicSource.mute = muted;
			PlayerPrefs.SetInt(MUSIC_MUTED_KEY, muted ? 1 : 0);
			PlayerPrefs.Save();
		}
		#endregion
	}
}
