namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Kinds of haptic feedback played by Vibration.Haptic.
	/// </summary>
	public static class Haptic
	{
		public enum FeedbackMode
		{
			/// <summary>
			/// The values index the duration and amplitude tables of Vibration.
			/// </summary>
			Selection
		}
	}
}
