/*
 * Toggle button for sound, where soundType picks SFX, music or both. GetValue is true when the
 * chosen channel is not muted, and OnToggle flips that same channel through the sound manager. The
 * base class therefore shows its on sprite and text for unmuted sound.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	public class ToggleSoundButton : ToggleButton {
		#region Inspector properties
		[SerializeField] protected SoundManager.Sounds soundType = SoundManager.Sounds.Both;
		#endregion

		#region Protected methods
		protected override bool GetValue()
		{
			switch (soundType)
			{
				case SoundManager.Sounds.SFX:
					return !SingletonMB<SoundManager>.instance.isSfxMuted;
				case SoundManager.Sounds.Music:
					return !SingletonMB<SoundManager>.instance.isMusicMuted;
				case SoundManager.Sounds.Both:
				// Any other value falls back to the combined mute state, the same fallback
				// OnToggle uses.
				default:
					return !SingletonMB<SoundManager>.instance.isMuted;
			}
		}

		protected override void OnToggle()
		{
			switch (soundType)
			{
				case SoundManager.Sounds.SFX:
					SingletonMB<SoundManager>.instance.ToggleSfx();
					break;
				case SoundManager.Sounds.Music:
					SingletonMB<SoundManager>.instance.ToggleMusic();
					break;
				case SoundManager.Sounds.Both:
				default:
					SingletonMB<SoundManager>.instance.ToggleSound();
					break;
			}
		}
		#endregion
	}
}
