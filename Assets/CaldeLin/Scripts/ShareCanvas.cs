/*
 * Places the score text at the height where the world origin appears on screen. SayCheese writes
 * the current score into that text and asks the virality manager for a screenshot after a realtime
 * delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace CaldeLin
{
    public class ShareCanvas : MonoBehaviour
    {
        [SerializeField]
        private Text _scoreDisplay = default;

        private RectTransform _scoreRect;

        [SerializeField]
        private float _screenshotDelay = 0.5f;

        private void Awake()
        {
            // A viewport y of 0.6 gives an offset of (0.6 - 0.5) * 1920 = 192 units above the
            // canvas centre.
            Vector3 viewportPosition = Camera.main.WorldToViewportPoint(Vector3.zero);

            _scoreDisplay.rectTransform.anchoredPosition = new Vector2(0, (viewportPosition.y - 0.5f) * 1920); // 1920 is the height of reference resolution
        }

        // used to trigger a screenshot
        private void SayCheese()
        {
            _scoreDisplay.text = StatsManager.instance.currentScore.ToString();

            StartCoroutine(DelayedScreenshot());
        }

        private IEnumerator DelayedScreenshot()
        {
            // Realtime wait, so the screenshot still happens while timeScale is 0.
            yield return new WaitForSecondsRealtime(_screenshotDelay);

            ViralityManager.instance.CaptureScreenshot();
        }      
    }
}
