/*
 * Shows progress as current/max text and moves a fill rect's right edge to match the filled
 * fraction.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class MeterView : MonoBehaviour {

	[SerializeField] private Text _meterText;

	[SerializeField] private RectTransform _filling;

	private float? _initialRightMargin;
	
	public void SetFill(int current, int max, string completeText = null)
	{
		float fill = (float)current / (float)max;
		_meterText.text = (fill == 1 && completeText != null) ? completeText : $"{current}/{max}";

		Vector2 offsetMax = _filling.offsetMax;
		if (!_initialRightMargin.HasValue)
		{
			_initialRightMargin = _filling.offsetMax.x;
		}

		// The right edge is cached on the first call, so later calls start from the original
		// margin. At 3/4, t is 0.25, a quarter of the way from full to empty.
		offsetMax.x = Mathf.Lerp(-_filling.offsetMin.x, _initialRightMargin.Value, 1 - fill);

		_filling.offsetMax = offsetMax;
	}

}
