/*
 * Returns its ParticleSystem to the named pool once the system's main duration has passed, counted
 * in scaled time from each enable, so an effect handed out by GetInstance recycles itself.
 */
using System.Collections;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    [RequireComponent(typeof(ParticleSystem))]
    public class PoolableParticles : MonoBehaviour
    {
        [SerializeField] private string _poolName;

        private ParticleSystem _particles;

        private void Awake()
        {
            _particles = GetComponent<ParticleSystem>();
        }

        private void OnEnable()
        {
            StartCoroutine(Free());
        }

        private IEnumerator Free()
        {
            yield return new WaitForSeconds(_particles.main.duration);
            SingletonMB<PoolManager>.instance.FreeInstance(_particles, _poolName);
        }
    }
}
