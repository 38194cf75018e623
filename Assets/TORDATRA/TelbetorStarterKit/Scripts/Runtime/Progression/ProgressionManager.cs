/*
 * Tracks daily missions, achievements and player XP levels for a Unity game. Mission and
 * achievement state is saved as JSON in PlayerPrefs, and total XP as a separate PlayerPrefs
 * integer. On awake, Init loads or creates the saved GameData, repairs it against the configured
 * ProgressionData, builds name lookups, picks today's missions and handles a day change; most
 * public members read that state, so they expect Init to have run. Claims pass through
 * ApplyProgressionReward, which grants currency, adds XP and raises level-up and skin-unlock
 * events. The day index counts whole days from a serialized origin; when it changes,
 * CheckMissionDay advances or carries over missions and regenerates the daily set from a
 * deterministic hash seeded by day, slot and a saved per-slot offset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TORDATRA.TelbetorStarterKit
{
/// <summary>
/// Singleton MonoBehaviour built on SingletonMB; the overridden OnAwake runs Init once the object
/// wakes.
/// </summary>
public sealed class ProgressionManager : TORDATRA.TelbetorStarterKit.SingletonMB<ProgressionManager>
{
    /// <summary>
    /// Configured missions, achievements, player levels and global reward. When it is null, Init
    /// logs a warning and stops, leaving IsInitialized false.
    /// </summary>
    public ProgressionData Data;
    /// <summary>
    /// Number of mission slots per day. Data.Missions must hold at least this many or Init stops
    /// early, and daily picking needs enough enabled missions that differ from the previous day's.
    /// </summary>
    [Header("Daily Missions")] public int MissionsPerDay;
    /// <summary>
    /// Ticks of the DateTime that marks day zero. It is serialized so it can be set in the
    /// Inspector; day boundaries fall at this value's time of day, local time.
    /// </summary>
    [SerializeField] private long _originDateTicks;

    /// <summary>
    /// All persisted mission and achievement state. GameData is a struct held in this field, so
    /// value members such as MissionDay must be assigned through the field; a local copy would not
    /// carry the change back.
    /// </summary>
    private GameData _inGameData;
    /// <summary>
    /// Per-slot flag set by ResetMissionsProgression for unclaimed missions that carry over.
    /// GetDailyMissions then takes the seeded pick for that slot directly, without the distinctness
    /// search. It is not saved and starts all false each session.
    /// </summary>
    private bool[] _isOldMissionSet;
    /// <summary>
    /// Indices into Data.Missions of the previous day's missions, with -1 for unknown. New picks
    /// avoid these indices, and the search falls back to them when it gives up.
    /// </summary>
    private int[] _previousMissionIndex;
    /// <summary>
    /// Name to configured mission lookup; with duplicate names, the later entry wins.
    /// </summary>
    private Dictionary<string, AchievementData> _missionDictionary;

    /// <summary>
    /// Set true only at the end of a full Init; ApplyMissionScore and SaveJSON check it.
    /// </summary>
    public bool IsInitialized { get; protected set; }

    /// <summary>
    /// PlayerPrefs flag set to 1 when no save exists. While it is 1 and the day equals the saved
    /// MissionDay, the fixed first-day missions are served. CheckDayKeys clears it on the first day
    /// change.
    /// </summary>
    private const string isFirstDayKey = "isFirstDayKey";

    /// <summary>
    /// Set to 1 by CheckDayKeys on the first day change. While it is set, GetDailyMissions marks
    /// the first-day missions as previous so the second day does not repeat them.
    /// </summary>
    private const string isSecondDayKey = "isSecondDayKey";

    private Dictionary<string, AchievementData> _achievementDictionary;

    /// <summary>
    /// The Conditional attributes strip calls to this method unless UNITY_EDITOR or
    /// DEVELOPMENT_BUILD is defined. It keeps a counter in PlayerPrefs that starts at 1 on the
    /// first call and grows by one on each later call.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public void Debug_IncrementDebugOffset()
    {
        if (!PlayerPrefs.HasKey(debugOffsetKey))
        {
            PlayerPrefs.SetInt(debugOffsetKey, 1);
        }
        else
        {
            var currentOffset = PlayerPrefs.GetInt(debugOffsetKey);
            PlayerPrefs.SetInt(debugOffsetKey, currentOffset + 1);
        }
    }

    /// <summary>
    /// Not conditional, so it is available in every build; it returns 0 until the debug counter has
    /// been stored.
    /// </summary>
    public int DebugOffset()
    {
        return PlayerPrefs.GetInt(debugOffsetKey, 0);
    }

    /// <summary>
    /// Compiled in only for editor and development builds; it routes XP through
    /// ApplyProgressionReward, so level-ups and skin unlocks fire as they would for a real reward.
    /// </summary>
    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void Debug_IncrementXp(int amount)
    {
        var reward = new TORDATRA.TelbetorStarterKit.ProgressionReward();
        reward.XpReward = amount;
        ApplyProgressionReward(reward);
    }

    protected override void OnAwake()
    {
        Init();
    }

    /// <summary>
    /// Order matters. The save is loaded or created first, then CheckJSON sizes its arrays and
    /// fills missing entries before anything indexes them. The per-slot arrays are allocated before
    /// GetDailyMissions reads them. Either early return leaves the lookups null and IsInitialized
    /// false.
    /// </summary>
    private void Init()
    {
        if (Data == null)
        {
            Debug.LogWarning(
                "No Progression Data set on ProgressionManager. Unable to initialize Achievements and Missions.");
            return;
        }

        if (Data.Missions.Length < MissionsPerDay)
        {
            Debug.LogWarning("Not enough missions in Progression Data. Need " + MissionsPerDay);
            return;
        }

        // With no save present, a fresh GameData is dated to the current day index and the
        // first-day flag is raised, so today serves the first-day missions.
        if (!ImportJSON())
        {
            _inGameData = new GameData(Data.Missions, MissionsPerDay, Data.Achievements);
            _inGameData.MissionDay = GetDailyMissionID();
            PlayerPrefs.SetInt(isFirstDayKey, 1);
        }

        // Runs on loaded and fresh data alike, so missions or achievements added to Data after a
        // save get entries before they are looked up.
        CheckJSON();

        _isOldMissionSet = new bool[MissionsPerDay];
        _previousMissionIndex = new int[MissionsPerDay];

        for (int i = 0; i < MissionsPerDay; i++)
        {
            // -1 matches no real index, so no mission is excluded until a day change records the
            // previous set.
            _previousMissionIndex[i] = -1;
        }

        _missionDictionary = new Dictionary<string, AchievementData>(Data.Missions.Length);
        _achievementDictionary = new Dictionary<string, AchievementData>();

        for (int i = 0; i < Data.Missions.Length; i++)
        {
            _missionDictionary[Data.Missions[i].Name] = Data.Missions[i];
        }

        for (int i = 0; i < Data.Achievements.Length; i++)
        {
            _achievementDictionary[Data.Achievements[i].Name] = Data.Achievements[i];
        }

        // Recomputes today's set from the day index into _inGameData.DailyMissions.
        // CheckMissionDay then catches a day change since the save's MissionDay, which regenerates
        // the set again.
        GetDailyMissions();
        CheckMissionDay();

        IsInitialized = true;
    }

    /// <summary>
    /// Clamps mission progress and writes the JSON save when the application quits.
    /// </summary>
    private void OnApplicationQuit()
    {
        ApplyMissionScore();
        ApplyAchievementScore();
        SaveJSON(_inGameData);
    }

    /// <summary>
    /// Saves only on the transition into pause, not on resume, so state is written before the app
    /// is suspended.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            ApplyMissionScore();
            ApplyAchievementScore();
            SaveJSON(_inGameData);
        }
    }

    public void GameStarted()
    {
    }

    /// <summary>
    /// Clamps mission progress before raising onGameEnded, so listeners read final values; it does
    /// not write the save.
    /// </summary>
    public void GameEnded()
    {
        ApplyMissionScore();
        ApplyAchievementScore();

        onGameEnded?.Invoke();
    }

    /// <summary>
    /// Unknown names log a warning and change nothing.
    /// </summary>
    public void IncrementMission(string missionName, int amount)
    {
        if (!_missionDictionary.ContainsKey(missionName))
        {
            Debug.LogWarning("Daily Mission \"" + missionName + "\" does not exist");
            return;
        }

        IncrementMission(_missionDictionary[missionName], amount);
    }

    /// <summary>
    /// CheckMissionDay runs first so progress made after a day boundary lands on the new day's
    /// missions. Disabled missions, missions not in today's set, claimed missions and missions
    /// already at their objective are ignored. Progress may overshoot: with objective 10,
    /// progression 8 and amount 5 it becomes 13, and ApplyMissionScore later clamps it to 10.
    /// </summary>
    public void IncrementMission(AchievementData mission, int amount)
    {
        CheckMissionDay();

        if (!mission.Enabled)
        {
            return;
        }

        if (IsDailyMission(mission))
        {
            // The saved Level picks which entry of mission.Levels, and so which objective, applies
            // today.
            var progression = _inGameData.MissionsDictionary[mission.Name].Progression;
            var level = _inGameData.MissionsDictionary[mission.Name].Level;
            var objective = mission.Levels[level].Objective;

            if (_inGameData.MissionsDictionary[mission.Name].Claimed ||
                progression >= objective)
            {
                return;
            }

            progression += amount;

            _inGameData.MissionsDictionary[mission.Name].Progression = progression;
            InvokeIncrementMissionEvent(mission);
        }
    }

    /// <summary>
    /// Unknown names log a warning and change nothing.
    /// </summary>
    public void ResetMissionIfObjectiveNotReached(string missionName)
    {
        if (!_missionDictionary.ContainsKey(missionName))
        {
            Debug.LogWarning("Daily Mission \"" + missionName + "\" does not exist");
            return;
        }

        ResetMissionIfObjectiveNotReached(_missionDictionary[missionName]);
    }

    /// <summary>
    /// Clears progress only when the objective is unmet, so completed missions keep their progress.
    /// It neither checks that the mission is in today's set nor refreshes the day.
    /// </summary>
    public void ResetMissionIfObjectiveNotReached(AchievementData mission)
    {
        var level = _inGameData.MissionsDictionary[mission.Name].Level;

        if (_inGameData.MissionsDictionary[mission.Name].Progression < mission.Levels[level].Objective)
        {
            _inGameData.MissionsDictionary[mission.Name].Progression = 0;
        }
    }

    /// <summary>
    /// Does nothing before Init completes. After the day check, each daily mission's progress is
    /// clamped to its objective. Missions flagged ResetOnLaunch that are still incomplete drop to
    /// 0. For example, with objective 10, progress 13 becomes 10, and a ResetOnLaunch mission at 7
    /// becomes 0.
    /// </summary>
    public void ApplyMissionScore()
    {
        if (!IsInitialized)
        {
            return;
        }


        CheckMissionDay();

        AchievementData[] missions = _inGameData.DailyMissions;
        for (int i = 0; i < missions.Length; i++)
        {
            int progression = _inGameData.MissionsDictionary[missions[i].Name].Progression;
            var level = _inGameData.MissionsDictionary[missions[i].Name].Level;
            progression = Mathf.Min(missions[i].Levels[level].Objective, progression);

            if (missions[i].ResetOnLaunch && progression < missions[i].Levels[level].Objective)
            {
                _inGameData.MissionsDictionary[missions[i].Name].Progression = 0;
            }
            else
            {
                _inGameData.MissionsDictionary[missions[i].Name].Progression = progression;
            }
        }
    }

    /// <summary>
    /// Same zeroing of incomplete ResetOnLaunch missions as ApplyMissionScore, but with no
    /// clamping, no day check and no initialization guard.
    /// </summary>
    public void ResetOnLaunchMissions()
    {
        AchievementData[] missions = _inGameData.DailyMissions;
        for (int i = 0; i < missions.Length; i++)
        {
            int progression = _inGameData.MissionsDictionary[missions[i].Name].Progression;
            var level = _inGameData.MissionsDictionary[missions[i].Name].Level;
            progression = Mathf.Min(missions[i].Levels[level].Objective, progression);

            if (missions[i].ResetOnLaunch && progression < missions[i].Levels[level].Objective)
            {
                _inGameData.MissionsDictionary[missions[i].Name].Progression = 0;
            }
        }
    }

    /// <summary>
    /// True when any unclaimed daily mission has reached its objective, or when all MissionsPerDay
    /// slots are claimed and today's global reward is still unclaimed.
    /// </summary>
    public bool HasClaimableMissions()
    {
        AchievementData[] missions = _inGameData.DailyMissions;

        int claimedCount = 0;
        for (int i = 0; i < missions.Length; i++)
        {
            if (_inGameData.MissionsDictionary[missions[i].Name].Claimed)
            {
                claimedCount++;
                continue;
            }

            var level = _inGameData.MissionsDictionary[missions[i].Name].Level;
            int objective = missions[i].Levels[level].Objective;
            int progression = _inGameData.MissionsDictionary[missions[i].Name].Progression;
            if (progression >= objective)
            {
                return true;
            }
        }

        if (!_inGameData.GlobalMissionClaimed && claimedCount == MissionsPerDay)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Counts today's unclaimed missions whatever their progress.
    /// </summary>
    public int GetNotClaimedMissionsNumber()
    {
        AchievementData[] missions = _inGameData.DailyMissions;
        int count = 0;
        for (int i = 0; i < missions.Length; i++)
        {
            if (!_inGameData.MissionsDictionary[missions[i].Name].Claimed)
            {
                count++;
            }
        }

        return count;
    }

    #region Accessors

    /// <summary>
    /// Succeeds only for a mission in today's set that is unclaimed and has reached its objective.
    /// The reward uses the current level's Reward and XPReward; the level itself advances only at
    /// the next day change, in ResetMissionsProgression.
    /// </summary>
    public bool ClaimMission(AchievementData mission)
    {
        if (IsDailyMission(mission))
        {
            bool claimed = _inGameData.MissionsDictionary[mission.Name].Claimed;
            if (claimed)
            {
                return false;
            }

            int progression = _inGameData.MissionsDictionary[mission.Name].Progression;
            var level = _inGameData.MissionsDictionary[mission.Name].Level;

            if (progression >= mission.Levels[level].Objective)
            {
                _inGameData.MissionsDictionary[mission.Name].Claimed = true;

                TORDATRA.TelbetorStarterKit.ProgressionReward reward = new TORDATRA.TelbetorStarterKit.ProgressionReward();
                reward.CurrencyReward = mission.Levels[level].Reward;
                reward.XpReward = mission.Levels[level].XPReward;
                ApplyProgressionReward(reward);

                InvokeClaimedMissionEvent(mission);

                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Needs every slot claimed and the global reward unclaimed today. The reward is computed
    /// before GlobalClaimCount is incremented, so Loop mode uses index 0 on the first claim.
    /// ResetMissionsProgression clears GlobalMissionClaimed at each day change.
    /// </summary>
    public bool ClaimMissionGlobalReward()
    {
        bool claimed = false;
        AchievementData[] missions = _inGameData.DailyMissions;
        int count = 0;
        for (int i = 0; i < missions.Length; i++)
        {
            if (_inGameData.MissionsDictionary[missions[i].Name].Claimed)
            {
                count++;
            }
        }

        if (count >= MissionsPerDay && !_inGameData.GlobalMissionClaimed)
        {
            TORDATRA.TelbetorStarterKit.ProgressionReward reward = GetGlobalMissionReward();
            ApplyProgressionReward(reward);
            _inGameData.GlobalMissionClaimed = true;
            _inGameData.GlobalClaimCount++;
            claimed = true;
            InvokeClaimedGlobalMissionEvent(Data.GlobalReward);
        }

        return claimed;
    }

    /// <summary>
    /// Claims each completed, unclaimed daily mission on its own, with its own reward and event; it
    /// returns true if at least one was newly claimed.
    /// </summary>
    public bool ClaimAllMissions()
    {
        bool claimed = false;

        AchievementData[] missions = _inGameData.DailyMissions;
        int claimedCount = 0;
        for (int i = 0; i < missions.Length; i++)
        {
            if (_inGameData.MissionsDictionary[missions[i].Name].Claimed)
            {
                claimedCount++;
                continue;
            }

            int progression = _inGameData.MissionsDictionary[missions[i].Name].Progression;
            var level = _inGameData.MissionsDictionary[missions[i].Name].Level;
            if (progression >= missions[i].Levels[level].Objective)
            {
                claimed = true;
                claimedCount++;
                _inGameData.MissionsDictionary[missions[i].Name].Claimed = true;

                var reward = new TORDATRA.TelbetorStarterKit.ProgressionReward();
                reward.CurrencyReward = missions[i].Levels[level].Reward;
                reward.XpReward = missions[i].Levels[level].XPReward;
                ApplyProgressionReward(reward);

                InvokeClaimedMissionEvent(missions[i]);
            }
        }

        return claimed;
    }

    /// <summary>
    /// Sets progress straight to the current objective without claiming, so the player still claims
    /// the mission for its reward. It checks only Claimed and Skippable, not membership in today's
    /// set. The callback runs after onMissionSkipped.
    /// </summary>
    public bool SkipMission(MissionData mission, Action callback = null)
    {
        if (_inGameData.MissionsDictionary[mission.Name].Claimed)
        {
            return false;
        }

        if (!mission.Skippable)
        {
            return false;
        }

        var level = _inGameData.MissionsDictionary[mission.Name].Level;
        int objective = mission.Levels[level].Objective;
        _inGameData.MissionsDictionary[mission.Name].Progression = objective;

        InvokeSkippedMissionEvent(mission);
        callback?.Invoke();
        return true;
    }

    /// <summary>
    /// Additive sums the current-level rewards of today's missions, multiplies and rounds up:
    /// currency 50+30+20=100 with multiplier 1.5 gives 150, and XP 10+15=25 gives 37.5, rounded to
    /// 38. Fixed takes the first entry. Loop cycles by claim count, so with 3 entries and count 4
    /// it takes index 1. Random uses Random.Range's exclusive upper bound, so any index can come
    /// up.
    /// </summary>
    public TORDATRA.TelbetorStarterKit.ProgressionReward GetGlobalMissionReward()
    {
        TORDATRA.TelbetorStarterKit.ProgressionReward progressionReward = new TORDATRA.TelbetorStarterKit.ProgressionReward();
        switch (Data.GlobalReward.RewardType)
        {
            case GlobalMissionRewardType.Additive:
                int xpReward = 0;
                int currencyReward = 0;
                AchievementData[] missions = _inGameData.DailyMissions;
                for (int i = 0; i < missions.Length; i++)
                {
                    var level = _inGameData.MissionsDictionary[missions[i].Name].Level;
                    xpReward += missions[i].Levels[level].XPReward;
                    currencyReward += missions[i].Levels[level].Reward;
                }

                currencyReward = Mathf.CeilToInt(currencyReward * Data.GlobalReward.Multiplier);
                xpReward = Mathf.CeilToInt(xpReward * Data.GlobalReward.Multiplier);

                progressionReward.CurrencyReward = currencyReward;
                progressionReward.XpReward = xpReward;

                break;
            case GlobalMissionRewardType.Fixed:
                progressionReward = Data.GlobalReward.Rewards[0];

                break;
            case GlobalMissionRewardType.Loop:


                int globalClaimCount = _inGameData.GlobalClaimCount;
                int index = globalClaimCount % Data.GlobalReward.Rewards.Length;

                progressionReward = Data.GlobalReward.Rewards[index];
                break;
            case GlobalMissionRewardType.Random:
                int randomIndex = UnityEngine.Random.Range(0, Data.GlobalReward.Rewards.Length);
                progressionReward = Data.GlobalReward.Rewards[randomIndex];
                break;
            default:
                progressionReward.CurrencyReward = 0;
                progressionReward.XpReward = 0;
                break;
        }

        return progressionReward;
    }

    /// <summary>
    /// Counts whole days between the origin and now, truncated toward zero and then made
    /// non-negative. With the origin at 08:00 and now two days later at 07:00, the span is about
    /// 1.96 days, so the result is 1.
    /// </summary>
    public int GetDailyMissionID()
    {
        DateTime currentDate = DateTime.Now;
        return Mathf.Abs((int) (new DateTime(_originDateTicks) - currentDate).TotalDays);
    }

    /// <summary>
    /// The next boundary is the origin plus the day index plus one day. Continuing the example,
    /// that is 08:00 on the day after the origin plus 2 days, minus 07:00, which gives one hour.
    /// </summary>
    public TimeSpan GetTimeBeforeNextDailyMission()
    {
        DateTime currentDate = DateTime.Now;
        int daysSinceFirstPlay = GetDailyMissionID();
        return new DateTime(_originDateTicks).AddDays(daysSinceFirstPlay + 1).Subtract(currentDate);
    }


    public bool IsDailyMission(string missionName)
    {
        if (!_missionDictionary.ContainsKey(missionName))
        {
            Debug.LogWarning("Daily Mission \"" + missionName + "\" does not exist");
            return false;
        }

        return IsDailyMission(_missionDictionary[missionName]);
    }

    /// <summary>
    /// Compares by reference against today's cached set, so only the exact configured instances
    /// match.
    /// </summary>
    public bool IsDailyMission(AchievementData mission)
    {
        return Array.IndexOf(_inGameData.DailyMissions, mission) < 0 ? false : true;
    }

    /// <summary>
    /// This accessor and the ones after it index the saved dictionaries by name without checking
    /// that the name exists.
    /// </summary>
    public bool GetMissionClaimed(AchievementData mission)
    {
        return _inGameData.MissionsDictionary[mission.Name].Claimed;
    }

    public int GetMissionReward(AchievementData mission)
    {
        var level = _inGameData.MissionsDictionary[mission.Name].Level;
        return mission.Levels[level].Reward;
    }

    public int GetMissionLevel(AchievementData mission)
    {
        return _inGameData.MissionsDictionary[mission.Name].Level;
    }

    public int GetMissionProgression(AchievementData mission)
    {
        return _inGameData.MissionsDictionary[mission.Name].Progression;
    }

    /// <summary>
    /// Unlike the other name overloads, this one does no existence check or warning.
    /// </summary>
    public void SetMissionProgression(string mission, int progression)
    {
        SetMissionProgression(_missionDictionary[mission], progression);
    }

    /// <summary>
    /// Sets an absolute value clamped to the objective, so 25 against objective 10 stores 10. It
    /// only applies to daily missions that are unclaimed and not yet complete. Unlike
    /// IncrementMission, it does no day check and no Enabled check, and it can also lower progress.
    /// </summary>
    public void SetMissionProgression(AchievementData mission, int progression)
    {
        if (IsDailyMission(mission))
        {
            var _progression = _inGameData.MissionsDictionary[mission.Name].Progression;
            var level = _inGameData.MissionsDictionary[mission.Name].Level;
            var objective = mission.Levels[level].Objective;


            if (_inGameData.MissionsDictionary[mission.Name].Claimed ||
                _progression >= objective)
            {
                return;
            }

            _inGameData.MissionsDictionary[mission.Name].Progression = Mathf.Min(progression, objective);
            InvokeIncrementMissionEvent(mission);
        }
    }

    /// <summary>
    /// Returns the mission's slot in today's set, or -1 when it is absent or the set was never
    /// built.
    /// </summary>
    public int GetDailyMissionIndex(AchievementData mission)
    {
        if (_inGameData.DailyMissions == null)
        {
            Debug.LogError("Daily missions not initialized");
            return -1;
        }

        return Array.IndexOf(_inGameData.DailyMissions, mission);
    }

    public bool GetMissionGlobalClaim()
    {
        return _inGameData.GlobalMissionClaimed;
    }

    /// <summary>
    /// Recomputes today's set from the current day index, which also refreshes the cache;
    /// GetCachedDailyMissions returns the stored set without recomputing.
    /// </summary>
    public AchievementData[] GetDailyMissions()
    {
        return GetDailyMissions(GetDailyMissionID());
    }

    public AchievementData[] GetCachedDailyMissions()
    {
        return _inGameData.DailyMissions;
    }

    public int GetMissionObjective(AchievementData mission)
    {
        var level = _inGameData.MissionsDictionary[mission.Name].Level;
        return mission.Levels[level].Objective;
    }

    /// <summary>
    /// The events are static, so subscribers can attach without a reference to the singleton
    /// instance.
    /// </summary>
    public static event Action<AchievementData> onMissionIncremented;
    public static event Action<AchievementData> onMissionClaimed;
    public static event Action<GlobalMissionReward> onGlobalMissionClaimed;
    public static event Action<AchievementData> onMissionSkipped;
    public static event Action onGameEnded;
    public static event Action onDayChanged;


    /// <summary>
    /// Returns null and logs a warning for unknown names.
    /// </summary>
    public AchievementData GetMission(string missionName)
    {
        if (!_missionDictionary.ContainsKey(missionName))
        {
            Debug.LogWarning("Daily Mission \"" + missionName + "\" does not exist");
            return null;
        }

        return _missionDictionary[missionName];
    }

    /// <summary>
    /// Changes Enabled on the configured mission object itself, not in GameData, so the value is
    /// not part of the JSON save. Disabled missions ignore IncrementMission and are skipped by the
    /// daily picker's search.
    /// </summary>
    public void SetMissionEnable(string missionName, bool enable)
    {
        if (!_missionDictionary.ContainsKey(missionName))
        {
            Debug.LogWarning("Daily Mission \"" + missionName + "\" does not exist");
            return;
        }

        _missionDictionary[missionName].Enabled = enable;
    }

    #endregion

    #region Achievements

    public void ApplyAchievementScore()
    {
    }

    public void SetAchievementProgression(string name, int progression)
    {
        SetAchievementProgression(_achievementDictionary[name], progression);
    }

    /// <summary>
    /// Only raises progress; a lower value is ignored, so the stored progress keeps its highest
    /// reported value. Afterwards, onAchievementLevelPassed fires for each unclaimed level crossed
    /// by this change. With levels 10, 50 and 100, moving from 5 to 60 fires for 10 and 50; setting
    /// an equal value fires nothing.
    /// </summary>
    private void SetAchievementProgression(AchievementData achievement, int progression)
    {
        var formerProgression = _inGameData.AchievementsDictionary[achievement.Name].Progression;
        if (formerProgression > progression)
        {
            return;
        }

        _inGameData.AchievementsDictionary[achievement.Name].Progression = progression;


        for (int i = 0; i < achievement.Levels.Length; i++)
        {
            if (_inGameData.AchievementsDictionary[achievement.Name].Claimed.Levels[i])
            {
                continue;
            }

            var newlyReachedGoal = formerProgression < achievement.Levels[i].Objective &&
                                   _inGameData.AchievementsDictionary[achievement.Name].Progression >=
                                   achievement.Levels[i].Objective;

            if ((newlyReachedGoal) && onAchievementLevelPassed != null)
            {
                onAchievementLevelPassed(achievement, achievement.Levels[i].Objective);
            }
        }
    }

    public static event Action<AchievementData, int> onAchievementLevelPassed;
    public static event Action onAchievementsClaimed;
    public static event Action onAchievementSkipped;

    public AchievementData GetAchievement(string name)
    {
        return _achievementDictionary[name];
    }

    public AchievementData[] GetAchievements()
    {
        return Data.Achievements;
    }

    public void IncrementAchievement(string name, int amount = 1)
    {
        IncrementAchievement(_achievementDictionary[name], amount);
    }

    /// <summary>
    /// Adds amount, which defaults to 1, and fires onAchievementLevelPassed for each unclaimed
    /// level whose objective lies between the old and new progress, in the same way as
    /// SetAchievementProgression.
    /// </summary>
    public void IncrementAchievement(AchievementData achievement, int amount = 1)
    {
        var formerProgression = _inGameData.AchievementsDictionary[achievement.Name].Progression;
        _inGameData.AchievementsDictionary[achievement.Name].Progression += amount;

        for (int i = 0; i < achievement.Levels.Length; i++)
        {
            if (_inGameData.AchievementsDictionary[achievement.Name].Claimed.Levels[i])
            {
                continue;
            }

            var newlyReachedGoal = formerProgression < achievement.Levels[i].Objective &&
                                   _inGameData.AchievementsDictionary[achievement.Name].Progression >=
                                   achievement.Levels[i].Objective;

            if ((newlyReachedGoal) && onAchievementLevelPassed != null)
            {
                onAchievementLevelPassed(achievement, achievement.Levels[i].Objective);
            }
        }
    }

    /// <summary>
    /// True when any unclaimed level of any achievement is either skipped or reached by the
    /// achievement's single progress value.
    /// </summary>
    public bool HasClaimableAchievements()
    {
        for (int i = 0; i < Data.Achievements.Length; i++)
        {
            for (int j = 0; j < Data.Achievements[i].Levels.Length; j++)
            {
                if (_inGameData.AchievementsDictionary[Data.Achievements[i].Name].Claimed.Levels[j])
                {
                    continue;
                }

                if (_inGameData.AchievementsDictionary[Data.Achievements[i].Name].Skipped.Levels[j])
                {
                    return true;
                }

                int progression = _inGameData.AchievementsDictionary[Data.Achievements[i].Name].Progression;
                int objective = Data.Achievements[i].Levels[j].Objective;

                if (progression >= objective)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Each level's reward is already applied inside ClaimAchievement, so the returned total is a
    /// summary for display and must not be granted again. onAchievementsClaimed fires even when
    /// nothing was claimed.
    /// </summary>
    public TORDATRA.TelbetorStarterKit.ProgressionReward ClaimAllAchievements()
    {
        TORDATRA.TelbetorStarterKit.ProgressionReward claimReward = new TORDATRA.TelbetorStarterKit.ProgressionReward();
        for (int i = 0; i < Data.Achievements.Length; i++)
        {
            TORDATRA.TelbetorStarterKit.ProgressionReward reward = ClaimAchievement(Data.Achievements[i]);
            claimReward.CurrencyReward += reward.CurrencyReward;
            claimReward.XpReward += reward.XpReward;
        }

        onAchievementsClaimed?.Invoke();
        return claimReward;
    }

    /// <summary>
    /// Marks a level as skipped so it becomes claimable without reaching its objective; it refuses
    /// claimed levels, and returns true again for a level already skipped.
    /// </summary>
    public bool SkipAchievement(AchievementData achievement, int level, Action callback = null)
    {
        if (_inGameData.AchievementsDictionary[achievement.Name].Claimed.Levels[level])
        {
            return false;
        }

        _inGameData.AchievementsDictionary[achievement.Name].Skipped.Levels[level] = true;
        callback?.Invoke();
        onAchievementSkipped?.Invoke();

        return true;
    }

    /// <summary>
    /// Levels are handled independently: a skipped higher level can be claimed while a lower one is
    /// still unreached. Each level's reward goes through ApplyProgressionReward on its own, so
    /// level-up events fire per grant. Every granted level is then marked claimed.
    /// </summary>
    private TORDATRA.TelbetorStarterKit.ProgressionReward ClaimAchievement(AchievementData achievement)
    {
        TORDATRA.TelbetorStarterKit.ProgressionReward reward = new TORDATRA.TelbetorStarterKit.ProgressionReward();

        for (int i = 0; i < achievement.Levels.Length; i++)
        {
            if (_inGameData.AchievementsDictionary[achievement.Name].Claimed.Levels[i])
            {
                continue;
            }

            int progression = _inGameData.AchievementsDictionary[achievement.Name].Progression;
            int objective = achievement.Levels[i].Objective;

            if (progression < objective && !_inGameData.AchievementsDictionary[achievement.Name].Skipped.Levels[i])
            {
                continue;
            }

            reward.CurrencyReward += achievement.Levels[i].Reward;
            reward.XpReward += achievement.Levels[i].XPReward;
            ApplyProgressionReward(new TORDATRA.TelbetorStarterKit.ProgressionReward(achievement.Levels[i].Reward,
                achievement.Levels[i].XPReward));
            _inGameData.AchievementsDictionary[achievement.Name].Claimed.Levels[i] = true;
        }

        return reward;
    }

    public bool GetAchievementClaimed(AchievementData achievement, int level)
    {
        return _inGameData.AchievementsDictionary[achievement.Name].Claimed.Levels[level];
    }

    public bool GetAchievementSkipped(AchievementData achievement, int level)
    {
        return _inGameData.AchievementsDictionary[achievement.Name].Skipped.Levels[level];
    }

    /// <summary>
    /// Reads the configured level data, not saved state.
    /// </summary>
    public int GetAchievementReward(AchievementData achievement, int level)
    {
        return achievement.Levels[level].Reward;
    }

    public int GetAchievementXPReward(AchievementData achievement, int level)
    {
        return achievement.Levels[level].XPReward;
    }

    public LocalizationKey GetAchievementDescription(AchievementData achievement)
    {
        return achievement.Description;
    }

    public int GetAchievementProgression(AchievementData achievement)
    {
        return _inGameData.AchievementsDictionary[achievement.Name].Progression;
    }

    public int GetAchievementObjective(AchievementData achievement, int level)
    {
        return achievement.Levels[level].Objective;
    }

    #endregion

    #region levels

    /// <summary>
    /// XP earned inside the current level, found by subtracting whole level costs. With
    /// PlayerLevels XP of 100, 200 and 300 and total XP 250, the loop passes the 100 cost, stops
    /// before 300 and returns 150. Past every cost, the remainder of total XP over the sum is
    /// returned.
    /// </summary>
    public int GetLevelXP()
    {
        if (!Data.HasLevels)
        {
            return 0;
        }

        int xp = GetXP();

        int minXp = 0;
        for (int i = 0; i < Data.PlayerLevels.Length; i++)
        {
            int nextXp = Data.PlayerLevels[i].XP;
            if (xp < minXp + nextXp)
            {
                break;
            }

            minXp += nextXp;
        }

        int xpInLevel = xp - minXp;

        return xpInLevel;
    }

    /// <summary>
    /// Starts at 1 and adds one for each cumulative cost reached, capped at PlayerLevels.Length.
    /// With costs 100, 200 and 300, XP 250 gives level 2, and XP 600 would give 4, capped to 3. It
    /// returns 0 when levels are off.
    /// </summary>
    public int GetLevel()
    {
        if (!Data.HasLevels)
        {
            return 0;
        }

        int xp = GetXP();

        int minXp = 0;
        int level = 1;

        for (int i = 0; i < Data.PlayerLevels.Length; i++)
        {
            minXp += Data.PlayerLevels[i].XP;
            if (xp >= minXp)
            {
                level++;
            }
            else
            {
                break;
            }
        }

        if (level > Data.PlayerLevels.Length)
        {
            level = Data.PlayerLevels.Length;
        }

        return level;
    }

    /// <summary>
    /// PlayerLevels is indexed from 0 while levels start at 1, hence the minus one.
    /// </summary>
    public string GetLevelTitle() //Retourne le titre du niveau actuel
    {
        if (!Data.HasLevels)
        {
            return string.Empty;
        }

        LocalizationKey levelTitleKey = Data.PlayerLevels[GetLevel() - 1].TitleKey;
        return TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(levelTitleKey);
    }

    /// <summary>
    /// level is 1-based, matching GetLevel.
    /// </summary>
    public string GetLevelTitle(int level)
    {
        if (!Data.HasLevels)
        {
            return string.Empty;
        }

        LocalizationKey levelTitleKey = Data.PlayerLevels[level - 1].TitleKey;
        return TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(levelTitleKey);
    }

    /// <summary>
    /// Sums the costs of the entries before index level-1. With costs 100, 200 and 300, level 1
    /// needs 0, level 2 needs 100 and level 3 needs 300. Levels beyond the table return
    /// int.MaxValue, which stops the level-up loop in ApplyProgressionReward.
    /// </summary>
    public int GetXpToLevel(int level) //Retourne le total des xp qu'il faut avoir pour accéder au niveau
    {
        int totalXp = 0;
        if (level > Data.PlayerLevels.Length)
        {
            return int.MaxValue;
        }

        for (int levelIndex = 0; levelIndex < Data.PlayerLevels.Length; levelIndex++)
        {
            if (levelIndex == level - 1)
            {
                break;
            }

            totalXp += Data.PlayerLevels[levelIndex].XP;
        }

        return totalXp;
    }

    /// <summary>
    /// Returns the first entry, in array order, whose unlock level exceeds the current level, so
    /// the order of skinsToUnlock decides the result; it returns null when there is none.
    /// </summary>
    public TORDATRA.TelbetorStarterKit.SkinData GetNextUnlockableSkin()
    {
        int level = GetLevel();
        foreach (var skin in skinsToUnlock)
        {
            if (skin.levelToUnlock > level)
            {
                return skin.skin;
            }
        }

        return null;
    }

    /// <summary>
    /// Takes the lowest unlock level among skins not yet unlocked in the save, with 999 as the
    /// no-match sentinel, and returns -1 when there is none. At level 4, with skins at 3
    /// (unlocked), 6 and 8, it returns 2. A still-locked skin at or below the current level yields
    /// 0 or a negative value.
    /// </summary>
    public int GetLevelsBeforeNextUnlockableSkin()
    {
        int level = GetLevel();
        int skinUnlockLevel = 999;
        foreach (var skin in skinsToUnlock)
        {
            if (skin.levelToUnlock < skinUnlockLevel &&
                !TORDATRA.TelbetorStarterKit.SkinManager.IsSkinUnlockedInSave(skin.skin))
            {
                skinUnlockLevel = skin.levelToUnlock;
            }
        }

        if (skinUnlockLevel >= 999)
        {
            return -1;
        }

        return skinUnlockLevel - level;
    }

    /// <summary>
    /// Public path for granting XP with the same level-up handling as mission rewards.
    /// </summary>
    public void AddXp(int xpAmount)
    {
        var reward = new TORDATRA.TelbetorStarterKit.ProgressionReward();
        reward.XpReward = xpAmount;
        ApplyProgressionReward(reward);
    }

    #endregion

    #region rewards

    /// <summary>
    /// These helpers raise the static mission events only when they have subscribers.
    /// </summary>
    private void InvokeIncrementMissionEvent(AchievementData mission)
    {
        if (onMissionIncremented != null)
        {
            onMissionIncremented(mission);
        }
    }

    private void InvokeClaimedMissionEvent(AchievementData mission)
    {
        if (onMissionClaimed != null)
        {
            onMissionClaimed(mission);
        }
    }

    private void InvokeClaimedGlobalMissionEvent(GlobalMissionReward missionReward)
    {
        if (onGlobalMissionClaimed != null)
        {
            onGlobalMissionClaimed(missionReward);
        }
    }

    private void InvokeSkippedMissionEvent(AchievementData mission)
    {
        if (onMissionSkipped != null)
        {
            onMissionSkipped(mission);
        }
    }

    #endregion

    #region Private Methods

    #region dailies

    /// <summary>
    /// Takes, in configured order, the first MissionsPerDay missions flagged FirstDayMission.
    /// </summary>
    private AchievementData[] GetFirstDayMissions()
    {
        AchievementData[] firstMissions = new AchievementData[MissionsPerDay];

        int firstMissionCount = 0;
        for (int i = 0; i < Data.Missions.Length; i++)
        {
            if (Data.Missions[i].FirstDayMission)
            {
                firstMissions[firstMissionCount] = Data.Missions[i];
                firstMissionCount++;
            }

            if (firstMissionCount >= MissionsPerDay)
            {
                break;
            }
        }

        if (firstMissionCount < MissionsPerDay) //Au cas ou il n'y a pas le bon nombre de missions de première journée
        {
            Debug.LogError("Not enough first day missions !");
            for (int i = 0; i < MissionsPerDay; i++)
            {
                // This fallback replaces every slot, including those already filled, with seed
                // |5000*i - offset[i]| modulo the mission count. It has none of the duplicate or
                // Enabled checks used on regular days.
                int rand = FakeRandom(Mathf.Abs(5000 * i - _inGameData.MissionGenerationOffset[i])) % Data.Missions.Length;
                firstMissions[i] = Data.Missions[rand];
            }
        }

        return firstMissions;
    }

    private AchievementData[] GetDailyMissions(int day)
    {
        int[] randomNumbers = new int[MissionsPerDay];

        // The first-day set is used only while the first-day flag is 1 and the requested day is
        // the saved MissionDay; it is cached whether or not that day is the current one.
        if (day == _inGameData.MissionDay && PlayerPrefs.HasKey(isFirstDayKey) &&
            PlayerPrefs.GetInt(isFirstDayKey, 0) == 1)
        {
            AchievementData[] firstMissions = GetFirstDayMissions();

            _inGameData.DailyMissions = firstMissions;
            return firstMissions;
        }


        // On the second day, the first-day missions are recorded as previous, so the search below
        // excludes them.
        if (PlayerPrefs.HasKey(isSecondDayKey) && PlayerPrefs.GetInt(isSecondDayKey, 0) == 1)
        {
            AchievementData[] firstMissions = GetFirstDayMissions();


            for (int i = 0; i < MissionsPerDay; i++)
            {
                _previousMissionIndex[i] = Array.IndexOf(Data.Missions, firstMissions[i]);
            }
        }

        for (int i = 0; i < MissionsPerDay; i++)
        {
            randomNumbers[i] = -1;
            // Carried-over slots reuse the seed formula directly. ResetMissionsProgression raised
            // their offset by one; when exactly one day has passed, day minus offset is unchanged,
            // so the same mission returns. For example, day 7 with offset 2 and day 8 with offset
            // 3 both give day - offset = 5, and so the same seed.
            if (_isOldMissionSet[i])
            {
                int rand = FakeRandom(Mathf.Abs(day + 5000 * i - _inGameData.MissionGenerationOffset[i])) %
                           Data.Missions.Length;
                randomNumbers[i] = rand;
            }
        }

        // For each open slot, a pick is accepted only if no other slot has it today, it was not
        // among the previous day's missions, and it is enabled. Otherwise that slot's offset is
        // decremented, which changes the seed, and the search retries. Offsets are saved, so an
        // accepted pick can be reproduced later for the same day. The attempt counter is shared by
        // all slots.
        int attempts = 0;
        for (int i = 0; i < MissionsPerDay; i++)
        {
            while (randomNumbers[i] < 0)
            {
                int random = FakeRandom(Mathf.Abs(day + 5000 * i - _inGameData.MissionGenerationOffset[i])) %
                             Data.Missions.Length;
                if ((Array.IndexOf(randomNumbers, random) < 0) &&
                    (Array.IndexOf(_previousMissionIndex, random) < 0) && Data.Missions[random].Enabled)
                {
                    randomNumbers[i] = random;
                }
                else
                {
                    _inGameData.MissionGenerationOffset[i]--;
                }

                attempts++;

                if (attempts > 1000)
                {
                    Debug.LogError("Infinite loop in progression manager : not enough missions defined");
                    // After more than 1000 attempts in total, the slot takes its previous-day
                    // mission and the search moves on.
                    randomNumbers[i] = _previousMissionIndex[i];
                    break;
                }
            }
        }

        AchievementData[] todayMissions = new AchievementData[MissionsPerDay];
        for (int i = 0; i < MissionsPerDay; i++)
        {
            AchievementData missionData = Data.Missions[randomNumbers[i]];
            todayMissions[i] = missionData;
        }

        // Only the current day's set is cached, so regenerating an older day for comparison leaves
        // today's set alone.
        if (day == GetDailyMissionID())
        {
            _inGameData.DailyMissions = todayMissions;
        }

        return todayMissions;
    }

    /// <summary>
    /// On a change of day index, the saved day's missions are rebuilt and reset or advanced while
    /// MissionDay still holds the old day. They are then recorded as previous so the new picks
    /// avoid them. Only after that is MissionDay updated, the day keys rotated, the new set cached
    /// and onDayChanged raised. Skipping several days is handled as a single change.
    /// </summary>
    public void CheckMissionDay()
    {
        var currentMissionDay = GetDailyMissionID();

        if (_inGameData.MissionDay != currentMissionDay)
        {
            var previousMissions = GetDailyMissions(_inGameData.MissionDay);
            ResetMissionsProgression();
            for (int i = 0; i < MissionsPerDay; i++)
            {
                _previousMissionIndex[i] = Array.IndexOf(Data.Missions, previousMissions[i]);
            }

            _inGameData.MissionDay = currentMissionDay;
            CheckDayKeys();

            GetDailyMissions();

            onDayChanged?.Invoke();
        }
    }

    /// <summary>
    /// Claimed missions clear their progress and move to the next level, wrapping to 0 after the
    /// last; with 3 levels, a mission claimed at level 2 goes back to 0. Unclaimed missions either
    /// carry over with their progress kept and their offset raised, or, with DoMissionsOverride,
    /// are cleared in place. The global claim is reset for the new day.
    /// </summary>
    private void ResetMissionsProgression()
    {
        var missions = GetDailyMissions(_inGameData.MissionDay);
        for (int i = 0; i < MissionsPerDay; i++)
        {
            _isOldMissionSet[i] = false;
            if (_inGameData.MissionsDictionary[missions[i].Name].Claimed)
            {
                _inGameData.MissionsDictionary[missions[i].Name].Progression = 0;
                var level = _inGameData.MissionsDictionary[missions[i].Name].Level;
                if (level < missions[i].Levels.Length - 1)
                {
                    _inGameData.MissionsDictionary[missions[i].Name].Level = level + 1;
                }
                else
                {
                    _inGameData.MissionsDictionary[missions[i].Name].Level = 0;
                }

                _inGameData.MissionsDictionary[missions[i].Name].Claimed = false;
            }
            else
            {
                if (!Data.DoMissionsOverride)
                {
                    _isOldMissionSet[i] = true;
                    _inGameData.MissionGenerationOffset[i]++;
                }
                else
                {
                    _inGameData.MissionsDictionary[missions[i].Name].Progression = 0;
                    _inGameData.MissionsDictionary[missions[i].Name].Claimed = false;
                }
            }
        }

        _inGameData.GlobalMissionClaimed = false;
    }

    /// <summary>
    /// The first day change turns the first-day flag off and the second-day flag on; the next
    /// change turns the second-day flag off.
    /// </summary>
    private void CheckDayKeys()
    {
        if (PlayerPrefs.GetInt(isFirstDayKey, 0) == 1)
        {
            PlayerPrefs.SetInt(isFirstDayKey, 0);
            PlayerPrefs.SetInt(isSecondDayKey, 1);
        }
        else if (PlayerPrefs.HasKey(isSecondDayKey))
        {
            PlayerPrefs.SetInt(isSecondDayKey, 0);
        }
    }

    #endregion

    #region rewards

    /// <summary>
    /// XP, level and next threshold are read before XP is added, and the loop then notifies every
    /// level crossed. With costs 100, 200 and 300, XP 90 at level 1 and a reward of 250, the total
    /// of 340 passes 100 (level 2) and then 300 (level 3). The loop stops there because no level 4
    /// exists.
    /// </summary>
    private void ApplyProgressionReward(TORDATRA.TelbetorStarterKit.ProgressionReward reward)
    {
        TORDATRA.TelbetorStarterKit.StatsManager.instance.AddCurrency(reward.CurrencyReward, true);

        int currentXP = GetXP();
        int playerLevel = GetLevel();
        int xpToLevel = GetXpToLevel(playerLevel + 1);

        IncrementXP(reward.XpReward);

        while (currentXP + reward.XpReward >= xpToLevel)
        {
            NotifyLevelUp(playerLevel + 1);
            playerLevel++;
            if (playerLevel + 1 > Data.PlayerLevels.Length)
            {
                break;
            }

            xpToLevel = GetXpToLevel(playerLevel + 1);
        }
    }

    /// <summary>
    /// GetLevel reads the already-updated XP, so the first notification unlocks skins up to the
    /// final level. Each notified level grants CurrencyRewardPerLevel and raises onPlayerLevelUp.
    /// </summary>
    private void NotifyLevelUp(int level)
    {
        CheckUnlockableSkin();

        TORDATRA.TelbetorStarterKit.StatsManager.instance.AddCurrency(Data.CurrencyRewardPerLevel, false);
        if (onPlayerLevelUp != null)
        {
            onPlayerLevelUp(level);
        }
    }

    /// <summary>
    /// Unlocks every skin at or below the current level that is not yet unlocked in the save,
    /// raising onXPSkinUnlocked for each; it returns true if any were unlocked.
    /// </summary>
    private bool CheckUnlockableSkin()
    {
        int level = GetLevel();
        bool skinWasUnlocked = false;
        foreach (var xpSkin in skinsToUnlock)
        {
            if (xpSkin.levelToUnlock <= level && !TORDATRA.TelbetorStarterKit.SkinManager.IsSkinUnlockedInSave(xpSkin.skin))
            {
                TORDATRA.TelbetorStarterKit.SkinManager.instance.UnlockSkin(xpSkin.skin, false);
                onXPSkinUnlocked?.Invoke(xpSkin.skin);
                skinWasUnlocked = true;
            }
        }

        return skinWasUnlocked;
    }

    #endregion

    #region jsonParsing

    /// <summary>
    /// Returns false when no save exists. After JsonUtility fills the struct, OnAfterDeserialize is
    /// called explicitly on the mission dictionary.
    /// </summary>
    private bool ImportJSON()
    {
        if (!PlayerPrefs.HasKey(JSONDataKey))
        {
            return false;
        }

        _inGameData = JsonUtility.FromJson<GameData>(PlayerPrefs.GetString(JSONDataKey));
        _inGameData.MissionsDictionary.OnAfterDeserialize();
        return true;
    }

    /// <summary>
    /// Before Init completes, the data is first loaded or created and repaired, as at the start of
    /// Init. OnBeforeSerialize is called explicitly on the mission dictionary before JsonUtility
    /// writes the struct under the save key.
    /// </summary>
    private void SaveJSON(GameData gameData)
    {
        if (!IsInitialized)
        {
            if (!ImportJSON())
            {
                _inGameData = new GameData(Data.Missions, MissionsPerDay, Data.Achievements);
                _inGameData.MissionDay = GetDailyMissionID();
                PlayerPrefs.SetInt(isFirstDayKey, 1);
            }

            CheckJSON();
        }

        _inGameData.MissionsDictionary.OnBeforeSerialize();
        string value = JsonUtility.ToJson(_inGameData);
        PlayerPrefs.SetString(JSONDataKey, value);
    }


    /// <summary>
    /// Replaces only the in-memory state with fresh data dated to today. PlayerPrefs keeps the old
    /// save until the next SaveJSON, and XP and the day flags are untouched.
    /// </summary>
    public void ClearJSON()
    {
        _inGameData = new GameData(Data.Missions, MissionsPerDay, Data.Achievements);
        _inGameData.MissionDay = GetDailyMissionID();
    }

    /// <summary>
    /// Arrays whose length differs from MissionsPerDay are recreated, which drops the saved offsets
    /// and cached set when the slot count changes. Missing mission and achievement entries are
    /// added, and Skipped arrays are created for saves written without them. Entries for names no
    /// longer configured are left in place.
    /// </summary>
    private void CheckJSON()
    {
        if (_inGameData.MissionGenerationOffset == null || _inGameData.MissionGenerationOffset.Length != MissionsPerDay)
        {
            _inGameData.MissionGenerationOffset = new int[MissionsPerDay];
        }

        if (_inGameData.DailyMissions == null || _inGameData.DailyMissions.Length != MissionsPerDay)
        {
            _inGameData.DailyMissions = new AchievementData[MissionsPerDay];
        }

        //Missions
        if (_inGameData.MissionsDictionary == null)
        {
            _inGameData.MissionsDictionary = new GameData.MissionDictionary();
            for (int i = 0; i < Data.Missions.Length; i++)
            {
                _inGameData.MissionsDictionary.Add(Data.Missions[i].Name, new GameData.Mission());
            }
        }
        else
        {
            for (int i = 0; i < Data.Missions.Length; i++)
            {
                if (!_inGameData.MissionsDictionary.ContainsKey(Data.Missions[i].Name))
                {
                    _inGameData.MissionsDictionary.Add(Data.Missions[i].Name, new GameData.Mission());
                }
            }
        }

        //Achievements
        if (_inGameData.AchievementsDictionary == null)
        {
            _inGameData.AchievementsDictionary = new GameData.AchievementDictionary();
            for (int i = 0; i < Data.Achievements.Length; i++)
            {
                _inGameData.AchievementsDictionary.Add(Data.Achievements[i].Name,
                    new GameData.Achievement(Data.Achievements[i].Levels.Length));
            }
        }
        else
        {
            for (int i = 0; i < Data.Achievements.Length; i++)
            {
                if (!_inGameData.AchievementsDictionary.ContainsKey(Data.Achievements[i].Name))
                {
                    _inGameData.AchievementsDictionary.Add(Data.Achievements[i].Name,
                        new GameData.Achievement(Data.Achievements[i].Levels.Length));
                }

                if (_inGameData.AchievementsDictionary[Data.Achievements[i].Name].Skipped.Levels == null)
                {
                    _inGameData.AchievementsDictionary[Data.Achievements[i].Name].Skipped =
                        new GameData.Skipped(Data.Achievements[i].Levels.Length);
                }
            }
        }
    }

    /// <summary>
    /// Serialized whole by JsonUtility; per-name state lives in the nested classes below.
    /// </summary>
    [Serializable]
    private struct GameData
    {
        public int MissionDay;
        public int[] MissionGenerationOffset;
        public AchievementData[] DailyMissions;

        public MissionDictionary MissionsDictionary;

        public bool GlobalMissionClaimed;
        public int GlobalClaimCount;

        public AchievementDictionary AchievementsDictionary;

        /// <summary>
        /// As a struct constructor, it assigns every field. It creates one blank entry per mission
        /// and one per achievement, with flag arrays sized to each achievement's level count.
        /// </summary>
        public GameData(AchievementData[] missions, int nbrDailyMissions, AchievementData[] achievements)
        {
            MissionDay = 0;
            MissionGenerationOffset = new int[nbrDailyMissions];
            DailyMissions = new AchievementData[nbrDailyMissions];

            MissionsDictionary = new MissionDictionary();
            for (int i = 0; i < missions.Length; i++)
            {
                MissionsDictionary.Add(missions[i].Name, new Mission());
            }

            GlobalMissionClaimed = false;
            GlobalClaimCount = 0;

            AchievementsDictionary = new AchievementDictionary();
            for (int i = 0; i < achievements.Length; i++)
            {
                AchievementsDictionary.Add(achievements[i].Name, new Achievement(achievements[i].Levels.Length));
            }
        }

        [Serializable]
        public class MissionDictionary : TORDATRA.TelbetorStarterKit.SerializableDictionary<string, Mission>
        {
        }

        [Serializable]
        public class AchievementDictionary : TORDATRA.TelbetorStarterKit.SerializableDictionary<string, Achievement>
        {
        }

        /// <summary>
        /// Per-mission saved state; Level indexes the configured Levels array.
        /// </summary>
        [Serializable]
        public class Mission
        {
            public bool Claimed;
            public int Level;
            public int Progression;

            public Mission()
            {
                Claimed = false;
                Level = 0;
                Progression = 0;
            }
        }

        /// <summary>
        /// A single progress value shared by all levels, with claimed and skipped flags kept per
        /// level.
        /// </summary>
        [Serializable]
        public class Achievement
        {
            public int Progression;
            public Claimed Claimed;
            public Skipped Skipped;

            public Achievement(int nbrLevels)
            {
                Progression = 0;
                Claimed = new Claimed(nbrLevels);
                Skipped = new Skipped(nbrLevels);
            }
        }

        [Serializable]
        public class Skipped
        {
            public bool[] Levels;

            public Skipped(int nbrLevels)
            {
                Levels = new bool[nbrLevels];
            }
        }

        [Serializable]
        public class Claimed
        {
            public bool[] Levels;

            public Claimed(int nbrLevels)
            {
                Levels = new bool[nbrLevels];
            }
        }
    }

    #endregion

    #region inGame

    private const string debugOffsetKey = "DEBUG_OFFSET_KEY";
    private const string JSONDataKey = "JSON_Data";
    /// <summary>
    /// Total XP is stored under this key apart from the JSON save, so ClearJSON leaves it
    /// unchanged.
    /// </summary>
    private const string LevelsXPKey = "Level_XP_";

    public static event Action<int> onPlayerLevelUp;

    public static event Action<int> onXpIncremented;
    public static event Action<TORDATRA.TelbetorStarterKit.SkinData> onXPSkinUnlocked;
    /// <summary>
    /// Level-gated skins; array order matters to GetNextUnlockableSkin.
    /// </summary>
    public XpSkin[] skinsToUnlock;

    [Serializable]
    public struct XpSkin
    {
        public TORDATRA.TelbetorStarterKit.SkinData skin;
        public int levelToUnlock;
    }

    /// <summary>
    /// Stores the new total and passes that total, not the increment, to onXpIncremented.
    /// </summary>
    private void IncrementXP(int value)
    {
        int xp = GetXP();
        PlayerPrefs.SetInt(LevelsXPKey, xp + value);

        if (onXpIncremented != null)
        {
            onXpIncremented(xp + value);
        }
    }

    public int GetXP()
    {
        return PlayerPrefs.GetInt(LevelsXPKey, 0);
    }

    /// <summary>
    /// Deterministic hash: the same seed always gives the same value, which is what keeps a day's
    /// missions reproducible for a given day, slot and offset. The cosine lies in [-1, 1], so
    /// results run from 0 to 12346. For example, seed 0 gives cos 0 = 1, so 12346, which is 5
    /// modulo 7 missions.
    /// </summary>
    private int FakeRandom(int seed)
    {
        Vector2 dotMultiplier = new Vector2(23.140692f, 2.6651442f);
        Vector2 randSeed = new Vector2(seed, -seed);
        float r = Mathf.Cos(Vector2.Dot(randSeed, dotMultiplier)) * 12345.6789f;
        return Mathf.Abs(Mathf.RoundToInt(r));
    }

    #endregion
}
#endregion
}
