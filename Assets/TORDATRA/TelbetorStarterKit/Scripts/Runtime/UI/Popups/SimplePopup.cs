namespace TORDATRA.TelbetorStarterKit {
	/// <summary>
	/// A simple popup to display a text (title, content) and provide two buttons with their action and texts.
	/// </summary>
	public sealed class SimplePopup : Popup {
		private string _title;
		private string _text;
		private string _mainBtn;
		private string _additionalBtn;

		/// <summary>
		/// The texts are only stored here. They are applied on the next Show, so call this before
		/// showing.
		/// </summary>
		public void SetTexts(string title, string text, string mainBtnText, string additionalBtnText) {
			_title = title;
			_text = text;
			_mainBtn = mainBtnText;
			_additionalBtn = additionalBtnText;
		}

		protected override void OnShow() {
			_titleTextUI.text = _title;
			_contentTextUI.text = _text;
			_mainBtnText.text = _mainBtn ?? "OK";
			_additionalBtnText.text = _additionalBtn;

			// Only null hides an element; an empty string keeps it visible.
			SetUIElementsActive(_title != null, _text != null, _mainBtn != null, _additionalBtn != null);
		}
	}
}
