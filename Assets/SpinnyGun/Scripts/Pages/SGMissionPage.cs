/*
 * Mission page that feeds game events into achievement counters and keeps the gun-unlock mission
 * enabled only while enough locked skins remain to finish it. On initialize it subscribes to
 * mission-claim and skin-unlock events, which OnDestroy removes, and looks up the claim button's
 * CanvasGroup. Refresh copies the daily missions from ProgressionManager into the mission items,
 * counts claims for the bonus mission and dims the claim button when nothing is claimable. It also
 * returns the screen positions of mission and global reward coins, and it opens itself when the
 * mode goes from game to softlaunch.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGMissionPage : MissionPage
{
    private CanvasGroup _claimBtnCanvas;

    [SerializeField]
    private Image _globalRewardCoinImg;


    private void OnMissionClaimed(AchievementData mission)
    {
        SGAchievements.Increment(SGAchievements.AchievementType.DoMissions, 1);
    }



    private void OnGlobalMissionClaimed(GlobalMissionReward globalMissionReward)
    {
        SGAchievements.Increment(SGAchievements.AchievementType.DoMissions, 1);
    }

    /// <summary>
    /// The events are static, so these handlers stay subscribed until OnDestroy removes them;
    /// without that they would keep firing into a destroyed page.
    /// </summary>
    protected override void OnInitialize()
    {
        SingletonMB<ProgressionManager>.instance.SetMissionEnable("UnlockGuns", true);

        ProgressionManager.onMissionClaimed += OnMissionClaimed;
        ProgressionManager.onGlobalMissionClaimed += OnGlobalMissionClaimed;
        SkinManager.onSkinUnlocked += OnSkinUnlocked;

        base.OnInitialize();

        // Refresh uses this CanvasGroup to toggle the claim button.
        if (_claimButton != null)
        {
            _claimBtnCanvas = _claimButton.GetComponent<CanvasGroup>();
        }
    }

    private void OnDestroy()
    {
        ProgressionManager.onMissionClaimed -= OnMissionClaimed;
        ProgressionManager.onGlobalMissionClaimed -= OnGlobalMissionClaimed;
        SkinManager.onSkinUnlocked -= OnSkinUnlocked;
    }

    private void OnSkinUnlocked(SkinData unlockedSkin, bool isGacha)
    {
        SGAchievements.Increment(SGAchievements.AchievementType.UnlockSkin, 1);
    }

    protected override void OnFocused()
    {
        base.OnFocused();
        CheckUnlockedSkinsNumber();
    }

    /// <summary>
    /// Compares the unlocks still needed with the locked skins left. For example, objective 5 with
    /// progression 2 needs 3 more unlocks; with only 2 locked skins in "Default", the mission is
    /// disabled.
    /// </summary>
    private void CheckUnlockedSkinsNumber()
    {
        AchievementData unlockGunsMission = SingletonMB<ProgressionManager>.instance.GetMission("UnlockGuns");
        int currentLevel = SingletonMB<ProgressionManager>.instance.GetMissionLevel(unlockGunsMission);
        int objective = unlockGunsMission.Levels[currentLevel].Objective;
        int progression = SingletonMB<ProgressionManager>.instance.GetMissionProgression(unlockGunsMission);
        int trueObjective = objective - progression;


        if (SingletonMB<SkinManager>.instance.GetLockedSkinsCount("Default") < trueObjective)
        {
            SingletonMB<ProgressionManager>.instance.SetMissionEnable("UnlockGuns", false);
        }
        else
        {
            SingletonMB<ProgressionManager>.instance.SetMissionEnable("UnlockGuns", true);
        }
    }

    protected override void Refresh()
    {
        int claimedCount = 0;
        SingletonMB<ProgressionManager>.instance.CheckMissionDay();
        AchievementData[] dailyMissions = SingletonMB<ProgressionManager>.instance.GetCachedDailyMissions();
        // Expects at least as many daily missions as items, each one a MissionData, or the cast
        // throws.
        for (int i = 0; i < _missionItems.Length; i++)
        {
            MissionData dailyMission = (MissionData)dailyMissions[i];
            LocalizationKey descriptionLocKey = dailyMission.Description;
            int progression = SingletonMB<ProgressionManager>.instance.GetMissionProgression(dailyMission);
            int objective = SingletonMB<ProgressionManager>.instance.GetMissionObjective(dailyMission);
            bool isClaimed = SingletonMB<ProgressionManager>.instance.GetMissionClaimed(dailyMission);
            bool isSkippable = dailyMission.Skippable;
            int xpReward = SingletonMB<ProgressionManager>.instance.GetMissionReward(dailyMission);
            _missionItems[i].Set(descriptionLocKey, progression, objective, isClaimed, isSkippable, xpReward);
            if (isClaimed)
                claimedCount++;
        }

        int globalXpReward = SingletonMB<ProgressionManager>.instance.GetGlobalMissionReward().XpReward;
        bool isGlobalClaimed = SingletonMB<ProgressionManager>.instance.GetMissionGlobalClaim();
        // The bonus mission shows claimed against total, e.g. 2 of 3 items claimed.
        _bonusMission.Set(claimedCount, _missionItems.Length, isGlobalClaimed, globalXpReward);
        if (SingletonMB<ProgressionManager>.instance.HasClaimableMissions())
        {
            _claimBtnCanvas.interactable = true;
            _claimBtnCanvas.alpha = 1f;
        }
        else
        {
            _claimBtnCanvas.alpha = 0.5f;
            _claimBtnCanvas.interactable = false;
        }
    }

    /// <summary>
    /// The mission's daily index picks which item's coin icon is used.
    /// </summary>
    public Vector3 GetMissionPosition(AchievementData mission)
    {
        int index = SingletonMB<ProgressionManager>.instance.GetDailyMissionIndex(mission);
        return _missionItems[index].GetCoinIconPosition();
    }

    public Vector3 GetGlobalRewardCoinPosition()
    {
        return _globalRewardCoinImg.transform.position;
    }

    protected override void OnSkipSoftlaunch()
    {
        FindObjectOfType<PageView>().Focus("HomePage");
    }

    /// <summary>
    /// Only a switch from game mode into softlaunch reopens the page view on this page.
    /// </summary>
    protected override void OnModeChanged(Mode newMode, Mode previousMode)
    {
        if (newMode.id == (int)SGManager.Mode.kSoftlaunch && previousMode.id == (int)ApplicationMgr.Mode.kGame)
        {
            pageView.SetPageOnNextOpen(id);
            pageView.Open();
        }
    }
}
