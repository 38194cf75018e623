/*
 * XP bar that shows the player's level, title, badge and progress toward the next level, all read
 * from ProgressionManager. Refresh sets these directly. XpIncrementedCoroutine animates the fill
 * toward a new XP total and rolls over one or more levels, with a bump for each. While it runs,
 * the active flag makes a second call raise the target instead of starting a new run. A final
 * Refresh resyncs the bar with ProgressionManager.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using UnityEngine.UI;
using System.Collections;

public class PlayerXPBar : MonoBehaviour
{

    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _level;
    [SerializeField]
    private Image _fillBar;
    [SerializeField]
    private Image _tempFillBar;
    [SerializeField]
    private Animator _barAnimator;
    [SerializeField]
    private Image _badge;

    [SerializeField]
    private bool _refreshOnStart = true;
    private bool _isLevelUpCoroutineActive;
    private bool _isXpIncrementedCoroutineActive;
    private float _targetFillAmount;
    private int _currentBarLevel;
    private int _xpAmount;

    public bool isXpincrementedCoroutineActive()
    {
        return _isXpIncrementedCoroutineActive;
    }

    void Start()
    {

        if (_refreshOnStart)
            Refresh();
    }

    /// <summary>
    /// Returns progress within a level as (xp - level threshold) / XP of PlayerLevels[level - 1],
    /// or 0 at or below the threshold or at the last level. E.g. threshold 100, level XP 50 and xp
    /// 125 give 0.5; xp 160 gives 1.2, which the coroutine reads as a level up.
    /// </summary>
    float GetFillValue(int level, int xp)
    {
        int thisLevelThreshold = SingletonMB<ProgressionManager>.instance.GetXpToLevel(level);
        int nextLevelThreshold = SingletonMB<ProgressionManager>.instance.GetXpToLevel(level + 1);
        if (xp <= thisLevelThreshold)
        {
            return 0;
        }
        else
        {
            if (level >= SingletonMB<ProgressionManager>.instance.Data.PlayerLevels.Length)
            {
                return 0f;
            }
            else
            {
                return (float)(xp - thisLevelThreshold) / (float)SingletonMB<ProgressionManager>.instance.Data.PlayerLevels[level - 1].XP;
            }
        }
    }

    public void Refresh()
    {
        _currentBarLevel = SingletonMB<ProgressionManager>.instance.GetLevel();
        _xpAmount = SingletonMB<ProgressionManager>.instance.GetXP();
        RefreshBadge(_currentBarLevel);
        _title.text = SingletonMB<ProgressionManager>.instance.GetLevelTitle();
        _level.text = _currentBarLevel.ToString();

        // At the last level the bar is shown full.
        if (_currentBarLevel < SingletonMB<ProgressionManager>.instance.Data.PlayerLevels.Length)
        {
            _fillBar.fillAmount = GetFillValue(_currentBarLevel, _xpAmount);
            _tempFillBar.fillAmount = 0f;
        }
        else
        {
            _fillBar.fillAmount = 1f;
            _tempFillBar.fillAmount = 0f;
        }
    }
    public IEnumerator LevelUpCoroutine(float duration, int previousLevel)
    {
        yield break;
    }

    /// <summary>
    /// Animates the bar to newXpAmount, taking duration seconds for each step.
    /// </summary>
    public IEnumerator XpIncrementedCoroutine(float duration, int newXpAmount)
    {
        if (_currentBarLevel >= SingletonMB<ProgressionManager>.instance.Data.PlayerLevels.Length)
        {
            _isXpIncrementedCoroutineActive = true;
            yield return new WaitForSeconds(duration);
            _isXpIncrementedCoroutineActive = false;
            yield break;
        }
        // A run is already animating: a higher XP only raises the shared target it reads every
        // frame, and lower or equal amounts are dropped.
        if (_isXpIncrementedCoroutineActive)
        {
            if (newXpAmount > _xpAmount)
            {
                _xpAmount = newXpAmount;
                _targetFillAmount = GetFillValue(_currentBarLevel, _xpAmount);
            }
            yield break;
        }
        _isXpIncrementedCoroutineActive = true;
        _xpAmount = newXpAmount;
        float originalFillAmount = _fillBar.fillAmount;
        _targetFillAmount = GetFillValue(_currentBarLevel, _xpAmount);

        bool levelReached = true;
        while (levelReached)
        {
            levelReached = false;

            if (_targetFillAmount >= 1f)
                _tempFillBar.fillAmount = 1f;

            // Each full level fills to 1, resets to 0, moves to the next level and updates badge,
            // title and label, until the target falls below 1.
            while (_targetFillAmount >= 1f)
            {

                float t = 0.0f;
                while (t < duration)
                {
                    float fillAmount = Mathf.Clamp01(Mathf.Lerp(originalFillAmount, 1f, (t / duration)));
                    t += Time.deltaTime;
                    _fillBar.fillAmount = fillAmount;
                    yield return null;

                }

                originalFillAmount = 0f;
                _fillBar.fillAmount = 0f;
                if (_currentBarLevel <= SingletonMB<ProgressionManager>.instance.Data.PlayerLevels.Length)
                    _currentBarLevel++;
                RefreshBadge(_currentBarLevel);
                _targetFillAmount = GetFillValue(_currentBarLevel, _xpAmount);
                _title.text = SingletonMB<ProgressionManager>.instance.GetLevelTitle(_currentBarLevel);
                _level.text = _currentBarLevel.ToString();
                _barAnimator.SetTrigger("Bump");
            }
            // Reaching the last level ends with a full bar and a wait.
            if (_currentBarLevel >= SingletonMB<ProgressionManager>.instance.Data.PlayerLevels.Length)
            {
                _fillBar.fillAmount = 1f;
                yield return new WaitForSeconds(duration);
                _isXpIncrementedCoroutineActive = false;
                yield break;
            }
            float i = 0.0f;
            _targetFillAmount = GetFillValue(_currentBarLevel, _xpAmount);
            // The temporary bar jumps to the target while the main bar eases toward it.
            _tempFillBar.fillAmount = _targetFillAmount;
            while (i < duration)
            {
                float fillAmount = Mathf.Clamp01(Mathf.Lerp(originalFillAmount, _targetFillAmount, (i / duration)));

                i += Time.deltaTime;
                _fillBar.fillAmount = fillAmount;
                // A concurrent call can push the target to 1 or more mid-animation; the outer loop
                // then plays the level-up steps again.
                if (_targetFillAmount >= 1f)
                {
                    levelReached = true;
                    break;
                }
                yield return null;
            }
        }

        // Resyncs level, XP and labels with ProgressionManager before clearing the flag.
        Refresh();
        _isXpIncrementedCoroutineActive = false;

    }

    /// <summary>
    /// Scans from the end and takes the last badge whose unlock level is at or below level, so the
    /// list is read as ascending. E.g. unlock levels 1, 5 and 10 with level 7 give the badge for 5.
    /// With no match, the sprite stays unchanged.
    /// </summary>
    private void RefreshBadge(int level)
    {
        LevelBadgeManager.LevelBadge[] levelBadges = SingletonMB<LevelBadgeManager>.instance.GetLevelBadges();
        for (int i = levelBadges.Length - 1; i >= 0; i--)
        {
            if (level >= levelBadges[i].levelToUnlock)
            {
                _badge.sprite = levelBadges[i].badge;
                break;
            }
        }
    }

    [System.Serializable]
    public struct LevelBadges
    {
        public int levelToUnlock;
        public Sprite badge;
        public Color color;
    }
}
