/*
 * Achievement screen with two tabs, in progress and completed, shown as two side-by-side sections
 * that slide horizontally under a tab selector. OnInitialization builds a fixed pool of 15 block
 * views once. Each OnOpen opens the background view and sizes the selector and completed section
 * the first time. It then slides both back to the left and fills every block with random progress
 * out of 5. Claimed blocks move to the completed container, and blocks that are achieved but
 * unclaimed go first in the in-progress list.
 */
using System.Collections;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using UnityEngine.UI;

public class AchievementView : View
{
    [SerializeField]
    private Button _claimButton;
    [SerializeField]
    private AchievementBlockView _achievementBlockPrefab;
    [SerializeField]
    private RectTransform _movingSections;
    [SerializeField]
    private RectTransform _completedSection;
    [SerializeField]
    private Transform _inProgressContainer;
    [SerializeField]
    private Transform _completedContainer;

    [SerializeField]
    private Button _inProgressButton;
    [SerializeField]
    private Button _completedButton;
    [SerializeField]
    private RectTransform _tabSelector;

    private AchievementBlockView[] _achievementBlocks;

    public override void OnBackButton()
    {
        Close();
    }

    public override void OnInitialization()
    {
        // Each button passes a flag to MoveTab that works only from the other tab, so a button is
        // ignored while its own tab is showing.
        _inProgressButton.onClick.AddListener(SwitchToCompletedTab);
        _completedButton.onClick.AddListener(SwitchToInProgressTab);
        _claimButton.onClick.AddListener(OnClaimButton);

        _achievementBlocks = new AchievementBlockView[15];
        for (int i = 0; i < _achievementBlocks.Length; ++i)
        {
            _achievementBlocks[i] = Instantiate(_achievementBlockPrefab, _inProgressContainer);
        }
    }

    protected override void OnOpen()
    {
        viewManager.Open<BackgroundView>();

        // Initialize the selector size
        if (_tabSelector.sizeDelta.x == 0)
        {
            // A zero selector width marks "not yet sized". Forcing a canvas update makes the
            // layout sizes current before they are copied.
            Canvas.ForceUpdateCanvases();

            _tabSelector.sizeDelta = (_inProgressButton.transform as RectTransform).sizeDelta;
            // The completed section is made as wide as the sliding area, so a shift by that width
            // shows exactly this section.
            _completedSection.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _movingSections.rect.width);
        }

        // Go back to initial position
        var position = _tabSelector.anchoredPosition;
        position.x = 0;
        _tabSelector.anchoredPosition = position;

        position = _movingSections.anchoredPosition;
        position.x = 0;
        _movingSections.anchoredPosition = position;

        // Spawn stuff
        foreach (var block in _achievementBlocks)
        {
            // The integer Range excludes its maximum, so progress is 0 to 5, and only 5 counts as
            // achieved. About half of the achieved blocks come out claimed.
            int currentAmount = Random.Range(0, 6);
            bool isAchieved = currentAmount == 5;
            bool isClaimed = isAchieved && Random.Range(0, 2) != 0;

            block.Set("Do 5 turns", currentAmount, 5, isClaimed);
            // Every block first returns to the in-progress container, so blocks claimed on an
            // earlier open are sorted again.
            block.transform.SetParent(_inProgressContainer);

            if (isClaimed)
            {
                block.transform.SetParent(_completedContainer);
            }
            else if (isAchieved)
            {
                block.transform.SetAsFirstSibling();
            }
        }
    }

    protected override void OnClose() { }

    private void OnClaimButton()
    {
    }

    private void SwitchToCompletedTab()
    {
        StartCoroutine(MoveTab(true));
    }

    private void SwitchToInProgressTab()
    {
        StartCoroutine(MoveTab(false));
    }

    private IEnumerator MoveTab(bool goToCompleted)
    {
        var tabPosition = _tabSelector.anchoredPosition;
        // The target is always the opposite side from where the selector is now. goToCompleted =
        // true continues only from a position right of 0, back to 0. false continues only from 0,
        // moving right by the selector's width.
        var tabTarget = tabPosition.x > 0 ? 0 : _tabSelector.sizeDelta.x;
        if (tabTarget == 0 && !goToCompleted)
        {
            yield break;
        }
        else if (tabTarget > 0 && goToCompleted)
        {
            yield break;
        }

        var viewportPosition = _movingSections.anchoredPosition;
        // The sections slide to -width when at 0 or right of it, and back to 0 when left of it.
        var viewportTarget = viewportPosition.x < 0 ? 0 : -_movingSections.rect.width;

        // Each frame lerps from the current value with a growing t, so the motion eases out over
        // about 0.3 s of unscaled time. The lines after the loop snap to the exact targets.
        for (var t = 0f; t < 1 - Mathf.Epsilon; t += Time.unscaledDeltaTime / 0.3f)
        {
            tabPosition.x = Mathf.Lerp(tabPosition.x, tabTarget, t);
            _tabSelector.anchoredPosition = tabPosition;

            viewportPosition.x = Mathf.Lerp(viewportPosition.x, viewportTarget, t);
            _movingSections.anchoredPosition = viewportPosition;

            yield return null;
        }

        tabPosition.x = tabTarget;
        _tabSelector.anchoredPosition = tabPosition;
        viewportPosition.x = viewportTarget;
        _movingSections.anchoredPosition = viewportPosition;
    }
}
