/*
 * Gun the player spins and fires during a stage. Update rotates it and fires on a tap, or while
 * the button is held for guns with a positive rpm. Shoot enforces cooldown and fire rate, and only
 * in-game shots spend ammo and raise events. It then plays effects and launches one bullet per
 * pellet across the spread. Override shots fire outside the game with bullet colliders disabled.
 * The equipped gun is the child GunData matched by name on skin selection and at each run, and
 * fever mode swaps in fever bullets and muzzle particles.
 */
using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class Gun : MonoBehaviour
{
    public static event Action onFire;
    public static event Action<int> onInGameFire;
    public static event Action<int> onAmmoChanged;

    /// <summary>
    /// Spin speed in degrees per second while a stage runs
    /// </summary>
    [SerializeField] private float _spinSpeed = 180f;
    [SerializeField] private float _muzzleParticlesLifetime = 1f;

    protected Rigidbody2D _rigidbody;
    protected Quaternion _initialRotation;
    protected Vector3 _initialPositionGun;
    protected GunData _currentGun;

    private int _ammo;
    /// <summary>
    /// Raised with onInGameFire, then incremented, so each in-game shot carries a new id.
    /// </summary>
    private int _bulletId;
    private bool _canFire = true;
    private bool _isSpinning;
    private bool _isOverridingShot;
    private bool _isInCooldown;
    private bool _isInFeverMode;
    /// <summary>
    /// Earliest Time.time for the next shot; only set for guns with a positive rpm.
    /// </summary>
    private float _nextFireTime;

    public GunData equippedGun => _currentGun;
    public int capacity => _currentGun.capacity;

    /// <summary>
    /// Shots left; negative when the gun has no capacity (infinite ammo)
    /// </summary>
    public int ammo => _ammo;

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        _initialRotation = transform.localRotation;
        // World position, restored by Clear.
        _initialPositionGun = transform.position;

        EquipSelectedGun();

        // Each subscription is removed in OnDestroy.
        SkinManager.onSkinSelected += OnGunSelected;
        SpinnyGunMode.onPlayInitialization += EquipSelectedGun;
        SpinnyGunMode.onEnterFieverMode += OnEnterFeverMode;
        SpinnyGunMode.onExitFieverMode += OnExitFeverMode;
    }

    private void OnDestroy()
    {
        SkinManager.onSkinSelected -= OnGunSelected;
        SpinnyGunMode.onPlayInitialization -= EquipSelectedGun;
        SpinnyGunMode.onEnterFieverMode -= OnEnterFeverMode;
        SpinnyGunMode.onExitFieverMode -= OnExitFeverMode;
    }

    private void Update()
    {
        if (_isSpinning)
        {
            transform.Rotate(0f, 0f, _spinSpeed * Time.deltaTime);
        }

        if (_isOverridingShot)
        {
            // Automatic guns try to fire every frame while overriding; the rpm check in Shoot
            // paces them.
            if (_currentGun.rpm > 0)
            {
                Shoot(false);
            }
        }
        else if (_canFire && _isSpinning && _ammo != 0 && Time.timeScale > 0f
            && (Input.GetMouseButtonDown(0) || (_currentGun.rpm > 0 && Input.GetMouseButton(0))))
        {
            // Reached only if firing is allowed, the gun spins, ammo is nonzero (infinite ammo is
            // -1) and time is not paused. A tap always fires; holding fires only guns with a
            // positive rpm.
            Shoot(true);
        }
    }

    public void canFire(bool value)
    {
        _canFire = value;
    }

    public void specificGunCooldown(bool value)
    {
        _isInCooldown = value;
    }

    public void StartSpin()
    {
        _isSpinning = true;
    }

    public void StopSpin(bool resetRotation)
    {
        _isSpinning = false;
        if (resetRotation)
        {
            transform.localRotation = _initialRotation;
        }
    }

    public void Reload(int bonusAmmo)
    {
        // Capacity 6 with bonus 2 gives 8; capacity 0 gives -1, which Shoot never decrements.
        _ammo = _currentGun.capacity > 0 ? _currentGun.capacity + bonusAmmo : -1;
        if (onAmmoChanged != null)
        {
            onAmmoChanged(_ammo);
        }
    }

    public void Clear()
    {
        StopSpin(true);
        StopFiring();
        transform.position = _initialPositionGun;
    }

    /// <summary>
    /// Shoots outside the game (no ammo, no hit results), and keeps shooting automatic guns until StopFiring
    /// </summary>
    public void OverrideGunShot()
    {
        _isOverridingShot = true;
        Shoot(false);
    }

    public void StopFiring()
    {
        _isOverridingShot = false;
    }

    protected void EquipGun(GunData gunData, bool playSound)
    {
        // Searches inactive children too and activates only the one whose name matches; if none
        // matches, all are hidden and _currentGun is unchanged.
        foreach (GunData data in GetComponentsInChildren<GunData>(true))
        {
            bool equipped = data.name == gunData.name;
            data.gameObject.SetActive(equipped);
            if (equipped)
            {
                _currentGun = data;
            }
        }

        foreach (SpriteRenderer spriteRenderer in _currentGun.GetComponentsInChildren<SpriteRenderer>(true))
        {
            spriteRenderer.color = Color.white;
        }

        if (playSound && _currentGun.reloadSound != null)
        {
            SoundManager.instance.PlaySfx(_currentGun.reloadSound);
        }
    }

    protected virtual void OnGunSelected(SkinData selectedSkin, string skinCategory)
    {
        if (skinCategory == "Gun")
        {
            EquipGun(((SGSkinData)selectedSkin).gunData, true);
        }
    }

    // Also at each run: a run plays the selected gun, not a locked one previewed in the inventory
    private void EquipSelectedGun()
    {
        EquipGun(((SGSkinData)SkinManager.instance.GetSelectedSkin("Gun")).gunData, false);
    }

    private void Shoot(bool ammoLogic)
    {
        // A blocked shot spends no ammo and raises no events.
        if (_isInCooldown || Time.time < _nextFireTime)
        {
            return;
        }

        GunData gun = _currentGun;
        if (gun.rpm > 0)
        {
            // An rpm of 600 gives 60 / 600 = 0.1 s between shots.
            _nextFireTime = Time.time + 60f / gun.rpm;
        }

        Bullet.Shell shell = null;
        if (gun.pellets > 1)
        {
            // Only multi-pellet guns get a shell, and all pellets of the shot share that one
            // instance.
            shell = new Bullet.Shell() { pelletsCount = gun.pellets };
        }

        if (ammoLogic)
        {
            // Infinite ammo (-1) is never decremented.
            if (_ammo > 0)
            {
                _ammo--;
                if (onAmmoChanged != null)
                {
                    onAmmoChanged(_ammo);
                }
            }

            // The mode then waits for this shot's hit result (a shell reports once all its pellets are done)
            if (onInGameFire != null)
            {
                onInGameFire(_bulletId);
            }
            _bulletId++;
        }

        if (onFire != null)
        {
            onFire();
        }

        // Fever visuals apply only to in-game shots.
        bool fever = ammoLogic && _isInFeverMode;
        GameObject muzzleParticles = fever && gun.feverMuzzleParticles != null ? gun.feverMuzzleParticles : gun.muzzleParticles;
        if (muzzleParticles != null)
        {
            Destroy(InstantiateMuzzleParticules(muzzleParticles), _muzzleParticlesLifetime);
        }
        foreach (ParticleSystem fx in gun._additionnalFX)
        {
            fx.Play();
        }
        if (gun.fireSound != null)
        {
            SoundManager.instance.PlaySfx(gun.fireSound, true, 1f, false, true);
        }

        Bullet bulletPrefab = fever && gun.feverBullet != null ? gun.feverBullet : gun.bullet;
        for (int i = 0; i < gun.pellets; i++)
        {
            // With 3 pellets and spreadAngle 30, the angles are -15, 0 and 15, so spreadAngle is
            // the full width; a single pellet flies straight.
            float angle = gun.pellets > 1 ? Mathf.Lerp(-gun.spreadAngle, gun.spreadAngle, (float)i / (gun.pellets - 1)) * 0.5f : 0f;
            LaunchBullet(bulletPrefab, gun.muzzle.position, transform.rotation * Quaternion.Euler(0f, 0f, angle), shell, ammoLogic);
        }
    }

    protected virtual Bullet LaunchBullet(Bullet bulletPrefab, Vector3 position, Quaternion direction, Bullet.Shell shell, bool ammoLogic)
    {
        Bullet bullet = PoolingManager<Bullet>.Instance.Get(bulletPrefab, position, direction);

        // Only in-game bullets report hits and misses
        foreach (Collider2D bulletCollider in bullet.GetComponentsInChildren<Collider2D>(true))
        {
            // Set on every launch, so a pooled bullet drops the collider state of its previous
            // use.
            bulletCollider.enabled = ammoLogic;
        }

        // Force follows the rotated local up axis, scaled by bulletForce.
        bullet.Launch(direction * Vector3.up * _currentGun.bulletForce, shell, ammoLogic);
        return bullet;
    }

    protected virtual GameObject InstantiateMuzzleParticules(GameObject particlePrefab)
    {
        // Parented to the muzzle, so the particles follow the spinning gun.
        return Instantiate(particlePrefab, _currentGun.muzzle.position, _currentGun.muzzle.rotation, _currentGun.muzzle);
    }

    private void OnEnterFeverMode(int streak)
    {
        _isInFeverMode = true;
    }

    private void OnExitFeverMode(int streak)
    {
        _isInFeverMode = false;
    }
}
