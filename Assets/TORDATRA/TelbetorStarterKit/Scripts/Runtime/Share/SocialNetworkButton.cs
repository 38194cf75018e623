/*
 * Button that opens the page of the social network chosen in the inspector. Each enum value maps
 * to the matching virality manager call.
 */
namespace TORDATRA.TelbetorStarterKit
{
	using UnityEngine;

	public class SocialNetworkButton : ButtonController {
		#region Inspector properties
		[SerializeField] private SocialNetwork _socialNetwork;
		#endregion

        #region Protected methods
        protected override void Awake()
		{
			base.Awake();
			_button.onClick.AddListener(OnPressed);
		}
        #endregion

		#region Private methods
		private void OnPressed()
		{
			// The choice is read at click time, so a change to _socialNetwork after Awake still
			// takes effect; a value with no case does nothing.
			switch(_socialNetwork)
			{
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
		#endregion
	}
}
