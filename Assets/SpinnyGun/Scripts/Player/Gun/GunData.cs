/*
 * Holds a gun's settings, set in the inspector, and exposes them through read-only properties: its
 * muzzle, ammo capacity, rate of fire, normal and fever bullets and muzzle effects, forces,
 * spread, sounds and haptics. Apart from the public `_additionnalFX` list, nothing in this class
 * changes these values at run time. Subclasses can override `muzzle` and `GetSprite` to supply
 * their own muzzle or image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class GunData : MonoBehaviour
{
    /// <summary>
    /// Protected so subclasses can use it directly; others read it through the virtual `muzzle`
    /// property.
    /// </summary>
    [SerializeField] protected Transform _muzzle = null;

    /// <summary>
    /// Number of bullets you can shoot before reloading
    /// </summary>
    [SerializeField] private int _capacity = 5;


    /// <summary>
    /// Rate of fire: The number of rounds a gun can fire per minute
    /// </summary>
    [SerializeField] private int _rpm = -1;

    [SerializeField] private Bullet _bullet = default;
    [SerializeField] private Bullet _feverBullet = default;
    [SerializeField] private GameObject _muzzleParticles = default;
    [SerializeField] private GameObject _feverMuzzleParticles = default;

    [SerializeField] private float _fireForce = 50f;
    [SerializeField] private float _bulletForce = 15f;

    [SerializeField] private float _spreadAngle = 0f;

    /// <summary>
    /// FormerlySerializedAs keeps values saved under the old field name "_sound", so prefabs made
    /// before the rename still load their clip.
    /// </summary>
    [SerializeField] [FormerlySerializedAs("_sound")] private AudioClip _fireSound = null;
    [SerializeField] private AudioClip _fireSoundStart = null;
    [SerializeField] private AudioClip _fireSoundLoop = null;
    [SerializeField] private AudioClip _fireSoundEnd = null;
    [SerializeField] private AudioClip _reloadSound = null;
    [SerializeField] private GunHaptic[] _taptics;

    /// <summary>
    /// Public and serialized, and it starts as an empty list rather than null.
    /// </summary>
    [SerializeField] public List<ParticleSystem> _additionnalFX = new List<ParticleSystem>();

    /// <summary>
    /// Defaults to one pellet per shot.
    /// </summary>
    [SerializeField] private int _pellets = 1;
    [SerializeField] private float _angularDrag = 1;
    [SerializeField] private bool _oneShotFX = true;
    [SerializeField] private bool _useBullets = true;
    [SerializeField] bool _impactSoundOnShop;

    public int capacity => _capacity;
    /// <summary>
    /// Holds the inspector value as is; it defaults to -1 when it is never set.
    /// </summary>
    public int rpm => _rpm;
    public float fireForce => _fireForce;

    public virtual Transform muzzle => _muzzle;
    public Bullet bullet => _bullet;
    public Bullet feverBullet => _feverBullet;
    public float bulletForce => _bulletForce;
    public GameObject muzzleParticles => _muzzleParticles;
    public GameObject feverMuzzleParticles => _feverMuzzleParticles;
    public float spreadAngle => _spreadAngle;
    public int pellets => _pellets;
    public float angularDrag => _angularDrag;
    public AudioClip fireSound => _fireSound;
    public AudioClip fireSoundStart => _fireSoundStart;
    public AudioClip fireSoundEnd => _fireSoundEnd;
    public AudioClip fireSoundLoop => _fireSoundLoop;
    public AudioClip reloadSound => _reloadSound;
    public GunHaptic[] taptics => _taptics;
    public bool oneShotFX => _oneShotFX;

    public bool useBullets => _useBullets;

    public bool impactSoundOnShop => _impactSoundOnShop;

    /// <summary>
    /// Virtual so a subclass can supply a sprite from somewhere else.
    /// </summary>
    public virtual Sprite GetSprite()
    {
        // Needs a SpriteRenderer on this object or on a child. Passing true also searches inactive
        // children, so a hidden sprite is still found.
        return GetComponentInChildren<SpriteRenderer>(true).sprite;
    }
}
