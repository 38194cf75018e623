namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Social networks whose page ViralityManager opens.
	/// </summary>
	public enum SocialNetwork
	{
		/// <summary>
		/// Serialized fields of this type keep the integer index, so reordering changes them.
		/// </summary>
		Facebook,
		Instagram,
		Twitter,
		YouTube
	}
}
