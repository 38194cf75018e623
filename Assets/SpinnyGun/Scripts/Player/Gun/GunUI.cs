/*
 * A Gun subclass used as a preview inside the premium skin popup. Awake equips the selected "Gun"
 * skin, subscribes to skin and popup events, then deactivates the object. The popup's onShow
 * activates it and moves it into place, and onFire and onFireStop start and stop shooting.
 * Everything it owns or spawns (gun parts, bullets, muzzle effects) is moved onto the "GunUI"
 * layer, and bullets also get the "GunUI" sorting layer. OnDestroy removes every subscription made
 * in Awake.
 */
using UnityEngine;
using UnityEngine.Rendering;
using TORDATRA.TelbetorStarterKit;

public class GunUI : Gun
{
    private Vector3 _originalPos;

    private void Awake()
    {
        // Stores the starting pose in inherited fields; OnShowPopup later replaces the position.
        _rigidbody = GetComponent<Rigidbody2D>();
        _initialRotation = transform.localRotation;
        _initialPositionGun = transform.position;

        // Needs the selected "Gun" skin to be an SGSkinData: the `as` cast gives null for any
        // other type, and reading gunData then throws.
        SGSkinData skin = SkinManager.instance.GetSelectedSkin("Gun") as SGSkinData;
        EquipGun(skin.gunData, false);

        // Must run after EquipGun, because it relayers `_currentGun`.
        SetLayerGunUI();

        //Event
        SkinManager.onSkinSelected += OnGunSelected;

        SGPremiumSkinTestPopup.onShow += OnShowPopup;

        SGPremiumSkinTestPopup.onFire += OnFire;
        SGPremiumSkinTestPopup.onFireStop += OnFireStop;

        // Hidden until the popup's onShow. The static event subscriptions above stay in place
        // while the object is inactive.
        gameObject.SetActive(false);
    }

    private void SetLayerGunUI() {
        // Passing true includes inactive parts, so hidden pieces are relayered too.
        Transform[] allGunParts = _currentGun.GetComponentsInChildren<Transform>(true);

        foreach (Transform t in allGunParts) 
        {
            t.gameObject.layer = LayerMask.NameToLayer("GunUI");
        }
    }

    private void OnDestroy()
    {
        SkinManager.onSkinSelected -= OnGunSelected;
        SGPremiumSkinTestPopup.onShow -= OnShowPopup;
        SGPremiumSkinTestPopup.onFire -= OnFire;
        SGPremiumSkinTestPopup.onFireStop -= OnFireStop;
    }

    protected override void OnGunSelected(SkinData selectedSkin, string skinCategory)
    {
        // The base class swaps the gun first, and the new parts are then moved to the GunUI layer.
        base.OnGunSelected(selectedSkin, skinCategory);
        SetLayerGunUI();
    }

    private void OnShowPopup(Vector3 pos)
    {
        gameObject.SetActive(true);

        transform.position = pos;
        // Keeps the inherited reference position equal to where the popup placed the gun.
        _initialPositionGun = pos;
    }

    public void Hide() 
    {
        gameObject.SetActive(false);
    }
    private void OnFire() 
    {
        OverrideGunShot();
    }

    public void OnFireStop() 
    {
        StopFiring();
    }

    protected override Bullet LaunchBullet(Bullet bulletPrefab, Vector3 position, Quaternion direction, Bullet.Shell shell, bool ammoLogic)
    {
        Bullet bullet = base.LaunchBullet(bulletPrefab, position, direction, shell, ammoLogic);

        // Adds a SortingGroup only when there is none, so a bullet never gets a second one.
        if (bullet.gameObject.GetComponent<SortingGroup>() == null) 
        {
            bullet.gameObject.AddComponent<SortingGroup>();
        }

        bullet.gameObject.GetComponent<SortingGroup>().sortingLayerName = "GunUI";

        // Without true, inactive children of the bullet keep their old layer.
        Transform[] allBulletParts = bullet.GetComponentsInChildren<Transform>();

        //Layer
        foreach (Transform t in allBulletParts)
        {
            t.gameObject.layer = LayerMask.NameToLayer("GunUI");
        }

        return bullet;
    }

    /// <summary>
    /// Applies the same GunUI layering to muzzle effects.
    /// </summary>
    protected override GameObject InstantiateMuzzleParticules(GameObject particlePrefab) 
    {
        GameObject go = base.InstantiateMuzzleParticules(particlePrefab);

        Transform[] allMuzzleParts = go.GetComponentsInChildren<Transform>();

        //Layer
        foreach (Transform t in allMuzzleParts)
        {
            t.gameObject.layer = LayerMask.NameToLayer("GunUI");
        }

        return go;
    }
}
