/*
 * Drives the cannon skin's visuals from Gun.onFire: each shot triggers the "Fire" animation and
 * keeps the wick particles burning until 2 seconds pass without another shot. Shots are ignored
 * while the premium popup is open, unless the gun sits under "GunUI". Subscriptions are added in
 * Awake and removed in OnDestroy.
 */
using UnityEngine;

public class CanonGunData : GunData {
	[SerializeField] Sprite _completeGunSprite;
	[SerializeField] Animator _animator;
	bool _isPremiumPopupOpen;
	[SerializeField] UnityEngine.ParticleSystem[] _wickParticles;
	bool _isFiring;
	float _t;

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

	void OnDisable() {
		// Unity stops coroutines on disable, so FireCooldown would never clear this flag itself.
		_isFiring = false;
	}

	public override Sprite GetSprite() {
		return _completeGunSprite;
	}

	void OnFire() {
		if (_isPremiumPopupOpen && transform.parent.name != "GunUI") {
			return;
		}
		if(!gameObject.activeInHierarchy) {
			return;
		}

		_animator.SetTrigger ("Fire");

		if(!_isFiring) {
			_isFiring = true;
			if(gameObject.activeInHierarchy) {
				StartCoroutine(FireCooldown(2f));
			}
		} else {
			// FireCooldown's loop reads _t, so resetting it makes the 2 seconds count from the
			// latest shot.
			_t = 0f;
		}
	}

	System.Collections.IEnumerator FireCooldown(float duration) {
		foreach(UnityEngine.ParticleSystem ps in _wickParticles) {
			ps.Play();
		}
		_t = 0f;
		while(_t < duration) {
			_t += UnityEngine.Time.deltaTime;
			yield return null;
		}
		foreach(UnityEngine.ParticleSystem ps in _wickParticles) {
			ps.Stop();
		}
		_isFiring = false;
	}

	void OnShowPopup(Vector3 pos) {
		_isPremiumPopupOpen = true;
		_isFiring = false;
	}

	void OnClosePopup() {
		_isPremiumPopupOpen = false;
	}
}
