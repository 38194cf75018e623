namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// The IAP outcomes a popup can report, successes and failures.
	/// </summary>
	public enum IapPopupType
	{
		Purchase,
		Restore,
		Error,
		RestoreFailed
	}
}
