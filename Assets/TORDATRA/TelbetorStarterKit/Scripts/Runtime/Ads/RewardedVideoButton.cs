/*
 * Button that plays a currency rewarded video on click. It asks the ads manager to fetch a video
 * on Awake, before any click can happen, and shows the reward amount as "+N" in an optional label,
 * so a reward of 50 reads "+50".
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	public class RewardedVideoButton : ButtonController {
		#region Inspector properties
		[SerializeField] private Text _amountText;
		#endregion

		protected override void Awake()
        {
	        base.Awake();
			_button.onClick.AddListener(Callback);
			SingletonMB<AdsManager>.instance.FetchRewardedVideo();
        }

        private void Start () 
		{
			if (_amountText != null)
				_amountText.text = string.Format ("+{0}", SingletonMB<AdsManager>.instance.rewardedVideoCurrency);
		}
		#region Private methods
		private void Callback()
		{
			Debug.Log ("qq  RewardedVideoButton -> Callback");
			SingletonMB<AdsManager>.instance.ShowCurrencyRewardedVideo (null);
		}
		#endregion
	}
}
