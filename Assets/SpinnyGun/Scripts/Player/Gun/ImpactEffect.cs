using UnityEngine;

public class ImpactEffect : MonoBehaviour {

    /// <summary>
    /// Needs a ParticleSystem on this object or a child, otherwise Start throws.
    /// </summary>
    void Start() {
        // Removes itself once its particles are done
        Destroy(gameObject, GetComponentInChildren<ParticleSystem>().main.duration);
    }
}
