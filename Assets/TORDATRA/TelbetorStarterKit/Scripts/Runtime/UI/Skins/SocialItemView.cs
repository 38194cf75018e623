/*
 * A skin item that unlocks by visiting a social page. Clicking a locked item opens the configured
 * network's page, then after two real-time seconds unlocks and selects the skin. Clicking an
 * unlocked item just selects the skin, as the base class does.
 */
using UnityEngine;
using System.Collections;

namespace TORDATRA.TelbetorStarterKit {
    /// <summary>
	/// Will follow a social link to unlock the skin once done.
	/// </summary>
	public class SocialItemView : SkinItemView {
		[SerializeField]
		private SocialNetwork _socialNetwork;

		protected override void OnClick() {
			if (_data.isUnlocked) {
				base.OnClick();
				return;
			}

			StartCoroutine(DelayedUnlock());

			switch (_socialNetwork) {
			case SocialNetwork.Facebook:
				SingletonMB<ViralityManager>.instance.OpenFacebookPage();
				break;
			case SocialNetwork.Instagram:
				SingletonMB<ViralityManager>.instance.OpenInstagramPage();
				break;
			case SocialNetwork.Twitter:
				SingletonMB<ViralityManager>.instance.OpenTwitterPage();
				break;
			case SocialNetwork.YouTube:
				SingletonMB<ViralityManager>.instance.OpenYouTubePage();
				break;
			}
		}

		protected IEnumerator DelayedUnlock() {
			// The real-time wait is not affected by Time.timeScale.
			yield return new WaitForSecondsRealtime(2f);

			SingletonMB<SkinManager>.instance.UnlockSkin(_data, true);
			SingletonMB<SkinManager>.instance.SetSelectedSkin(data);
		}
	}
}
