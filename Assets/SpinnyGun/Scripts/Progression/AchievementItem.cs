/*
 * Row view for one achievement. Set fills the localized description, the reward and XP texts, the
 * claimed state and the progress bar. A completed achievement swaps the skip button for a check
 * icon and takes the completed background color.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;
using System;

public class AchievementItem : MonoBehaviour
{
    // Used for AchievementsPage
    [SerializeField] private Text _description;
    [SerializeField] private Button _skipBtn;
    [SerializeField] private GameObject _skipGameObject;
    [SerializeField] private MissionFillBar _fillBar;
    [SerializeField] private GameObject _checkIcon;
    [SerializeField] private Image _rewardBackground;
    [SerializeField] private Text _rewardText;
    [SerializeField] private Text _xpText;
    [SerializeField] private Color _completedColor = Color.white;
    [SerializeField] private Color _uncompletedColor;
    [SerializeField] private GameObject _notClaimedObject;
    [SerializeField] private GameObject _claimedObject;

    public Button skipButton()
    {
        return _skipBtn;
    }

    public void Set(LocalizationKey description, int progress, int objective, bool claimed, int rewardAmount, int xpAmount, bool skipped)
    {
        if (objective == 1)
        {
            // An objective of 1 uses the key named with Singular appended; Enum.Parse throws if no
            // such key exists.
            description = (LocalizationKey)Enum.Parse(typeof(LocalizationKey), description + "Singular");
        }
        // The objective fills the format's {0}.
        _description.text = string.Format(LocalizationManager.instance.GetLocalizedString(description), objective);
        _rewardText.text = rewardAmount.ToString();
        _xpText.text = xpAmount.ToString();

        _notClaimedObject.SetActive(!claimed);
        _claimedObject.SetActive(claimed);

        if (skipped)
        {
            // A skipped achievement shows as complete.
            progress = objective;
        }
        // Progress 7 with objective 5 becomes 5, so the row counts as completed.
        progress = Mathf.Min(progress, objective);
        _fillBar.SetFill(progress, objective);

        bool achievementCompleted = (progress == objective);
        _skipGameObject.SetActive(!achievementCompleted);
        _checkIcon.SetActive(achievementCompleted);

        _rewardBackground.color = achievementCompleted ? _completedColor : _uncompletedColor;
    }
}
