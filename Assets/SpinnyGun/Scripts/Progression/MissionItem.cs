/*
 * Renders one mission row. Once claimed, Set shows only the claimed object. Otherwise it picks a
 * singular or plural localized objective and formats the target into it. It then fills the bar
 * with progress capped at the target and sets the skip button, check icon and reward colour by
 * completion. Separate methods update a countdown label and give the skip button and the coin
 * icon's world position.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;
using System;
using TMPro;
using System.Linq;

public class MissionItem : MonoBehaviour
{
    // Used for MissionBar
    [SerializeField] private Text _objective;
    [SerializeField] private Button _skipBtn;
    [SerializeField] private GameObject _skipGameObject;
    [SerializeField] private MissionFillBar _fillBar;
    [SerializeField] private GameObject _checkIcon;
    [SerializeField] private Image _rewardBackground;
    [SerializeField] private Text _rewardText;
    [SerializeField] private Color _completedColor = Color.white;
    [SerializeField] private Color _uncompletedColor;
    [SerializeField] private GameObject _notClaimedObject;
    [SerializeField] private GameObject _claimedObject;
    [SerializeField] private Text _timeRemainingAmount;
    [SerializeField] private Image _coinImg;


    /// <summary>
    /// Returns the serialized skip button itself, for example to attach click listeners.
    /// </summary>
    public Button skipButton()
    {
        return _skipBtn;
    }

    public void Set(LocalizationKey objective, int current, int complete, bool isClaimed, bool isSkippable, int reward)
    {
        if (!isClaimed)
        {
            _notClaimedObject.SetActive(true);
            _claimedObject.SetActive(false);

            string localString;
            // A target of 1 looks up the enum member named after the objective plus "Singular". If
            // that lookup returns null, it uses the plural text.
            if (complete == 1)
            {
                string singularLocalizedString = LocalizationManager.instance.GetLocalizedString((LocalizationKey)Enum.Parse(typeof(LocalizationKey), objective + "Singular"));
                if (singularLocalizedString != null)
                {
                    localString = singularLocalizedString;
                }
                else
                {
                    localString = LocalizationManager.instance.GetLocalizedString(objective);
                }
            }
            else
            {
                localString = LocalizationManager.instance.GetLocalizedString(objective);
            }
            // The target count fills the {0} placeholder of the chosen text.
            _objective.text = string.Format(localString, complete);
            _fillBar.gameObject.SetActive(true);

            // Capping progress means 7 of 5 shows 5/5 and counts as completed below.
            current = Mathf.Min(current, complete);
            _fillBar.SetFill(current, complete);

            _rewardText.text = reward.ToString();

            bool missionCompleted = (current == complete);
            // The skip control appears only for skippable missions that are not yet completed.
            if (isSkippable)
            {
                _skipGameObject.SetActive(!missionCompleted);
            }
            else
            {
                _skipGameObject.SetActive(false);
            }
            _checkIcon.SetActive(missionCompleted);

            _rewardBackground.color = missionCompleted ? _completedColor : _uncompletedColor;
        }
        else
        {
            _notClaimedObject.SetActive(false);
            _claimedObject.SetActive(true);
        }
    }

    public void RefreshRemainingTime(TimeSpan remainingTime)
    {
        // Only hours, minutes and seconds are printed, so whole days drop out: 26 hours shows as
        // 02:00:00.
        _timeRemainingAmount.text = string.Format("{0:00}:{1:00}:{2:00}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
    }

    /// <summary>
    /// World-space position of the coin icon's transform.
    /// </summary>
    public Vector3 GetCoinIconPosition()
    {
        return _coinImg.transform.position;
    }
}
