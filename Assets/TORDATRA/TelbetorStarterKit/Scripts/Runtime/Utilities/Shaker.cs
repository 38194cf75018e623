/*
 * Shakes its transform by moving its local position to a random offset every frame for a set time,
 * then puts it back where it started. Calls made while a shake is running are ignored, not queued.
 */
using System.Collections;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public class Shaker : MonoBehaviour
    {
        // ---------------------------------------------------------------------
        // Inspector Variables
        // ---------------------------------------------------------------------

        [SerializeField] private float _shakeDuration = 0.8f;
        [SerializeField] private float _shakeAmount = 0.7f;

        // ---------------------------------------------------------------------
        // Member Variables
        // ---------------------------------------------------------------------

        private bool _isShaking;

        // --------------------------------------------------------------
        // Methods
        // --------------------------------------------------------------

        public void Shake()
        {
            if (!_isShaking)
            {
                StartCoroutine(ShakeCoroutine(_shakeDuration, _shakeAmount));
            }
        }

        public void Shake(float duration, float amount)
        {
            if (!_isShaking)
            {
                StartCoroutine(ShakeCoroutine(duration, amount));
            }
        }
        
        private IEnumerator ShakeCoroutine(float duration, float amount)
        {
            _isShaking = true;
            
            float currentTime = 0f;

            Transform current = transform;
            Vector3 initialPos = current.localPosition;

            // currentTime tracks progress from 0 to 1, not seconds: with duration 0.8, each frame
            // adds unscaledDeltaTime × 1.25, about 48 frames at 60 fps, and unscaled time keeps
            // the shake going even when Time.timeScale is 0.
            float durationInverse = 1f / duration;
            
            while (currentTime <= 1f)
            {
                // insideUnitCircle is a Vector2, so the z offset is 0 and the shake stays in the
                // local XY plane, reaching at most amount from the start position.
                Vector3 randomPos = Random.insideUnitCircle;
                current.localPosition = initialPos + randomPos * amount;

                yield return null;
                
                currentTime += Time.unscaledDeltaTime * durationInverse;
            }

            current.localPosition = initialPos;

            _isShaking = false;
        }
    }
}
