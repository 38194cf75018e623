/*
 * Builds a two-tab achievements screen with one reusable item for each achievement level, sorted
 * into completed and in-progress containers. OnInitialize creates the pooled items once and wires
 * the tab, sound and claim buttons. Each OnFocused call recomputes every level's state from
 * ProgressionManager, reparents and reorders the items, updates the done/total counter and the
 * claim button, and returns to the in-progress tab. Tabs switch by sliding _movingSections
 * sideways by its own width, with x >= 0 meaning in-progress is showing. A completed skip rebuilds
 * the page through OnFocused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// The UI page displaying user's achievements.
/// </summary>
public partial class AchievementsPage : Page
{
    [SerializeField]
    protected Button _claimButton = null;

    [SerializeField]
    protected CanvasGroup _claimButtonCanvas = null;

    [SerializeField]
    protected RectTransform _movingSections = null;

    [SerializeField]
    protected RectTransform _completedSection = null;

    [SerializeField]
    protected Transform _inProgressContainer = null;
    [SerializeField]
    protected Transform _completedContainer = null;
    [SerializeField]
    protected Button _inProgressButton = null;
    [SerializeField]
    protected Button _completedButton = null;
    [SerializeField]
    protected RectTransform _tabSelector = null;
    /// <summary>
    /// Pool sized in InitAchievements to the total number of levels;
    /// ReorderAchievementsByCompletion fills it front to back, completed levels first, and each
    /// level goes to exactly one item.
    /// </summary>
    protected AchievementItem[] _achievementItems;
    [SerializeField]
    protected AchievementItem _achievementItemPrefab = null;
    [SerializeField]
    protected GameObject _allAchievementsCompleted = null;

    /// <summary>
    /// Looked up from the tab buttons' children in OnInitialize; AdaptTabsButtons colors them, so
    /// it cannot run before initialization.
    /// </summary>
    protected Text _inProgressTabText;
    protected Text _completedTabText;
    [SerializeField]
    protected Color _textColorWhenSelected;
    [SerializeField]
    protected float _tabsScaleWhenSelected = 1.05f;

    [SerializeField]
    private Text _totalAchievementText = null;
    /// <summary>
    /// Sum of Levels.Length over all achievements, added up in InitAchievements without being
    /// reset, so running that method again would count the levels twice.
    /// </summary>
    private int _totalNumberOfAchievements;
    /// <summary>
    /// Levels that are reached and claimed, reset and recounted by each
    /// ReorderAchievementsByCompletion pass.
    /// </summary>
    private int _currentlyDoneAchievements;

    /// <summary>
    /// Defines the initial behaviour of the page.<br />
    /// </summary>
    /// <remarks>
    /// The default behaviour is creating pool of achievement items and setting up the claim button.
    /// </remarks>
    /// <example>
    /// <b>TIPS</b>
    /// <br />- When customizing, you can remove the base.OnInitialize() line, or call it at different moment.
    /// </example>
    protected override void OnInitialize()
    {
        InitAchievements();

        _inProgressButton.onClick.AddListener(SwitchToInProgressTab);
        _completedButton.onClick.AddListener(SwitchToCompletedTab);
        _inProgressButton.onClick.AddListener(() => SoundManager.instance.PlaySfx("button", true, 1f, false));
        _completedButton.onClick.AddListener(() => SoundManager.instance.PlaySfx("button", true, 1f, false));
        _claimButton.onClick.AddListener(OnClaim);

        _inProgressTabText = _inProgressButton.GetComponentInChildren<Text>();
        _completedTabText = _completedButton.GetComponentInChildren<Text>();

        // Requests a rewarded video ahead of time for the skip buttons, which call
        // ShowRewardedVideo.
        AdsManager.instance.FetchRewardedVideo();
    }

    /// <summary>
    /// Counts every level of every achievement and instantiates one item per level under the
    /// in-progress container; achievements with 2, 3 and 1 levels give 6 items. Afterwards items
    /// are only moved between containers, never created again.
    /// </summary>
    protected virtual void InitAchievements()
    {
        for (int i = 0; i < ProgressionManager.instance.Data.Achievements.Length; i++)
        {
            _totalNumberOfAchievements += ProgressionManager.instance.Data.Achievements[i].Levels.Length;
        }

        _achievementItems = new AchievementItem[_totalNumberOfAchievements];

        for (int i = 0; i < _achievementItems.Length; i++)
        {
            _achievementItems[i] = Instantiate(_achievementItemPrefab, _inProgressContainer);
        }
    }

    /// <summary>
    /// Rebuilds the whole page from current progression; OnClaim and a completed skip also call it.
    /// </summary>
    protected override void OnFocused()
    {
        // Gives the completed section the width of _movingSections, the same distance MoveTab
        // slides by.
        _completedSection.sizeDelta = new Vector2(_movingSections.rect.width, _completedSection.sizeDelta.y);
        // Scrolls both lists back to the top by zeroing their local y.
        _inProgressContainer.localPosition = new Vector3(_inProgressContainer.localPosition.x, 0, _inProgressContainer.localPosition.z);
        _completedContainer.localPosition = new Vector3(_completedContainer.localPosition.x, 0, _completedContainer.localPosition.z);
        // Same side test as MoveTab: a non-negative x is the in-progress position.
        bool isInProgressTabActive = _movingSections.localPosition.x >= 0;
        AdaptTabsButtons(isInProgressTabActive);

        // Must run before the counter text and the empty check below, since it recounts
        // _currentlyDoneAchievements and moves items between containers; 6 levels with 4 claimed
        // shows "4/6".
        ReorderAchievementsByCompletion();
        _totalAchievementText.text = string.Format("{0}/{1}", _currentlyDoneAchievements, _totalNumberOfAchievements);

        // The claim button is half transparent and not interactable when nothing can be claimed.
        if (ProgressionManager.instance.HasClaimableAchievements())
        {
            _claimButtonCanvas.interactable = true;
            _claimButtonCanvas.alpha = 1f;
        }
        else
        {
            _claimButtonCanvas.interactable = false;
            _claimButtonCanvas.alpha = 0.50f;
        }

        // After reordering, an empty in-progress container means every level has been claimed.
        if (_inProgressContainer.transform.childCount == 0)
        {
            _allAchievementsCompleted.SetActive(true);
        }
        else
        {
            _allAchievementsCompleted.SetActive(false);
        }

        // Always ends on the in-progress tab; MoveTab does nothing if it is already showing.
        SwitchToInProgressTab();
    }

    /// <summary>
    /// Sort key for one achievement level: level indexes data.Levels, progression is the fraction
    /// of the objective reached, or 100 once the level is reached or skipped.
    /// </summary>
    struct SortAchievementStruct
    {
        public AchievementData data;
        public int level;
        public float progression;

        public SortAchievementStruct(AchievementData _data, int _level, float _progression)
        {
            data = _data;
            level = _level;
            progression = _progression;
        }
    }

    private void ReorderAchievementsByCompletion()
    {
        List<SortAchievementStruct> doneAchievements = new List<SortAchievementStruct>();
        List<SortAchievementStruct> inProgressAchievements = new List<SortAchievementStruct>();

        // Every level lands in exactly one of the two lists.
        _currentlyDoneAchievements = 0;
        for (int i = 0; i < ProgressionManager.instance.Data.Achievements.Length; i++)
        {
            AchievementData achievementData = ProgressionManager.instance.Data.Achievements[i];
            // Progression belongs to the achievement as a whole, so each level compares the same
            // number with its own objective: with completion 25 and objectives 10 and 50, level 0
            // is reached and level 1 gets 25/50 = 0.5.
            int completion = ProgressionManager.instance.GetAchievementProgression(achievementData);

            for (int y = 0; y < achievementData.Levels.Length; y++)
            {
                // A skipped level counts as reached even below its objective. Reached and claimed
                // levels go to the completed list and the counter; reached but unclaimed ones stay
                // in progress with progression 100, above any partial fraction, so they sort to
                // the top.
                if (completion >= achievementData.Levels[y].Objective || ProgressionManager.instance.GetAchievementSkipped(achievementData, y))
                {
                    if (ProgressionManager.instance.GetAchievementClaimed(achievementData, y))
                    {
                        doneAchievements.Add(new SortAchievementStruct(achievementData, y, 100f));
                        _currentlyDoneAchievements++;

                    }
                    else
                    {
                        inProgressAchievements.Add(new SortAchievementStruct(achievementData, y, 100f));
                    }
                }
                else
                {
                    // Float division gives the fraction reached, for example 30 of 100 gives 0.3.
                    inProgressAchievements.Add(new SortAchievementStruct(achievementData, y, (float)completion / (float)achievementData.Levels[y].Objective));
                }
            }
        }

        // Completed items are ordered by level, then description; in-progress ones by progression,
        // highest first.
        doneAchievements.Sort(SortAchievementByLevel);
        inProgressAchievements.Sort(SortAchievementByProgression);

        // One cursor into the pool for both loops, so in-progress items follow the completed ones
        // in the array.
        int index = 0;

        //done achievements display
        for (int i = 0; i < doneAchievements.Count; i++)
        {
            LocalizationKey description = ProgressionManager.instance.GetAchievementDescription(doneAchievements[i].data);
            int progress = ProgressionManager.instance.GetAchievementProgression(doneAchievements[i].data);
            int objective = ProgressionManager.instance.GetAchievementObjective(doneAchievements[i].data, doneAchievements[i].level);
            bool claimed = ProgressionManager.instance.GetAchievementClaimed(doneAchievements[i].data, doneAchievements[i].level);
            int rewardAmount = ProgressionManager.instance.GetAchievementReward(doneAchievements[i].data, doneAchievements[i].level);
            int xpAmount = ProgressionManager.instance.GetAchievementXPReward(doneAchievements[i].data, doneAchievements[i].level);
            bool skipped = ProgressionManager.instance.GetAchievementSkipped(doneAchievements[i].data, doneAchievements[i].level);

            _achievementItems[index].Set(
                description,
                progress,
                objective,
                claimed,
                rewardAmount,
                xpAmount,
                skipped
            );

            // An item arriving from the other container is appended as its last child; one already
            // here is moved to sibling position i, its rank in the sorted list.
            if (_achievementItems[index].transform.parent != _completedContainer)
            {
                _achievementItems[index].transform.SetParent(_completedContainer);
            }
            else
            {
                _achievementItems[index].transform.SetSiblingIndex(i);
            }
            index++;
        }

        //in progress achievements
        for (int i = 0; i < inProgressAchievements.Count; i++)
        {
            LocalizationKey description = ProgressionManager.instance.GetAchievementDescription(inProgressAchievements[i].data);
            int progress = ProgressionManager.instance.GetAchievementProgression(inProgressAchievements[i].data);
            int objective = ProgressionManager.instance.GetAchievementObjective(inProgressAchievements[i].data, inProgressAchievements[i].level);
            bool claimed = ProgressionManager.instance.GetAchievementClaimed(inProgressAchievements[i].data, inProgressAchievements[i].level);
            int rewardAmount = ProgressionManager.instance.GetAchievementReward(inProgressAchievements[i].data, inProgressAchievements[i].level);
            int xpAmount = ProgressionManager.instance.GetAchievementXPReward(inProgressAchievements[i].data, inProgressAchievements[i].level);
            bool skipped = ProgressionManager.instance.GetAchievementSkipped(inProgressAchievements[i].data, inProgressAchievements[i].level);

            _achievementItems[index].Set(
                description,
                progress,
                objective,
                claimed,
                rewardAmount,
                xpAmount,
                skipped
            );

            // Copies for the lambda: i and index change after this iteration, so capturing them
            // directly would make every button use their final values.
            int itemIndex = index;
            int achievementIndex = i;
            // Items are reused on every refresh, so earlier listeners are cleared; otherwise one
            // press would also skip levels the item showed before.
            _achievementItems[index].skipButton().onClick.RemoveAllListeners();
            _achievementItems[index].skipButton().onClick.AddListener(() => OnSkipItem(_achievementItems[itemIndex], inProgressAchievements[achievementIndex].data, inProgressAchievements[achievementIndex].level));

            if (_achievementItems[index].transform.parent != _inProgressContainer)
            {
                _achievementItems[index].transform.SetParent(_inProgressContainer);
            }
            else
            {
                _achievementItems[index].transform.SetSiblingIndex(i);
            }
            index++;
        }
    }

    /// <summary>
    /// Skips the level only when the rewarded video reports success, passing OnFocused as the
    /// callback so the page is rebuilt afterwards.
    /// </summary>
    private void OnSkipItem(AchievementItem item, AchievementData data, int level)
    {
        AdsManager.instance.ShowRewardedVideo(success =>
        {
            if (success)
                ProgressionManager.instance.SkipAchievement(data, level, OnFocused);
        });
    }

    /// <summary>
    /// Comparison for List.Sort giving descending progression: 0.8 sorts before 0.3, and equal
    /// values fall back to level order.
    /// </summary>
    private int SortAchievementByProgression(SortAchievementStruct a, SortAchievementStruct b)
    {
        if (a.progression < b.progression)
        {
            return 1;
        }
        else if (a.progression == b.progression)
        {
            return SortAchievementByLevel(a, b);
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Ascending level index; for equal levels, a culture-sensitive comparison of the localized
    /// descriptions, so the order can change with the current language.
    /// </summary>
    private int SortAchievementByLevel(SortAchievementStruct a, SortAchievementStruct b)
    {
        if (a.level < b.level)
        {
            return -1;
        }
        else if (a.level == b.level)
        {
            return String.Compare(LocalizationManager.instance.GetLocalizedString(a.data.Description), LocalizationManager.instance.GetLocalizedString(b.data.Description));
        }
        else
        {
            return 1;
        }
    }

    /// <summary>
    /// Slides to the completed tab and scrolls its list back to the top.
    /// </summary>
    private void SwitchToCompletedTab()
    {
        StartCoroutine(MoveTab(false));
        _completedContainer.localPosition = new Vector3(_completedContainer.localPosition.x, 0, _completedContainer.localPosition.z);
    }

    private void SwitchToInProgressTab()
    {
        StartCoroutine(MoveTab(true));
        _inProgressContainer.localPosition = new Vector3(_inProgressContainer.localPosition.x, 0, _inProgressContainer.localPosition.z);
    }

    /// <summary>
    /// Scales the selected tab button by _tabsScaleWhenSelected and gives its text
    /// _textColorWhenSelected, resetting the other button to unit scale and white text.
    /// </summary>
    private void AdaptTabsButtons(bool isInProgressTabActive)
    {
        if (isInProgressTabActive)
        {
            _inProgressButton.transform.localScale = new Vector3(_tabsScaleWhenSelected, _tabsScaleWhenSelected, 1f);
            _completedButton.transform.localScale = new Vector3(1f, 1f, 1f);
            _inProgressTabText.color = _textColorWhenSelected;
            _completedTabText.color = Color.white;
        }
        else
        {
            _inProgressButton.transform.localScale = new Vector3(1f, 1f, 1f);
            _completedButton.transform.localScale = new Vector3(_tabsScaleWhenSelected, _tabsScaleWhenSelected, 1f);
            _inProgressTabText.color = Color.white;
            _completedTabText.color = _textColorWhenSelected;
        }
        
    }
    
    protected virtual IEnumerator MoveTab(bool goToInProgress)
    {
        Vector2 viewportPosition = _movingSections.localPosition;
        // The target is always the side not currently showing: 0 when x < 0, otherwise minus the
        // strip width.
        var viewportTarget = viewportPosition.x < 0 ? 0 : -_movingSections.rect.width;
        // Both branches catch a request for the tab already showing, leaving the strip and button
        // styling untouched.
        if (viewportTarget == 0 && goToInProgress == false)
        {
            yield break;
        }
        else if (viewportTarget < 0 && goToInProgress == true)
        {
            yield break;
        }
        AdaptTabsButtons(goToInProgress);

        // t grows by unscaled frame time over 0.3, so the slide takes about 0.3 seconds even while
        // Time.timeScale is 0; each frame lerps from the already moved position, which eases out
        // faster than a linear move.
        for (float t = 0; t < 1 - Mathf.Epsilon; t += Time.unscaledDeltaTime / 0.3f)
        {
            viewportPosition.x = Mathf.Lerp(viewportPosition.x, viewportTarget, t);
            _movingSections.localPosition = viewportPosition;
            yield return null;
        }

        // Snaps exactly onto the target, since the loop stops before t reaches 1.
        viewportPosition.x = viewportTarget;
        _movingSections.localPosition = viewportPosition;
    }

    /// <summary>
    /// Called when the claim button is pressed.
    /// </summary>
    /// <remarks>
    /// If overriden, the OnFocused() function is not called automatically anymore, you have to call it yourself.
    /// </remarks>
    protected virtual void OnClaim()
    {
        // Claims every claimable level, then rebuilds the page so items and counter match.
        ProgressionManager.instance.ClaimAllAchievements();
        OnFocused();
    }
}
