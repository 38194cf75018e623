/*
 * Pickup that reacts when an object tagged "Player" enters its 2D trigger: it adds its amount to
 * the StatsManager currency, raises a static event, plays an optional sound and places a pooled
 * particle effect at its own position. All instances share one particle pool by name, created in
 * Awake. Each time the object is enabled, its sprite fades from transparent to opaque over 0.1
 * seconds.
 */
using System.Collections;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit.Gameplay
{
    //-------------------------------------------------------------------------
    // CollectibleCurrency class
    //-------------------------------------------------------------------------
    
    public class CollectibleCurrency2D : Obstacle2D
    {
        // ---------------------------------------------------------------------
        // Delegate
        // ---------------------------------------------------------------------

        public delegate void OnCollected(CollectibleCurrency2D collectible);

        // ---------------------------------------------------------------------
        // Constants
        // ---------------------------------------------------------------------

        private const string PARTICLES_POOL_NAME = "CollectibleParticles";

        // ---------------------------------------------------------------------
        // Inspector Variables
        // ---------------------------------------------------------------------

        [SerializeField] private int _amount;
        [SerializeField] private string _sfxName;
        [SerializeField] private ParticleSystem _particlesPrefab;
        [SerializeField] private SpriteRenderer _spriteRenderer;

        // ---------------------------------------------------------------------
        // Events
        // ---------------------------------------------------------------------

        public static event OnCollected onCollected;

        // ---------------------------------------------------------------------
        // Unity Methods
        // ---------------------------------------------------------------------

        private void Awake()
        {
            // CreatePool returns early if the name already exists, so only the first collectible
            // to wake fills the shared pool with 5 instances, and its prefab serves every
            // collectible.
            if (_particlesPrefab != null)
            {
                SingletonMB<PoolManager>.instance.CreatePool(PARTICLES_POOL_NAME, _particlesPrefab, 5);
            }
        }

        // ---------------------------------------------------------------------
        // Methods
        // ---------------------------------------------------------------------

        protected override void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.CompareTag("Player"))
            {
                SingletonMB<StatsManager>.instance.AddCurrency(_amount);

                // The event is static, so one subscription hears pickups from every collectible,
                // and it fires after AddCurrency so handlers see the updated total.
                if (onCollected != null)
                {
                    onCollected.Invoke(this);
                }

                if (!string.IsNullOrEmpty(_sfxName))
                {
                    SingletonMB<SoundManager>.instance.PlaySfx(_sfxName);
                }

                if (_particlesPrefab != null)
                {
                    // GetInstance reactivates a stored instance, or instantiates a new one when
                    // the pool is empty.
                    ParticleSystem particles = SingletonMB<PoolManager>.instance.GetInstance<ParticleSystem>(PARTICLES_POOL_NAME);
                    particles.transform.position = transform.position;
                }
            }
        }

        private void OnEnable()
        {
            StartCoroutine(FadeIn());
        }

        private IEnumerator FadeIn()
        {
            Color color = _spriteRenderer.color;

            for (float t = 0f; t <= 0.1f; t += Time.deltaTime)
            {
                float alpha = Mathf.Lerp(0.0f, 1.0f, t / 0.1f);

                color = _spriteRenderer.color;
                color.a = alpha;
                _spriteRenderer.color = color;

                yield return null;
            }

            // The loop can end with alpha just under 1, since at 60 fps t grows by about 0.0167
            // per frame and can pass 0.1 without hitting it, so alpha is forced to 1 here; color
            // was re-read each frame, so other channel changes are kept.
            color.a = 1f;
            _spriteRenderer.color = color;
        }
    }
}
