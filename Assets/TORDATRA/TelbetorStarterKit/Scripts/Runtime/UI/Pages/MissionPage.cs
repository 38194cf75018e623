/*
 * Shows the day's missions, a bonus item fed with the claimed count, skipping by rewarded video
 * and a claim-all button. OnInitialize creates one item per MissionsPerDay slot. Each focus
 * refreshes the items from ProgressionManager's cached daily list and starts a once-per-second
 * timer coroutine that runs until OnHide clears _isFocused. When the daily mission ID changes, the
 * timer claims pending rewards and refreshes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public partial class MissionPage : Page
{
    [SerializeField]
    protected Button _claimButton = null;
    [SerializeField]
    protected MissionBonus _bonusMission = null;
    [SerializeField]
    private Transform _missionsLayout = null;
    [SerializeField]
    private MissionItem _missionItemPrefab = null;
    /// <summary>
    /// One item per daily slot, matched by index to GetCachedDailyMissions, which must hold at
    /// least this many entries.
    /// </summary>
    protected MissionItem[] _missionItems;
    private AchievementData[] _missionAchievementDatas;
    /// <summary>
    /// Daily mission ID last seen; RemainingTimeCoroutine compares it with the current ID to detect
    /// a change.
    /// </summary>
    private int _dayID;
    private bool _isFocused;

    protected override void OnInitialize()
    {
        base.OnInitialize();

        _missionItems = new MissionItem[ProgressionManager.instance.MissionsPerDay];
        for (int i = 0; i < _missionItems.Length; i++)
        {
            _missionItems[i] = Instantiate(_missionItemPrefab, _missionsLayout);

            // Per-iteration copy, so each lambda keeps its own slot index instead of the shared
            // loop variable.
            int indice = i;
            _missionItems[i].skipButton().onClick.AddListener(() => OnSkipItem(indice));
        }

        _claimButton.onClick.AddListener(OnClaimButton);

        _dayID = ProgressionManager.instance.GetDailyMissionID();

        AdsManager.instance.FetchRewardedVideo();
    }

    protected virtual void OnModeChanged(Mode newMode, Mode previousMode)
    {
    }

    protected override void OnFocused()
    {
        base.OnFocused();

        _isFocused = true;
        StartCoroutine(RemainingTimeCoroutine());
        Refresh();
    }

    /// <summary>
    /// Runs one tick, then starts a fresh copy of itself a second later, so the chain ends at the
    /// first tick after OnHide sets _isFocused to false.
    /// </summary>
    private IEnumerator RemainingTimeCoroutine()
    {
        if(_isFocused == false)
        {
            yield break;
        }

        TimeSpan remainingTime = ProgressionManager.instance.GetTimeBeforeNextDailyMission();
        int dayID = ProgressionManager.instance.GetDailyMissionID();

        if (_dayID != dayID)
        {
            _dayID = dayID;
            // Pending mission and global rewards are claimed before Refresh rebuilds the items.
            if (ProgressionManager.instance.HasClaimableMissions())
            {
                ProgressionManager.instance.ClaimAllMissions();
                ProgressionManager.instance.ClaimMissionGlobalReward();
            }
            Refresh();
        }

        for (int i = 0; i < _missionItems.Length; i++)
        {
            _missionItems[i].RefreshRemainingTime(remainingTime);
        }

        // WaitForSeconds uses scaled time, so the countdown stalls while Time.timeScale is 0.
        yield return new WaitForSeconds(1f);
        StartCoroutine(RemainingTimeCoroutine());
    }

    protected virtual void OnSkipSoftlaunch()
    {

    }

    protected virtual void Refresh()
    {
        int missionDone = 0;

        // Runs before the cached list is read; items are then filled from that list by index.
        ProgressionManager.instance.CheckMissionDay();

        AchievementData[] dailyMissions = ProgressionManager.instance.GetCachedDailyMissions();

        for (int i = 0; i < _missionItems.Length; i++)
        {
            MissionData data = (MissionData)dailyMissions[i];

            LocalizationKey description = data.Description;
            int progression = ProgressionManager.instance.GetMissionProgression(data);
            int objective = ProgressionManager.instance.GetMissionObjective(data);
            bool claimed = ProgressionManager.instance.GetMissionClaimed(data);
            bool skippable = data.Skippable;
            int reward = ProgressionManager.instance.GetMissionReward(data);

            _missionItems[i].Set(description, progression, objective, claimed, skippable, reward);

            // Two of three missions claimed gives the bonus Set(2, 3, ...).
            if (claimed) missionDone++;
        }

        int bonusReward = ProgressionManager.instance.GetGlobalMissionReward().CurrencyReward;
        bool bonusClaimed = ProgressionManager.instance.GetMissionGlobalClaim();

        _bonusMission.Set(missionDone, _missionItems.Length, bonusClaimed, bonusReward);
    }

    private void OnSkipItem(int index)
    {
        AdsManager.instance.ShowRewardedVideo(success =>
        {
            // The mission is looked up by slot index when the video ends, and Refresh is passed as
            // the callback after the skip.
            if (success)
                ProgressionManager.instance.SkipMission((MissionData)ProgressionManager.instance.GetCachedDailyMissions()[index], Refresh);
        });
    }

    private void OnClaimButton()
    {
        if (ProgressionManager.instance.HasClaimableMissions() == false)
        {
            return;
        }

        // The global reward is claimed here only when ClaimAllMissions returns false.
        if(ProgressionManager.instance.ClaimAllMissions() == false)
        {
            ProgressionManager.instance.ClaimMissionGlobalReward();
        }
        Refresh();
    }

    protected override void OnHide()
    {
        base.OnHide();
        _isFocused = false;
    }
}
