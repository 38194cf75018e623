namespace TORDATRA.TelbetorStarterKit {
	/// <summary>
	/// What the device back button does on a Popup.
	/// </summary>
	public enum PopupBackButtonMode {
		MainButton,
		AdditionalButton,
		Close,
		/// <summary>
		/// None leaves the popup open and ignores the back key.
		/// </summary>
		None
	}
}
