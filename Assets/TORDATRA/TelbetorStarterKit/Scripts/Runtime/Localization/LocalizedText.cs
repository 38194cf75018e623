/*
 * A UI Text whose string is looked up from the localization manager by key. It refreshes on every
 * enable and, if flagged in the inspector, whenever the language changes. _prevLanguage skips the
 * lookup when the language has not changed since the last refresh. With translation disabled, the
 * text stays as set by hand.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	public class LocalizedText : Text
	{
		#region Inspector properties
		[SerializeField,FormerlySerializedAs("_localizationId")] LocalizationKey _localizationId;
		[SerializeField] private bool _isListeningLanguageChange;
		[SerializeField, Tooltip("If checked, the text string should be filled manually and will not be based on the Localization Id.")]
		private bool _disableTranslation;
		#endregion

		/// <summary>
		/// Starts empty, so the first UpdateText with any non-empty language fills the text.
		/// </summary>
		private string _prevLanguage = string.Empty;
		
		#region MonoBehaviour methods
		protected override void Awake()
		{
			base.Awake();

			if(_isListeningLanguageChange)
			{
				SingletonMB<LocalizationManager>.instance.onLanguageChanged += UpdateText;
			}
		}

		protected override void OnDestroy()
		{
			if(_isListeningLanguageChange)
			{
				// Unsubscribes under the same flag as Awake, so subscribe and unsubscribe stay
				// paired.
				SingletonMB<LocalizationManager>.instance.onLanguageChanged -= UpdateText;
			}

			base.OnDestroy();
		}
		
		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateText(SingletonMB<LocalizationManager>.instance.language);
		}
        #endregion

        #region Private methods

        private void UpdateText(string language)
        {
            if (_disableTranslation || language.Equals(_prevLanguage))
            {
	            return;
            }
            	
            _prevLanguage = language;
            this.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(this._localizationId);
		}
		#endregion

		#region Public methods
		
		public string GetLocalizedString()
		{
			return SingletonMB<LocalizationManager>.instance.GetLocalizedString(_localizationId);
		}

		#endregion
	}
}
