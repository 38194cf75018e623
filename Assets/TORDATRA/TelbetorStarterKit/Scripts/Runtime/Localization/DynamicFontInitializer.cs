/*
 * Requests dynamic font glyphs for the localized strings of child LocalizedTexts that use best
 * fit, either on Awake when the inspector flag is set or when PreAllocate is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	public class DynamicFontInitializer : MonoBehaviour
	{
		#region Inspector properties
		[SerializeField] private bool _preAllocateOnAwake;
		#endregion

        #region MonoBehaviour methods
        protected virtual void Awake()
		{
			if (_preAllocateOnAwake) {
				PreAllocate ();
			}
		}
        #endregion

		#region Public methods
		public virtual void PreAllocate()
		{
			var locTexts = GetComponentsInChildren<LocalizedText>(true);
			if (locTexts == null)
				return;
			foreach (var locText in locTexts) 
			{
				if (locText.resizeTextForBestFit) {
					// Requests the glyphs at resizeTextMaxSize, the largest size best fit may
					// pick.
					locText.font.RequestCharactersInTexture (locText.GetLocalizedString(), locText.resizeTextMaxSize, locText.fontStyle);
				}
			}
		}
		#endregion
	}
}
