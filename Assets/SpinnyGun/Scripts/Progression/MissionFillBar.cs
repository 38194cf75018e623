/*
 * Writes current/max into a label, or completeText once exactly full. It sets the Image fillAmount
 * to the ratio clamped to 0..1, so 5/5 shows completeText and fills fully.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionFillBar : MonoBehaviour
{
	[SerializeField] private Text _text;
    [SerializeField] private Image _filling;

    public void SetFill(int current, int max, string completeText = null)
    {
    	float fill = (float) current / (float) max;
        _text.text = (fill == 1 && completeText != null) ? completeText : $"{current}/{max}";
        _filling.fillAmount = Mathf.Clamp01(fill);
    }
}
