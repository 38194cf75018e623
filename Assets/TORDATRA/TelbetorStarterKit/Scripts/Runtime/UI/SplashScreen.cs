/*
 * Keeps the splash image visible for _displayDuration real-time seconds, then fades its alpha from
 * 1 to 0 over _fadeOutDuration and deactivates the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SplashScreen : MonoBehaviour {
    private Image _image;

	[SerializeField]
	private float _displayDuration = 0.5f;

	[SerializeField]
	private float _fadeOutDuration = 1f;

	private void Awake() {
		_image = GetComponent<Image>();
	}

	private IEnumerator Start() {
		yield return new WaitForSecondsRealtime(_displayDuration);

        StartCoroutine(FadeOut(_fadeOutDuration));
	}

    IEnumerator FadeOut(float duration)
	{
		Color imgColor = _image.color;
		float t = 0;
		while (t < duration)
		{
			imgColor.a = Mathf.Lerp(1f, 0f, t / duration);
			_image.color = imgColor;
			// Advances by scaled Time.deltaTime, so the fade follows Time.timeScale while the
			// initial hold does not.
			t += Time.deltaTime;
			yield return null;
		}
		imgColor.a = 0f;
		_image.color = imgColor;

		gameObject.SetActive(false);
    }
}
