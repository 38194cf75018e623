/*
 * Keeps the player XP bar and level popups in step with progression events. Handlers are
 * subscribed in Awake and removed in OnDestroy. Outside a run, XP gains animate the bar and
 * level-ups or skin unlocks show their popups at once. During a run, XP animations are skipped,
 * and an unlocked skin is stored and shown after game over. The XP canvas group cannot be
 * interacted with during play and becomes interactable again at game over.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public sealed class SGXpView : View
{
    [SerializeField]
    private PlayerXPBar _xpBar;
    [SerializeField]
    private float _xpAnimationDuration = 1.5f; 
    [SerializeField]
    private UISpawnAndMoveAnimation _xpAnimation;
    [SerializeField]
    private CanvasGroup _playerXpCanvas;
    [SerializeField]
    private Canvas _canvas;
    [SerializeField]
    private Button _button;

    /// <summary>
    /// Carries a skin unlocked mid-run across to the game-over handler.
    /// </summary>
    private bool _shouldDisplayUnlockedGunOnGameOver;
    private SGSkinData _skinToUnlockOnGameOver;

    private void Awake()
    {
        ProgressionManager.onPlayerLevelUp += OnPlayerLevelUp;
        ProgressionManager.onXpIncremented += OnXpIncremented;
        ProgressionManager.onXPSkinUnlocked += OnXPSkinUnlocked;
        SGAchievementsPage.onClaim += OnAchievementsClaimed;
        ProgressionManager.onGlobalMissionClaimed += OnGlobalMissionClaimed;
        GameMode<SpinnyGunMode>.onGameOver += OnGameOver;
        GameMode<SpinnyGunMode>.onPlay += OnPlay;
        _button.onClick.AddListener(ShowLevelRecapPopup);
    }

    private void OnPlay()
    {
        _playerXpCanvas.interactable = false;
    }

    private void ShowLevelRecapPopup()
    {
        PopupView.ShowPopup<SGLevelRecapPopup>();
    }

    private void RefreshXpBar()
    {
        _xpBar.Refresh();
    }

    private void OnDestroy()
    {
        ProgressionManager.onPlayerLevelUp -= OnPlayerLevelUp;
        ProgressionManager.onXpIncremented -= OnXpIncremented;
        ProgressionManager.onXPSkinUnlocked -= OnXPSkinUnlocked;
        SGAchievementsPage.onClaim -= OnAchievementsClaimed;
        ProgressionManager.onGlobalMissionClaimed -= OnGlobalMissionClaimed;
        GameMode<SpinnyGunMode>.onGameOver -= OnGameOver;
        GameMode<SpinnyGunMode>.onPlay -= OnPlay;
    }

    private void OnGlobalMissionClaimed(GlobalMissionReward reward)
    {
        // Only the first reward entry's XP is animated.
        _xpAnimation.SpawnAndMove(reward.Rewards[0].XpReward, transform.position, false);
    }

    private void OnPlayerLevelUp(int level)
    {
        // The bar's level-up animation always runs. The popup below is skipped while a skin-unlock
        // popup is showing or a run is in progress.
        StartCoroutine(_xpBar.LevelUpCoroutine(0.0f, level - 1));

        if (SGLevelPopup.isPlayerUnlockingASkin)
            return;

        int levelsBeforeNext = ProgressionManager.instance.GetLevelsBeforeNextUnlockableSkin();
        SkinData nextLockedSkin = ProgressionManager.instance.GetNextUnlockableSkin();

        var levelPopup = PopupView.GetPopup<SGLevelPopup>();
        if (!MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying)
        {
            levelPopup.SetParameters(levelsBeforeNext, nextLockedSkin as SGSkinData, false);
            PopupView.ShowPopup<SGLevelPopup>();
        }

    }

    private void OnXpIncremented(int newXpAmount)
    {
        // During play the bar is not animated. OnGameOver refreshes it instead.
        if (!MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying)
            StartCoroutine(_xpBar.XpIncrementedCoroutine(_xpAnimationDuration, newXpAmount));
    }

    private void OnAchievementsClaimed(ProgressionReward reward)
    {
        _xpAnimation.SpawnAndMove(reward.XpReward, transform.position, false);
    }

    private void OnXPSkinUnlocked(SkinData skin)
    {
        var levelPopup = PopupView.GetPopup<SGLevelPopup>();
        if (!MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying)
        {
            levelPopup.SetParameters(skin as SGSkinData, false);
            PopupView.ShowPopup<SGLevelPopup>();
        }

        // Outside a run, the new skin is selected, its popup is queued behind the level popup, and
        // the inventory page gets focus.
        if (!MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying)
        {
            SkinManager.instance.SetSelectedSkin(skin);

            var popup = PopupView.GetPopup<SGSkinPopup>();
            popup.SetParameters(skin);
            PopupView.QueuePopup(popup);

            PageView pageView = transform.parent.GetComponentInChildren<PageView>();
            pageView.Focus("SGInventoryPage");
        }
        else
        {
            //Player is closing the game before seeing shop popup. We have to save that and display at game over.
            _shouldDisplayUnlockedGunOnGameOver = true;
            _skinToUnlockOnGameOver = skin as SGSkinData;
        }
    }

    private void OnGameOver(bool isNewBestScore)
    {
        _playerXpCanvas.interactable = true;
        RefreshXpBar();
        if (_shouldDisplayUnlockedGunOnGameOver)
        {
            // The flag is cleared before the popup coroutine starts, so a later game over does not
            // show the skin again.
            _shouldDisplayUnlockedGunOnGameOver = false;
            StartCoroutine(DelayedSkinPopup(_skinToUnlockOnGameOver));
        }
    }

    IEnumerator DelayedSkinPopup(SGSkinData gun)
    {
        // Waits 2.6 s after game over before showing the skin popup.
        yield return new WaitForSeconds(2.6f);
        SGSkinPopup skinPopup = PopupView.GetPopup<SGSkinPopup>();
        skinPopup.SetParameters(_skinToUnlockOnGameOver);
        PopupView.ShowPopup<SGSkinPopup>();

    }
}
