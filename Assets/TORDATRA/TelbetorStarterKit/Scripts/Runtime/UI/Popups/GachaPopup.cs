/*
 * Abstract popup that plays a gacha roll. SetParameters picks a tick count between _minTicks and
 * _maxTicks and gets a skin sequence from the skin manager's RollGacha. OnShow runs GachaAnim,
 * which advances the sequence that many times and selects the skin it stops on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	public abstract class GachaPopup : Popup
	{
		#region Serialized variables

		[SerializeField]
		protected int _minTicks = 17;
		[SerializeField]
		protected int _maxTicks = 17;

		#endregion

		protected IEnumerator<SkinData> _skinterator;
		protected int _currentTicks;
		protected List<SkinData> _cachedGachaList = new List<SkinData>();

		#region Public methods

		public virtual void SetParameters(SkinData unlockedSkin)
		{
			// Adds 1 because the int Random.Range excludes its maximum; with both set to 17, the
			// count is 17.
			_currentTicks = UnityEngine.Random.Range (_minTicks, _maxTicks + 1);
			_skinterator = SingletonMB<SkinManager>.instance.RollGacha(unlockedSkin, _currentTicks, _cachedGachaList);
		}
		#endregion

		#region Protected methods
		
		protected override void OnShow ()
		{
			Canvas.ForceUpdateCanvases ();
			StartCoroutine (GachaAnim (_skinterator, _currentTicks));
		}
		

		protected virtual IEnumerator GachaAnim (IEnumerator<SkinData> skinIterator, int ticks)
		{	
			
			for (int i = 0; i < ticks; i++) {
				skinIterator.MoveNext();
			}
			
			SingletonMB<SkinManager>.instance.SetSelectedSkin(skinIterator.Current);
			_skinterator = null;
			yield return null;
		}
		#endregion
	}
}
