/*
 * Shows the player's currency and animates coins flying into the counter whenever a reward arrives
 * from a daily gift, mission, global mission, achievement, streak hit, boss kill, shop purchase or
 * level-up. Awake subscribes to these static events and OnDestroy removes every one of them. Each
 * handler calls SpawnAndMoveCoins, which places coins on the canvas through SpawnCoin and starts
 * one MoveCoin coroutine per coin. The StatsManager.preventDisplayUpdate flag is shared state:
 * while it is set, SetCurrency ignores balance changes and arriving coins add their own amounts to
 * the text instead. SetTextDisplayed clears the flag again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TORDATRA.TelbetorStarterKit;

public sealed class SGCurrencyView : View
{
    /// <summary>
    /// Used in MoveCoin as duration = distance / speed; for example, 480 canvas units at a speed of
    /// 960 take 0.5 seconds.
    /// </summary>
    [SerializeField] float _coinMoveSpeed = 1; //per screen space second
    /// <summary>
    /// Most coins spawned for one reward; larger amounts are split across this many coins.
    /// </summary>
    [SerializeField] int _capNbrCoins = 20;
    
    [SerializeField]
    UnityEngine.UI.Text _currencyText;

    [SerializeField]
    RectTransform _coinCanvas;
    [SerializeField]
    RectTransform _coinPrefab;

    [SerializeField]
    Animator _countAnimator;

    /// <summary>
    /// Highest number written to the text; larger balances are shown as this cap.
    /// </summary>
    const float MAX_DEFAULT_DISPLAY = 99999;
    /// <summary>
    /// Last value passed to SetTextDisplayed, even above the cap; arriving coins add to it. It is
    /// -1 only until Awake sets it.
    /// </summary>
    int _currentDisplayed = -1;

    SGMissionPage _missionPage = null;
    SGAchievementsPage _achievementPage = null;

    SpinnyGunMode _mode;

    Vector3 _cameraPosition;
    /// <summary>
    /// Canvas units per world unit. An orthographic size is half the visible world height, so that
    /// half-height maps to 960 units; for example, a size of 5 gives 192.
    /// </summary>
    float _worldToCanvas;

    /// <summary>
    /// Set on each stage change; chooses which streak events pay out coins in
    /// SpinnyGunMode_onStreak.
    /// </summary>
    bool _bossFlag;

    #region SG tweak
    [SerializeField]
    private UnityEngine.UI.Button _coinButton = null;

    [SerializeField]
    private GameObject _cadreGameObject = null;
    [SerializeField]
    private GameObject _crossGameObject = null;
    #endregion

    #region Initial trajectory
    [SerializeField] float _initialTrajectoryDuration = 0.5f;
    [SerializeField] float _initialTrajectoryRandomRadius = 25;

    [SerializeField] float _initialTrajectoryHeight = 100; //Height from the original coin position
    [SerializeField] float _initialTrajectoryOffset = 100; //Horizontal spacing between two first coins
    [SerializeField] AnimationCurve _initialTrajectory = null; //Graph normalized
    #endregion

    /// <summary>
    /// Number of coins currently in flight; MoveCoin uses it so that only the last coin in flight
    /// triggers the counter animation.
    /// </summary>
    int _numberCurrentCoins;

    void Awake()
    {
        // Shows the current balance before any event can arrive.
        SetTextDisplayed(SingletonMB<StatsManager>.instance.currency);

        StatsManager.onCurrencyChanged += SetCurrency;
        SpinnyGunMode.onStreak += SpinnyGunMode_onStreak;
        SpinnyGunMode.onStageChanged += SpinnyGunMode_onStageChanged;
        GameMode<SpinnyGunMode>.onGameOver += OnGameOver;
        GameMode<SpinnyGunMode>.onPlay += OnPlay;

        ProgressionManager.onGlobalMissionClaimed += MissionPage_onClaimGlobalReward;
        ProgressionManager.onMissionClaimed += MissionPage_onClaimMission;
        ProgressionManager.onPlayerLevelUp += OnPlayerLevelUp;
        
        SGDailyGiftPopup.onReward += SGDailyGiftPopup_onReward;
        SGAchievementsPage.onClaim += SGAchievementsPage_onClaim;
        SGShopPopup.onCoinsBought += SGShopPopup_OnCoinsBought;

        _coinButton.onClick.AddListener(OpenPopup);

        float orthoSize = Camera.main.orthographicSize;
        _worldToCanvas = 960f / orthoSize;

        // Captured once here, so later camera moves are not reflected in coin spawn positions.
        _cameraPosition = Camera.main.transform.position;

        // Kept for its bossReward, the payout for a boss kill.
        _mode = MainProcess.instance.GetMode<SpinnyGunMode>(1);
    }

    /// <summary>
    /// The events are static, so without unsubscribing they would keep calling into this destroyed
    /// view.
    /// </summary>
    void OnDestroy()
    {
        StatsManager.onCurrencyChanged -= SetCurrency;
        SpinnyGunMode.onStreak -= SpinnyGunMode_onStreak;
        SpinnyGunMode.onStageChanged -= SpinnyGunMode_onStageChanged;
        GameMode<SpinnyGunMode>.onGameOver -= OnGameOver;
        GameMode<SpinnyGunMode>.onPlay -= OnPlay;

        ProgressionManager.onGlobalMissionClaimed -= MissionPage_onClaimGlobalReward;
        ProgressionManager.onMissionClaimed -= MissionPage_onClaimMission;
        ProgressionManager.onPlayerLevelUp -= OnPlayerLevelUp;

        SGDailyGiftPopup.onReward -= SGDailyGiftPopup_onReward;
        SGAchievementsPage.onClaim -= SGAchievementsPage_onClaim;
        SGShopPopup.onCoinsBought -= SGShopPopup_OnCoinsBought;
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
    }

    void SGDailyGiftPopup_onReward(SGDailyGiftItem item)
    {
        int amount = item.GetCurrencyReward();
        Vector3 position = item.GetCoinPosition();
        SpawnAndMoveCoins(amount, position);
    }
    
    void SpinnyGunMode_onStageChanged(int stage, bool isBoss, bool isBossHard)
    {
        _bossFlag = isBoss;
    }
    
    /// <summary>
    /// Spawn and move in the UI the corresponding amount of coins.
    /// The number of coins may be capped to <c>_capNbrCoins</c>.
    /// <br/><br/>
    /// The call is non-blocking.
    /// </summary>
    /// <param name="amount">The total amount to be distributed across the coins</param>
    /// <param name="initialPostion">The initial position of the coins in world space.</param>
    /// <param name="useCamera"><c>True</c> if the current camera position must be taak into account.</param>
    public void SpawnAndMoveCoins(int amount, Vector3 initialPostion, bool useCamera = false)
    {
        // Read once, so every coin from this call either adds to the counter on arrival or does
        // not, even if the flag is cleared while they fly.
        bool shouldIncreaseCount = StatsManager.instance.preventDisplayUpdate;
        
        // Small rewards use one coin per unit; zero or negative amounts spawn nothing.
        if (amount <= _capNbrCoins)
        {
            for (int i = 0; i < amount; ++i)
            {
                RectTransform coin = SpawnCoin(initialPostion, useCamera);
                StartCoroutine(MoveCoin(coin, shouldIncreaseCount));
            }
        }
        else
        {
            int remainingNumberCoins = _capNbrCoins;
            for (int i = 0; i < _capNbrCoins; ++i)
            {
                // Integer division spreads the amount so that the total is exact, because the last
                // coin takes whatever is left. Example: 45 over 20 coins gives fifteen coins of 2
                // followed by five coins of 3.
                int amountPerCoin = amount / remainingNumberCoins;

                RectTransform coin = SpawnCoin(initialPostion, useCamera);
                StartCoroutine(MoveCoin(coin, shouldIncreaseCount, amountPerCoin));

                remainingNumberCoins--;
                amount -= amountPerCoin;
            }
        }
    }
    
    void MissionPage_onClaimMission(AchievementData mission)
    {
        // Looked up lazily on first claim and cached.
        if (_missionPage == null)
        {
            _missionPage = (SGMissionPage)FindObjectOfType(typeof(SGMissionPage));
        }

        int level = SingletonMB<ProgressionManager>.instance.GetMissionLevel(mission);
        // Pays the reward of the mission's current level, as reported by ProgressionManager.
        int amount = mission.Levels[level].Reward;
        var position = _missionPage.GetMissionPosition(mission);
        SpawnAndMoveCoins(amount, position);
    }

    void MissionPage_onClaimGlobalReward(GlobalMissionReward missionReward)
    {
        if (_missionPage == null)
        {
            _missionPage = (SGMissionPage)FindObjectOfType(typeof(SGMissionPage));
        }

        var position = _missionPage.GetGlobalRewardCoinPosition();

        // Only the first reward entry's currency is animated.
        SpawnAndMoveCoins(missionReward.Rewards[0].CurrencyReward, position);
    }

    void SGAchievementsPage_onClaim(ProgressionReward reward)
    {
        if (_achievementPage == null)
        {
            _achievementPage = (SGAchievementsPage)FindObjectOfType(typeof(SGAchievementsPage));
        }

        Vector3 position = _achievementPage.GetCoinOriginalPosition();

        SpawnAndMoveCoins(reward.CurrencyReward, position);
    }

    void SpinnyGunMode_onStreak(int streakCount, HitTargetInfo target)
    {
        // Outside boss stages, each streak hit after the first flies one coin.
        if(!_bossFlag && streakCount > 1)
        {
            SpawnAndMoveCoins(1, target.position, true);
        }

        // On boss stages coins come only from the hit that brings the target to zero hp, paying
        // the mode's boss reward.
        if(_bossFlag && target.hp == 0)
        {
            SpawnAndMoveCoins(_mode.bossReward, target.position, true);
        }
    }
    
    RectTransform SpawnCoin(Vector3 targetPosition, bool useCamera = false)
    {
        // Created under this view first, so anchoredPosition is relative to it; reparenting with
        // worldPositionStays true then keeps the coin at the same screen spot under _coinCanvas.
        RectTransform coin = Instantiate<RectTransform>(_coinPrefab, transform);

        // With useCamera, the position is taken relative to the camera captured in Awake;
        // otherwise world coordinates are scaled as they are.
        Vector3 worldFromCamera = targetPosition - (useCamera ? _cameraPosition : Vector3.zero);

        coin.anchoredPosition = worldFromCamera * _worldToCanvas;

        coin.SetParent(_coinCanvas, true);

        return coin;
    }

    /// <summary>
    /// Move a coin from its current position toward the coin bar.
    /// </summary>
    /// <param name="coin"></param>
    /// <param name="shouldIncreaseCount">Should the coin increase the displayed currency</param>
    /// <param name="amountPerCoin">The amount of monetary unit contained in one coin</param>
    IEnumerator MoveCoin(RectTransform coin, bool shouldIncreaseCount, int amountPerCoin = 1)
    {
        // Counted up at the start and down at the end, so the counter reflects coins still moving.
        _numberCurrentCoins++;

        float duration = _initialTrajectoryDuration;

        Vector2 position = coin.anchoredPosition;
        Vector2 initialPosition = position;

        Vector2 randomOffset = UnityEngine.Random.insideUnitCircle * _initialTrajectoryRandomRadius;
        // Coins on the right of the anchor hop left and coins on the left hop right by the offset,
        // with random jitter so that coins from one reward spread apart.
        float dstX = initialPosition.x + ((position.x > 0 ? -1 : 1) * _initialTrajectoryOffset) + randomOffset.x;
        float height = _initialTrajectoryHeight + randomOffset.y;

        // The loop ends early if the view becomes inactive; the coin is still destroyed and
        // counted below.
        for (float t = 0; t <= 1 && gameObject.activeInHierarchy; t += Time.deltaTime / duration)
        {
            position.x = Mathf.Lerp(initialPosition.x, dstX, t);
            // The curve is normalized, so its output at t scales the arc height added above the
            // start point.
            position.y = initialPosition.y + (_initialTrajectory.Evaluate(t) * height);

            coin.anchoredPosition = position;
            yield return null;
        }

        // A straight flight to anchoredPosition zero, the anchor of the coin canvas, at constant
        // speed, so farther coins take longer.
        duration = coin.anchoredPosition.magnitude / _coinMoveSpeed;

        Vector2 src = coin.anchoredPosition;
        Vector2 dst = Vector2.zero;

        for (float t = 0; t <= duration && gameObject.activeInHierarchy; t += Time.deltaTime)
        {
            coin.anchoredPosition = Vector2.Lerp(src, dst, t / duration);
            yield return null;
        }

        Destroy(coin.gameObject);

        if (shouldIncreaseCount)
        {
            // Adds this coin's share to the value already shown, so the counter climbs as coins
            // land.
            SetTextDisplayed(_currentDisplayed + amountPerCoin);
        }

        // Only the coin that is alone in flight when it lands fires the animation, so a burst of
        // coins triggers it once, at the end.
        if (_numberCurrentCoins == 1)
        {
            _countAnimator.SetTrigger("OnChanged");
        }

        _numberCurrentCoins--;
    }

    /// <summary>
    /// Set the displayed currency of this view. The update is immediately displayed.
    /// </summary>
    /// <param name="currency">The currency to displayed (force the update even if asked otherwise).</param>
    public void SetCurrency(int currency)
    {
        // While the flag is set, arriving coins drive the text instead.
        if (!StatsManager.instance.preventDisplayUpdate) //If not moving coins
        {
            SetTextDisplayed(currency);
        }
    }

    /// <summary>
    /// Display the given amount to the text field.
    /// </summary>
    /// <param name="currency"></param>
    void SetTextDisplayed(int currency)
    {
        // Example: 123456 is shown as 99999, but _currentDisplayed stores 123456 so later
        // additions build on the true value.
        if (currency <= MAX_DEFAULT_DISPLAY)
        {
            _currencyText.text = currency.ToString();
        }
        else
        {
            _currencyText.text = MAX_DEFAULT_DISPLAY.ToString();
        }

        _currentDisplayed = currency;
        // Clearing the flag lets the next currency change be displayed directly.
        StatsManager.instance.preventDisplayUpdate = false;
    }

    #region SG tweak
    /// <summary>
    /// Open the Shop Popup.
    /// </summary>
    public void OpenPopup()
    {
        PopupView.ShowPopup<SGShopPopup>();
    }

    /// <summary>
    /// Callback call when the shop pop-up triggers the <c>SGShopPopup.onCoinsBought</c> event.
    /// </summary>
    /// <param name="amount">The amount of bought coins.</param>
    void SGShopPopup_OnCoinsBought(int amount)
    {
        // Starts from this view's own position, offset by the camera.
        SpawnAndMoveCoins(amount, transform.position, true);
    }

    void OnPlay()
    {
        // During play the shop button is disabled and its frame and cross are hidden; OnGameOver
        // restores all three.
        _coinButton.interactable = false;
        _cadreGameObject.SetActive(false);
        _crossGameObject.SetActive(false);
    }

    void OnGameOver(bool isBestScore)
    {
        _coinButton.interactable = true;
        _cadreGameObject.SetActive(true);
        _crossGameObject.SetActive(true);
    }

    void OnPlayerLevelUp(int level)
    {
        // Level-ups during a run are skipped here.
        if (MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying)
        {
            //No need to move the coins as it will reward them during game mode.
            return;
        }

        SpawnAndMoveCoins(ProgressionManager.instance.Data.CurrencyRewardPerLevel, transform.position, true);
    }
    #endregion
}
