/*
 * Knife variant of GunData that hides its sprite for 0.15 seconds after each shot and marks the
 * parent Gun as cooling down during that time. It tracks whether the premium popup is open through
 * static popup events. While the popup is open, only a knife whose parent is named "GunUI" reacts
 * to shots.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class KnifeGunData : GunData
{
    private Gun _gun;
    private SpriteRenderer _spriteRenderer;

    private bool _isPremiumPopupOpen;

    private void Awake()
    {
        // GetComponentInParent also checks this object itself.
        _gun = transform.GetComponentInParent<Gun>();
        _spriteRenderer = GetComponentInChildren<SpriteRenderer>();

        // Gun.onFire is static, so every knife hears every gun's shot; OnFire filters out the ones
        // that don't apply.
        Gun.onFire += OnFire;

        SGPremiumSkinTestPopup.onShow += OnShowPopup;
        SGPremiumSkinTestPopup.onClose += OnClosePopup;
    }

    private void OnDestroy()
    {
        Gun.onFire -= OnFire;

        SGPremiumSkinTestPopup.onShow -= OnShowPopup;
        SGPremiumSkinTestPopup.onClose -= OnClosePopup;
    }

    private void OnDisable()
    {
        // A coroutine stops when its object is disabled, so this restores the sprite and clears
        // the cooldown that OnFireCooldown would otherwise leave set.
        _spriteRenderer.enabled = true;
        _gun.specificGunCooldown(false);
    }

    private void OnFire() 
    {
        if (!gameObject.activeInHierarchy) return;
        // While the popup is open, a knife outside the GunUI preview ignores the shot.
        if (_isPremiumPopupOpen && transform.parent.name != "GunUI") return; //If we are in the mannequin, dont

        StartCoroutine(OnFireCooldown(0.15f));
    }

    private void OnShowPopup(Vector3 pos) 
    {
        _isPremiumPopupOpen = true;
    }

    private void OnClosePopup() 
    {
        _isPremiumPopupOpen = false;
    }

    IEnumerator OnFireCooldown(float duration) 
    {
        _gun.specificGunCooldown(true);

        _spriteRenderer.enabled = false;

        float t = 0;

        // Counts frame time until the duration passes: at 60 fps, 0.15 s is about 9 frames.
        while (t < duration) 
        {
            t += Time.deltaTime;
            yield return null;
        }

        _spriteRenderer.enabled = true;

        _gun.specificGunCooldown(false);
    }

}
