/*
 * Abstract button for a boolean setting. Subclasses supply GetValue and OnToggle. A click runs
 * OnToggle and then OnRefresh, and enabling the button also refreshes it, so the sprite and the
 * localized label follow the current value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Button to toggle a boolean value.
	/// Updates UI accordingly: text and sprite.
	/// </summary>
	public abstract class ToggleButton : ButtonController {
		[Header("Image")]
		#region Inspector properties
		[SerializeField] protected Image _image;
		[SerializeField] protected Sprite _onSprite;
		[SerializeField] protected Sprite _offSprite;
		#endregion

		[Header("Text")]
		#region Inspector properties
		[SerializeField] protected Text _text;
		[SerializeField] protected LocalizationKey _onTextId;
		[SerializeField] protected LocalizationKey _offTextId;
		#endregion

		protected abstract bool GetValue();
		protected abstract void OnToggle();

		protected override void Awake()
		{
			base.Awake();
			// Registered before OnRefresh, so the refresh reads the value after it has been
			// flipped.
			_button.onClick.AddListener(OnToggle);
			_button.onClick.AddListener(OnRefresh);
		}

		protected virtual void OnEnable()
		{
			OnRefresh();
		}

		protected virtual void OnRefresh()
		{
			var value = GetValue();
			_image.sprite = value ? _onSprite : _offSprite;
			_text.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(value ? _onTextId : _offTextId);
		}
	}
}
