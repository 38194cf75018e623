/*
 * Fades the header's canvas group out when play starts and back in after game over. Both fades run
 * as coroutines. A fade-out waits 0 s and lasts 0.1 s; a fade-in waits 2 s, then lasts 0.1 s. Each
 * fade first stops the opposite one, so the last event wins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class SGHeader : MonoBehaviour
{
    [SerializeField] private CanvasGroup _canvaGroup;
    private Coroutine fadeInCoroutine, fadeOutCoroutine;
    /// <summary>
    /// Alpha reached by the last completed fade. Each fade interpolates from this value, not from
    /// the canvas group's current alpha.
    /// </summary>
    private float alpha = 1;
    void Awake()
    {
        SpinnyGunMode.onGameOver += OnGameOver;
        SpinnyGunMode.onPlay += OnPlay;
    }

    void OnDestroy()
    {
        SpinnyGunMode.onGameOver -= OnGameOver;
        SpinnyGunMode.onPlay -= OnPlay;
    }

    private void OnPlay()
    {
        // A play event that arrives while a fade-out is already running is ignored.
        if (fadeOutCoroutine == null)
            fadeOutCoroutine = StartCoroutine(FadeOut(0.1f, 0f));
    }

    private void OnGameOver(bool isBestScore)
    {
        if (fadeInCoroutine == null)
            fadeInCoroutine = StartCoroutine(FadeIn(0.1f, 2f));
    }

    IEnumerator FadeOut(float duration, float initalWaitTime)
    {
        if (fadeInCoroutine != null)
        {
            StopCoroutine(fadeInCoroutine); fadeInCoroutine = null;
        }
        var t = 0.0f;
        while (t < initalWaitTime)
        {
            t += Time.deltaTime;
            yield return null;
        }
        t = 0.0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            // Example: with duration 0.1 and t = 0.05, the alpha is halfway between the stored
            // alpha and 0.
            var currentAlpha = Mathf.Lerp(alpha, 0, t / duration);
            _canvaGroup.alpha = currentAlpha;
            yield return null;
        }

        // Final snap. With a zero duration the loop never runs, so these lines alone set the end
        // state.
        _canvaGroup.alpha = 0;
        alpha = 0;
        fadeOutCoroutine = null;
    }

    IEnumerator FadeIn(float duration, float initalWaitTime)
    {
        if (fadeOutCoroutine != null)
        {
            StopCoroutine(fadeOutCoroutine); fadeOutCoroutine = null;
        }
        var t = 0.0f;
        while (t < initalWaitTime)
        {
            t += Time.deltaTime;
            yield return null;
        }
        t = 0.0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            var currentAlpha = Mathf.Lerp(alpha, 1, t / duration);
            _canvaGroup.alpha = currentAlpha;
            yield return null;
        }
        _canvaGroup.alpha = 1;
        alpha = 1;
        fadeInCoroutine = null;
    }
}
