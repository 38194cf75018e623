/*
 * Plays the crossbow skin's "Fire" animation on each Gun.onFire while the object is active in the
 * hierarchy. Shots are skipped while the premium popup is open, unless the gun is parented under
 * "GunUI".
 */
using UnityEngine;

public class CrossbowGunData : GunData {
	[SerializeField] Sprite _completeGunSprite;
	[SerializeField] Animator _animator;
	bool _isPremiumPopupOpen;

	public void Awake() {
		Gun.onFire += OnFire;
		SGPremiumSkinTestPopup.onShow += OnShowPopup;
		SGPremiumSkinTestPopup.onClose += OnClosePopup;
	}

	public void OnDestroy() {
		Gun.onFire -= OnFire;
		SGPremiumSkinTestPopup.onShow -= OnShowPopup;
		SGPremiumSkinTestPopup.onClose -= OnClosePopup;
	}

	public override Sprite GetSprite() {
		return _completeGunSprite;
	}

	void OnFire() {
		if (_isPremiumPopupOpen && transform.parent.name != "GunUI") {
			return;
		}
		if(gameObject.activeInHierarchy) {
			_animator.SetTrigger ("Fire");
		}
	}

	void OnShowPopup(Vector3 pos) {
		_isPremiumPopupOpen = true;
	}

	void OnClosePopup() {
		_isPremiumPopupOpen = false;
	}
}
