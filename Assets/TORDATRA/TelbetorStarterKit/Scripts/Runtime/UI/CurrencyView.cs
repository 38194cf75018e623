using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// A standard panel for currency display.
/// </summary>
public class CurrencyView : View {
	[SerializeField]
	private Text _currencyText = null;

	private void Awake() {
		// The current value is shown first, so the text is correct before the first change event
		// arrives.
		_currencyText.text = SingletonMB<StatsManager>.instance.currency.ToString();
		StatsManager.onCurrencyChanged += SetCurrency;
	}

	/// <summary>
	/// The event is static and outlives this view, so the handler must be removed when the view is
	/// destroyed.
	/// </summary>
	private void OnDestroy() {
		StatsManager.onCurrencyChanged -= SetCurrency;
	}

	/// <summary>
	/// Sets the currency.
	/// </summary>
	/// <param name="currency">Currency.</param>
	public void SetCurrency(int currency) {
		_currencyText.text = currency.ToString();
	}

	/// <summary>
	/// Sets the currency.
	/// </summary>
	/// <param name="currency">Currency.</param>
	public void SetCurrency(int currency, string format) {
		_currencyText.text = string.Format(format, currency);
	}
}
