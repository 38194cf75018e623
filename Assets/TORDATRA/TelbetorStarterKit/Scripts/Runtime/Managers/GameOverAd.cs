namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// The ad shown at a game over.
	/// </summary>
	public enum GameOverAd
	{
		/// <summary>
		/// Only a starting value; UpdateGameOverCount always returns one of the other three.
		/// </summary>
		None,
		Interstitial,
		RewardedVideo,
		CrossPromo
	}
}
