/*
 * Displays the bonus mission. Once claimed, only the claimed object is shown. Otherwise it fills
 * the bar, shows the reward amount, and switches the colour, check mark and bar width on
 * completion.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class MissionBonus : MonoBehaviour 
{
	[SerializeField] private Text _objective;
	[SerializeField] private Text _rewardText;
	[SerializeField] private MissionFillBar _missionBar;
	[SerializeField] private RectTransform _missionBarRectTransform;
	[SerializeField] private GameObject _claimedObj;
	[SerializeField] private GameObject _notClaimedObj;
	[SerializeField] private Color _uncompletedColor;
	[SerializeField] private Color _completedColor;
	[SerializeField] private Image _rewardBG;
	[SerializeField] private GameObject _check;
	[SerializeField] private float _missionBarOffset = -95f;
	
	public void Set(int current, int complete, bool isClaimed, int reward)
	{
		// The claimed branch touches only the two toggles, so the bar, texts and colours keep
		// their previous values.
		if (isClaimed)
		{
			_claimedObj.SetActive(true);
			_notClaimedObj.SetActive(false);
		}
		else
		{
			_claimedObj.SetActive(false);
			_notClaimedObj.SetActive(true);
			_missionBar.SetFill(current, complete);
			
			_rewardText.text = reward.ToString();

			// Completion means current equals complete exactly.
			if (complete == current)
			{
				_rewardBG.color = _completedColor;

			// Moves the bar's right edge by _missionBarOffset (-95 by default); the incomplete
			// branch puts it back to 0.
			_missionBarRectTransform.offsetMax = new Vector2(_missionBarOffset, _missionBarRectTransform.offsetMax.y);
				_check.SetActive(true);
			}
			else
			{
				_rewardBG.color = _uncompletedColor;
				_missionBarRectTransform.offsetMax = new Vector2(0, _missionBarRectTransform.offsetMax.y);
				_check.SetActive(false);
			}
		}
	}
}
