/*
 * Fits this RectTransform to the area returned by GetSafeArea and converts pixel insets to canvas
 * units through the CanvasScaler's reference height. Update reapplies the fit when that area
 * changes, but only during the first five seconds after Awake. Optionally it enlarges an
 * orthographic main camera by the used margin and sets the scaler's match value by aspect ratio.
 * The Update after that broadcasts the scaler's width through OnWidthMatched.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SafeAreaAdapter : MonoBehaviour {
	[SerializeField]
	private bool shouldSetMatchHeight = false;

	[SerializeField]
	private bool _applyToMainOrthographicCamera = false;

	private RectTransform _viewport;
	private CanvasScaler _scaler;

	private bool shouldTriggerSizeChanged = false;
	public static Action<float> OnWidthMatched;

	private Rect _lastSafeArea = new Rect(0, 0, 0, 0);
	private bool _initialSafeAreaCheck = true;

	private void Awake() {
		_viewport = transform as RectTransform;
		_scaler = GetComponent<CanvasScaler>();
		if (_scaler == null) _scaler = GetComponentInParent<CanvasScaler>();

		StartCoroutine(InitialSafeAreaCheck());
	}

	private IEnumerator InitialSafeAreaCheck() {
		yield return new WaitForSeconds(5);
		_initialSafeAreaCheck = false;
	}

	void Update() {
		if (!_initialSafeAreaCheck) return;

		// Fires on the Update after ApplySafeArea set the flag, not inside ApplySafeArea itself.
		if (shouldTriggerSizeChanged && OnWidthMatched != null)
			OnWidthMatched(_scaler.GetComponent<RectTransform>().sizeDelta.x);
		shouldTriggerSizeChanged = false;

		Rect safeArea = GetSafeArea();

		if (safeArea != _lastSafeArea)
			ApplySafeArea(safeArea);
	}

	/// <summary>
	/// Returns the full screen rectangle, so every inset computed from it is zero.
	/// </summary>
	Rect GetSafeArea() {
		float x = 0;
		float y = 0;

		float width = Screen.width;
		float height = Screen.height;

		return new Rect(x, y, width, height);
	}

	void ApplySafeArea(Rect area) {
		Vector2 min;
		min.x = area.x;
		min.y = Screen.height - (area.y + area.height);

		Vector2 max;
		max.x = -Screen.width + (area.x + area.width);
		max.y = -area.y;

		// Example: a reference height of 1920 on a 960-pixel screen gives 2, so a 30-pixel inset
		// becomes 60 canvas units.
		float correctionRatio = _scaler.referenceResolution.y / Screen.height;

		_viewport.offsetMin = min * correctionRatio;
		_viewport.offsetMax = max * correctionRatio;

		_lastSafeArea = area;

		if (_applyToMainOrthographicCamera) {
			Camera mainCamera = Camera.main;
			if (!mainCamera.orthographic) return;

			float usedArea = Mathf.Max(area.y, Screen.height - (area.y + area.height));
			float orthographicSizeCorrection = usedArea * (mainCamera.orthographicSize * 2) / Screen.height;
			mainCamera.orthographicSize += orthographicSizeCorrection;
		}

		if (shouldSetMatchHeight) {
			// Taller than 2:1 (for example 1080x2340) weighs width and height equally; otherwise
			// the scaler matches height fully.
			if ((float)Screen.height / (float)Screen.width > 2f)
				_scaler.matchWidthOrHeight = 0.5f;
			else
				_scaler.matchWidthOrHeight = 1.0f;

			shouldTriggerSizeChanged = true;
		}
	}
}
