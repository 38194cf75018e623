/*
 * One row of the daily gift list: a localized day label formatted with the day number and, for a
 * currency reward, its amount. Both texts are optional. A reward that is not a CurrencyReward
 * leaves the currency text as it is.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	public class DailyGiftItem : MonoBehaviour
	{
		[SerializeField] protected Text _dayText;
		/// <summary>
		/// An int id passed directly to GetLocalizedString; its string is used as a format with the
		/// day number as argument {0}.
		/// </summary>
		[SerializeField] protected int _formatLocalizationId;

		[SerializeField] protected Text _currencyText;

		#region Public methods
		public virtual void SetParameters(int day, DailyGiftReward reward, bool isToday)
		{
			if (_dayText != null)
			{
				var formatString = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_formatLocalizationId);
				_dayText.text = string.Format(formatString, day);
			}

			CurrencyReward currencyReward;
			if (_currencyText != null)
			{
				
				if ((currencyReward = reward as CurrencyReward) != null)
				{
					_currencyText.text = currencyReward.amount.ToString();
				}

			}
		}
		
		public virtual void SetParameters(int day, DailyGiftReward reward, int currentDayReward, TimeSpan timeSpanUntilReward)
		{
			if (_dayText != null)
			{
				var formatString = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_formatLocalizationId);
				_dayText.text = string.Format(formatString, day);
			}

			CurrencyReward currencyReward;
			if (_currencyText != null)
			{
				
				if ((currencyReward = reward as CurrencyReward) != null)
				{
					_currencyText.text = currencyReward.amount.ToString();
				}

			}
		}
		#endregion
	}
}
