/*
 * Drives the boss-stage overlay: it opens when a boss stage starts and closes when a later
 * non-boss stage or game over arrives. Opening runs BossStageAnim, which sizes the heart row to
 * the boss's life, hides both world cameras and plays the versus intro. Each target hit then greys
 * the rightmost lit heart. Closing runs CloseUI, which disables firing, grants the XP reward for
 * the boss rarity, animates the XP bar and finally restores cameras and firing. Level-up and
 * XP-skin events play a delayed popup while the view is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGBossView : View
{
	public Text bossName;
	public Image life;
	public Image gunImage;
	public GameObject bossDefeat;
	public Image bossImage;
	public SpriteRenderer[] gunSpriteRenderers;
	public Animator animator;

	public GameObject versus;
	public GameObject dbzFx;

	public Text textBossHard;

	/// <summary>
	/// Set for the length of a defeat sequence so CloseUI ignores repeated close requests until it
	/// finishes.
	/// </summary>
	public bool isClosing = false;

	public Color lifeColor = Color.white;
	public Color noLifeColor = Color.white;

	Canvas _canvas;

	SpinnyGunMode _mode;
	Camera _camera;
	Camera _gunCamera;
	/// <summary>
	/// Index of the rightmost heart still lit; it becomes -1 once every heart is spent, and
	/// Target_onHit then ignores further hits.
	/// </summary>
	int _lastLifeIndex = 0;
	bool _bossFlag;
	bool _isGameOver;

	/// <summary>
	/// Index 0 is always the template `life` image added in OnInitialize; extra hearts are clones
	/// under the same parent.
	/// </summary>
	List<Image> _lives = new List<Image>();

    [SerializeField] private PlayerXPBar _xpBar;

    [SerializeField] private float _xpAnimationDuration = 3f;

    [SerializeField] private UISpawnAndMoveAnimation _xpAnimation;

    [SerializeField] private GameObject _levelUpItem;
    [SerializeField] private Image _levelUpItemGun;
    [SerializeField] private Animator _levelUpItemAnimator;

    private Gun _gun;
    /// <summary>
    /// Set when an XP skin unlocks and cleared on every stage change; while set, a plain level-up
    /// popup is skipped so only the popup showing the gun sprite plays.
    /// </summary>
    private bool _unlockingXpSkin;

    private bool _shouldDisplayBossRarity;
    /// <summary>
    /// Enum threshold: the rarity label is shown only for bosses whose rarity compares greater than
    /// or equal to this value.
    /// </summary>
    [SerializeField] private SkinRarity _bossRarityToDisplayRarity = SkinRarity.Common;
    /// <summary>
    /// Also selects the XP reward in CloseUI, so the stage change that opens the view must have set
    /// it before the close.
    /// </summary>
    private SkinRarity _lastBossRarity;

    protected override void OnInitialize()
    {
        SpinnyGunMode.onStageChanged += SpinnyGunMode_onStageChanged;
        SpinnyGunMode.onGameOver += SpinnyGunMode_onGameOver;
        Target.onHit += Target_onHit;

        ProgressionManager.onPlayerLevelUp += OnPlayerLevelUp;
        ProgressionManager.onXPSkinUnlocked += OnXPSkinUnlocked;
        
        _mode = MainProcess.instance.GetMode<SpinnyGunMode>();
		_camera = Camera.main;
		// Expects a child named "GunCamera" under the main camera's parent; both cameras are
		// toggled together during the intro and outro.
		_gunCamera = _camera.transform.parent.Find("GunCamera").GetComponent<Camera>();
		_xpBar.gameObject.SetActive(false);
        _lives.Add(life);
        _canvas = GetComponent<Canvas>();

        _gun = GameObject.Find("Gun").GetComponent<Gun>();
	}

    private void OnDestroy()
    {
        SpinnyGunMode.onStageChanged -= SpinnyGunMode_onStageChanged;
        SpinnyGunMode.onGameOver -= SpinnyGunMode_onGameOver;
        Target.onHit -= Target_onHit;

        ProgressionManager.onPlayerLevelUp -= OnPlayerLevelUp;
        ProgressionManager.onXPSkinUnlocked -= OnXPSkinUnlocked;
    }

    void Target_onHit(Target target)
	{
		// With a 3-life boss, hits grey indices 2, 1, 0 in turn; a fourth hit sees -1 and does
		// nothing. Hits while the view is inactive are also ignored.
		if (!gameObject.activeInHierarchy || _lastLifeIndex < 0) {
			return;
		}
		Image heart = _lives[_lastLifeIndex];
		heart.color = noLifeColor;
		heart.GetComponent<Animator>().SetTrigger("OnChanged");
		_lastLifeIndex--;
	}

	void SpinnyGunMode_onGameOver(bool isNewBestScore)
	{
		_bossFlag = false;
		_isGameOver = true;
		// With _isGameOver set, CloseUI exits at once, so no defeat animation or XP reward plays
		// on game over.
		Close ();
	}

	void SpinnyGunMode_onStageChanged(int stage, bool isBoss, bool isBossHard)
	{
        _unlockingXpSkin = false;

		if (isBoss) {
            _shouldDisplayBossRarity = false;
            _lastBossRarity = BossManager.instance.GetBossRarity(_mode.GetCurrentBossName());

            if (_lastBossRarity >= _bossRarityToDisplayRarity)
            {
                _shouldDisplayBossRarity = true;
            }
            
			_bossFlag = true;
			Open ();
		} else if (_bossFlag){
			_bossFlag = false;
			Close ();
		}
	}

	protected override void OnOpen ()
	{
		bossDefeat.SetActive(false);
		bossName.gameObject.SetActive(false);
		bossImage.gameObject.SetActive(false);
		StartCoroutine(BossStageAnim());
        versus.SetActive(false);
        dbzFx.SetActive(false);
		_xpBar.gameObject.SetActive(false);
		// Cleared so the next close after this boss plays the full defeat sequence.
		_isGameOver = false;
    }

	private System.Collections.IEnumerator BossStageAnim()
	{
		// The canvas stays hidden for the first 1.5 s while hearts, name and sprites are prepared.
		_canvas.enabled = false;
		bossName.text = _mode.GetCurrentBossName();
		bossImage.sprite = _mode.GetCurrentBossSprite();
		var currentGun = SingletonMB<SkinManager>.instance.GetSelectedSkin("Gun") as SGSkinData;
        gunImage.sprite = currentGun.gunData.GetSprite();
		var hp = _mode.GetCurrentBossLife();
		// The heart row grows or shrinks from the end to match the boss life; e.g. 1 heart and hp
		// 4 adds three clones, then a later boss with hp 2 destroys the last two.
		while (_lives.Count < hp)
		{
			_lives.Add(Instantiate(life, life.transform.parent));
		}
		while (_lives.Count > hp)
		{
			var i = _lives.Count - 1;
			var g = _lives [i];
			_lives.RemoveAt (i);
			Destroy (g.gameObject);
		}
		for (int i = 0; i < _lives.Count; i++) {
			_lives [i].color = lifeColor;
		}
		_lastLifeIndex = hp - 1;
		bossName.transform.localScale = Vector3.one;

        if (textBossHard != null)
        {
            if (_shouldDisplayBossRarity)
            {
                textBossHard.enabled = true;

                // Re-reads the rarity for the current boss name instead of relying on the value
                // cached at the stage change.
                _lastBossRarity = BossManager.instance.GetBossRarity(_mode.GetCurrentBossName());
                textBossHard.text = LocalizationManager.instance.GetLocalizedString(RarityManager.instance.GetRarityLocalizationKey(_lastBossRarity));
                textBossHard.color = RarityManager.instance.GetRarityColor(_lastBossRarity);
                // The 3.9 s shake matches the intro waits below (1 + 0.5 + 2.4 s), so the label
                // shakes until it is hidden.
                StartCoroutine(ShakeCoroutine(textBossHard.transform, textBossHard.transform.localPosition, 10, 3.9f));
            }
            else
            {
                textBossHard.enabled = false;                
            }
        }

        yield return new WaitForSeconds(1f);
        // World cameras are off while the full-screen versus intro plays.
        _camera.enabled = false;
        _gunCamera.enabled = false;
        yield return new WaitForSeconds(0.5f);
		_canvas.enabled = true;
		dbzFx.SetActive(true);
        versus.SetActive(true);
        bossName.gameObject.SetActive(true);
        bossImage.gameObject.SetActive(true);
        animator.enabled = true;
        animator.SetTrigger("OnBossEnter");
        yield return new WaitForSeconds(2.4f);
        animator.enabled = false;
        // After the intro the name becomes a header for the fight: 50 units below the top of the
        // viewport, at 0.7 scale.
        bossName.rectTransform.anchoredPosition = new Vector2(0, (_viewController.viewportHeight * 0.5f) - 50);
        Vector3 scale = bossName.transform.localScale;
        scale.x = scale.y = .7f;
        bossName.transform.localScale = scale;
        bossImage.gameObject.SetActive(false);
        versus.SetActive(false);
        dbzFx.SetActive(false);
        if (textBossHard != null)
        {
		    textBossHard.enabled = false;
        }
		_camera.enabled = true;
		_gunCamera.enabled = true;
    }

    /// <summary>
    /// Each frame offsets t by a random point within a circle of radius shakeAmount around
    /// originalPos, then puts t back at originalPos once duration has elapsed.
    /// </summary>
    IEnumerator ShakeCoroutine(Transform t, Vector3 originalPos, float shakeAmount, float duration)
    {
        float currentDuration = 0f;

        while (currentDuration < duration)
        {
            currentDuration += Time.deltaTime;

            Vector3 random = Random.insideUnitCircle;
            t.localPosition = originalPos + random * shakeAmount;

            yield return null;
        }

        t.localPosition = originalPos;
    }

    protected override IEnumerator CloseUI ()
	{
		// A game-over close clears the flag and ends immediately, skipping every step below.
		if (_isGameOver) {
			_isGameOver = false;
			yield break;
		}
		if (isClosing) {//Defensive programming, this could be possible if MainProcess.PassStage() is being spammed.
			yield break;
		}
		isClosing = true;
        // Outro timeline: 0.4 s before firing is disabled, 1.1 s before the defeat panel and XP
        // bar appear, another 1.1 s before XP is granted.
        yield return new WaitForSeconds(0.4f);

        _gun.canFire(false);

        yield return new WaitForSeconds(1.1f);
		animator.enabled = true;
		animator.SetTrigger("OnBossExitBegin");
		bossDefeat.SetActive(true);
		_xpBar.Refresh ();
		_xpBar.gameObject.SetActive(true);

		_camera.enabled = false;
		_gunCamera.enabled = false;

		yield return new WaitForSeconds(1.1f);
        int xpReward = BossManager.instance.GetXpReward(_lastBossRarity);
		// XP is added before GetXP is read, so the bar animates toward the new total.
		ProgressionManager.instance.AddXp(xpReward);//AddXp changes the value _xpBar GetXP function returns.
        StartCoroutine(_xpBar.XpIncrementedCoroutine(_xpAnimationDuration, ProgressionManager.instance.GetXP()));
        _xpAnimation.SpawnAndMove(xpReward, bossDefeat.transform.position, false);
        SoundManager.instance.PlaySfx("BossVictorySound");
        // The interstitial and exit animation wait until the XP bar animation reports it has
        // finished.
        while(_xpBar.isXpincrementedCoroutineActive())
        {
			yield return null;
		}
		AdsManager.instance.ShowInterstitialIfPossible();
		animator.SetTrigger("OnBossExitEnd");
		yield return new WaitForSeconds(.45f);
		animator.enabled = false;
		bossDefeat.SetActive(false);
		bossName.gameObject.SetActive(false);
        _xpBar.gameObject.SetActive(false);
        // Cleared 0.15 s before cameras and firing come back, so a new close can start during that
        // last wait.
        isClosing = false;
		yield return new WaitForSeconds(.15f);
		_camera.enabled = true;
		_gunCamera.enabled = true;
        _gun.canFire(true);
    }

    private void OnPlayerLevelUp(int level)
    {
        if(_unlockingXpSkin)
        {
            return;
        }

        if (gameObject.activeInHierarchy)
        {
            _levelUpItemGun.gameObject.SetActive(false);
            StartCoroutine(DelayedLevelUpAnim());
        }
    }

    private void OnXPSkinUnlocked(SkinData skin)
    {
        _unlockingXpSkin = true;

        if (gameObject.activeInHierarchy)
        {
            _levelUpItemGun.gameObject.SetActive(true);
            if (!(SGSkinData)skin)
            {
                Debug.LogError("The passed skin data isn't a spinny gun skin data");
            }
            _levelUpItemGun.sprite = ((SGSkinData)skin).sprite;

            StartCoroutine(DelayedLevelUpAnim());
        }
    }

    /// <summary>
    /// Popup timeline: 1.6 s delay, open for 1.5 s, then hidden 0.1 s after the Close trigger.
    /// </summary>
    private IEnumerator DelayedLevelUpAnim()
    {
        yield return new WaitForSeconds(1.6f);
        _levelUpItem.SetActive(true);
        _levelUpItemAnimator.SetTrigger("Open");
        yield return new WaitForSeconds(1.5f);
        _levelUpItemAnimator.SetTrigger("Close");
        yield return new WaitForSeconds(0.1f);
        _levelUpItem.SetActive(false);
    }
}
