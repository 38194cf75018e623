/*
 * Shows one skin's lock state by toggling separate lock and unlock objects, and clicking it
 * selects that skin in SkinManager. Init binds the skin and adds the click listener. Awake calls
 * Init for a skin preset in the inspector; otherwise code must call Init.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit {
	/// <summary>
	/// UI for a single SkinData + its own button.
	/// </summary>
	public class SkinItemView : MonoBehaviour {
		[SerializeField]
		protected GameObject _lock = null;

		[SerializeField]
		protected GameObject _unlock = null;

		[SerializeField]
		protected Button _button = null;

		[FormerlySerializedAs("_skinData"), SerializeField, Tooltip("Skin Data to preset on this item (if null, it has to be set through code).")]
		protected SkinData _data = null;

		public SkinData data { get { return _data; } set { _data = value; } }

		protected virtual void Awake() {
			if (_data != null) {
				Init(_data);
			}
		}

		public virtual void Init(SkinData skinData) {
			data = skinData;
			RefreshLockStatus();

			_button.onClick.AddListener(OnClick);
		}

		protected virtual void OnClick() {
			SingletonMB<SkinManager>.instance.SetSelectedSkin(data);
		}

		public virtual void RefreshLockStatus() {
			if (_lock != null && data != null) {
				_lock.SetActive(!data.isUnlocked);
			}

			if (_unlock != null && data != null) {
				_unlock.SetActive(data.isUnlocked);
			}
		}

		/// <summary>
		/// Returns null when the bound data is not a T.
		/// </summary>
		protected T GetData<T>() where T : SkinData {
			return data as T;
		}
	}
}
