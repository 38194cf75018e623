/*
 * Displays one mission block. It shows the objective text and a meter that reads the localized
 * Complete text when full. On completion it shows a check icon, hides the skip button and
 * recolours the reward background.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class MissionBlockView : MonoBehaviour 
{
	// Used for MissionBlock
	[SerializeField] private Text _objective;
	[SerializeField] private Button _skipBtn;
	[SerializeField] private MeterView _meter;
	[SerializeField] private GameObject _checkIcon;
	[SerializeField] private Image _rewardBackground;
	[SerializeField] private Color _completedColor = Color.white;

	public void Set(string objective, int current, int complete, bool isClaimed)
	{
		_objective.text = objective;

		string completeLocalizedString = LocalizationManager.instance.GetLocalizedString(LocalizationKey.Complete);
		_meter.SetFill(current, complete, completeLocalizedString);

		bool missionCompleted = (current == complete);
		_skipBtn.gameObject.SetActive(!missionCompleted);
		_checkIcon.SetActive(missionCompleted);
		// Incomplete missions always get a black reward background, whatever colours are
		// serialized.
		_rewardBackground.color = missionCompleted ? _completedColor : Color.black;
	}

}
