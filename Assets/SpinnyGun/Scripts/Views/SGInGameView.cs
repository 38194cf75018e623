/*
 * Drives the in-game HUD from static game events. It opens on play or on a stage change, closes on
 * game over, shows floating score popups and streak messages, and draws ammo either as per-bullet
 * icons or as a fill bar. OnInitialize subscribes the handlers and pre-builds a pool of ammo icons
 * sized to the largest gun capacity, plus one circle per non-boss stage. OnDestroy removes the
 * same handlers. A stage change disables firing and runs a transition coroutine, and only when
 * that coroutine finishes is firing re-enabled and the mode's StartStage called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

namespace SpinnyGun
{
    public class SGInGameView : View
    {        
        public Text                 stage;
        public GameObject           bestScoreGameObject;
        public GameObject           scoreGameObject;
        public Text                 message;
        public GameObject           ammoMalus;
        public Transform            ammoContainer;
        public Animator             ammoPrefab;
        public Text                 scoreAdd;
        public Image                stageCircle;
        public RectTransform        bossCircle;
        public Text                 bestScore;
        public GameObject           stageClear;
        public GameObject           ammoBar;
        public Image                ammoBarFill;

        public Color                feverColor;

        public Color                originalFeverColor;

        /// <summary>
        /// Read every frame by FeverShakeCoroutine, so clearing it ends the shake loop on the next
        /// frame.
        /// </summary>
        private bool                _shouldShake;
        /// <summary>
        /// Prevents a second shake coroutine from starting while one is already running.
        /// </summary>
        private bool                _shakingCoroutineOn;
        /// <summary>
        /// Rest position that the shake offsets from and returns to when the shake ends.
        /// </summary>
        private Vector3             _originalMessageTextPos;
        private float               _shakeAmount;

        private Canvas              _canvas;
        private List<Animator>      _ammos;
        private Animator            _stageAnimator;
        private Vector3             _cameraPosition;
        /// <summary>
        /// Factor from world units (measured from the camera) to canvas anchored units.
        /// </summary>
        private float               _worldToCanvas;
        private Gun                 _player;
        /// <summary>
        /// Holds one circle per non-boss stage in a boss interval. Index 0 is the scene's circle
        /// and the rest are clones of it.
        /// </summary>
        private Image[]             _stageCircles;
        private SpinnyGunMode       _mode;
        /// <summary>
        /// True from the start of a boss transition until the next stage change. While true,
        /// Target_onHit shows popups and streak popups sit below the target instead of above it.
        /// </summary>
        private bool                _bossStageFlag;
        private Canvas              _currencyViewCanvas;

        public string[]             messages = new string[] { "Good", "Bullseye", "Hit", "Headshot", "Sniper" };

        public Color                completedStageColor = Color.white;
        public Color                defaultStageColor = Color.white;

        public List<FloatedColor> colorsBarAmmo;
        public bool shouldLerpColorAmmo;
        public Animator animNoMoreAmmoBar;
        public float valueAnimNoMoreAmmoBar = 0.2f;
        /// <summary>
        /// Last low-ammo state sent to animNoMoreAmmoBar, so each trigger fires only when that
        /// state changes.
        /// </summary>
        private bool ammoLowShown;

        protected override void OnInitialize()
        {
            GameMode<SpinnyGunMode>.onPlay += CheckOpen;
            GameMode<SpinnyGunMode>.onGameOver += SpinnyGunMode_onGameOver;
            SpinnyGunMode.onStreak += SpinnyGunMode_onStreak;
            SpinnyGunMode.onEnterFieverMode += SpinnyGunMode_onEnterFever;
            SpinnyGunMode.onExitFieverMode += SpinnyGunMode_onExitFever;
            Target.onHit += Target_onHit;
            Gun.onAmmoChanged += OnAmmoChanged;
            SpinnyGunMode.onStageChanged += OnStageChanged;

            _originalMessageTextPos = message.transform.localPosition;

            // With an orthographic size of 5, one world unit becomes 960 / 5 = 96 canvas units.
            float orhtographicSize = Camera.main.orthographicSize;

            _worldToCanvas = 1920.0f * 0.5f / orhtographicSize; // (1920.0f * 0.5f) since canvas are scaled up by one half.

            _cameraPosition = Camera.main.transform.position;
            _stageAnimator = stage.GetComponent<Animator>();
            // Needs an object tagged Player with a Gun component, otherwise this line throws.
            _player = GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>();

            message.gameObject.SetActive(false);
            ammoMalus.SetActive(false);

            // The true argument includes inactive children, so every gun's capacity counts.
            // Capacities 6 and 12 give a pool of 12 icons.
            GunData[] guns = _player.GetComponentsInChildren<GunData>(true);
            int maxCapacity= 0;
            foreach (GunData gunData in guns)
            {
                maxCapacity = Mathf.Max(gunData.capacity, maxCapacity);
            }
            _ammos = new List<Animator>(maxCapacity);
            for (int i = 0; i < maxCapacity; i++)
            {
                _ammos.Add(Instantiate(
                   ammoPrefab,
                   ammoContainer
               ));
            }
            ammoBar.SetActive(false);
            // Resets the bar's fill and colour. If the low-ammo animator is active, it also sends
            // the low-ammo trigger, because 0 is below the threshold.
            SetAmmoBar(0.0f);

            _mode = MainProcess.instance.GetMode<SpinnyGunMode>();
            // Needs a bossStageInterval of at least 2, or index 0 below is out of range. An
            // interval of 5 gives 4 circles, and bossCircle stands for the fifth stage.
            _stageCircles = new Image[_mode.bossStageInterval - 1];
            _stageCircles[0] = stageCircle;
            for (int i = 1; i < _mode.bossStageInterval - 1; i++)
                _stageCircles[i] = Instantiate(stageCircle, stageCircle.transform.parent);

            // Keeps the boss circle after all the cloned circles in the layout.
            bossCircle.SetAsLastSibling();

            _canvas = GetComponent<Canvas>();
        }

        private void OnDestroy()
        {
            GameMode<SpinnyGunMode>.onPlay -= CheckOpen;
            GameMode<SpinnyGunMode>.onGameOver -= SpinnyGunMode_onGameOver;
            SpinnyGunMode.onStreak -= SpinnyGunMode_onStreak;
            SpinnyGunMode.onEnterFieverMode -= SpinnyGunMode_onEnterFever;
            SpinnyGunMode.onExitFieverMode -= SpinnyGunMode_onExitFever;
            Target.onHit -= Target_onHit;
            Gun.onAmmoChanged -= OnAmmoChanged;
            SpinnyGunMode.onStageChanged -= OnStageChanged;
        }

        private void SpinnyGunMode_onGameOver(bool isNewBestScore)
        {
            Close();
        }

        protected override void OnOpen()
        {
            // Everything starts hidden on open. StageTransition and AnimateAmmo reveal these
            // elements later.
            message.gameObject.SetActive(false);
            ammoMalus.SetActive(false);
            stageClear.SetActive(false);
            ammoBar.SetActive(false);
            ammoContainer.gameObject.SetActive(false);
            stage.gameObject.SetActive(false);
            bestScoreGameObject.SetActive(false);
            scoreGameObject.SetActive(false);

            bestScore.text = StatsManager.instance.bestScore.ToString();
            _bossStageFlag = false;
        }

        private void OnAmmoChanged(int ammo)
        {
            // Bullet guns update the icon pool, and all other guns hide the icons and show the bar
            // instead.
            if (_player.equippedGun.useBullets)
            {
                ammoBar.gameObject.SetActive(false);
                for (int i = 0; i < _ammos.Count; i++)
                {
                    Animator am = _ammos[i];
                    // Only icons that are currently shown are updated. With ammo 3, icons 0 to 2
                    // get HasAmmo true and the rest get false.
                    if (am.gameObject.activeInHierarchy)
                        am.SetBool("HasAmmo", i < ammo);
                }
            }
            else
            {
                ammoContainer.gameObject.SetActive(false);
                // Converts ammo to a fraction of the equipped gun's capacity, so 15 of 30 gives
                // 0.5.
                SetAmmoBar((float)ammo / _player.equippedGun.capacity);
            }
        }

        private void Target_onHit(Target target)
        {
            // Hit popups appear only while a boss stage is flagged.
            if (_bossStageFlag)
            {
                // The point half a unit along the target's up, taken relative to the camera.
                // PlaceNotif scales it to the canvas.
                Vector3 pos = target.transform.position + target.transform.up * 0.5f - _cameraPosition;

                Text text = Instantiate(scoreAdd, transform);
                // A hit that leaves hp hides the popup text and shows a random praise message. The
                // killing hit instead shows the boss reward and lifts the popup's child 100 units.
                if (target.hp > 0)
                {
                    text.enabled = false;
                    message.text = RandomPicker.Pick(messages);
                    message.color = Color.white;
                    // Turning the message off and on again reactivates it even if it was already
                    // showing.
                    message.gameObject.SetActive(false);
                    message.gameObject.SetActive(true);
                }
                else
                {
                    text.text = $"+{_mode.bossRewardScore}";
                    RectTransform messageTransformBoss = text.transform.GetChild(0) as RectTransform;
                    Vector2 messagePosBoss = messageTransformBoss.anchoredPosition;
                    messagePosBoss.y += 100.0f;
                    messageTransformBoss.anchoredPosition = messagePosBoss;
                }

                PlaceNotif(text.rectTransform, pos);

            }
        }
        private void PlaceNotif(RectTransform rectTransform, Vector3 position)
        {
            // The world offset multiplied by _worldToCanvas becomes the anchored position.
            rectTransform.anchoredPosition = position * _worldToCanvas;
            // MoveScoreAdd moves and fades the popup, then destroys it.
            _viewController.StartCoroutine(MoveScoreAdd(rectTransform.GetComponent<CanvasGroup>()));
        }


        private void SpinnyGunMode_onStreak(int streak, HitTargetInfo target)
        {
            // A streak of 0 produces no popup.
            if (streak == 0)
            {
                return;
            }

            Vector3 pos = target.position + target.up * 0.5f - _cameraPosition;
            if (_bossStageFlag)
                pos = target.position - target.up * 0.5f - _cameraPosition;

            Text text = Instantiate(scoreAdd, transform);
            // Caps the displayed reward. With a cap of 5, a streak of 8 shows "+5".
            if (streak > _mode.maxShotstreakScoreReward)
                text.text = $"+{_mode.maxShotstreakScoreReward}";
            else
                text.text = $"+{streak}";

            // Streak popups hide the child text that boss-kill popups use.
            text.transform.GetChild(0).gameObject.SetActive(false);

            PlaceNotif(text.rectTransform, pos);

            if (streak > 1)
            {
                message.text = $"Shot Streak X{streak}";
                if (streak >= _mode.fieverModeEnterCap)
                {
                    // Colour blend example with fieverModeEnterCap 5 and streak 7: (7 - 4) / 9
                    // gives t ≈ 0.33. The integer difference is divided as a float.
                    float t = Mathf.Lerp(0.0f, 1.0f, Mathf.Clamp01((streak - (_mode.fieverModeEnterCap - 1)) / (4.0f + _mode.fieverModeEnterCap)));
                    message.color = Color.Lerp(originalFeverColor, feverColor, t);
                    _shouldShake = true;
                    // Same example: 3 / 4 = 0.75, so the shake is 9 units. Lerp clamps t, so the
                    // shake tops out at 12, and a streak equal to the cap gives 3.
                    _shakeAmount = Mathf.Lerp(0.0f, 1.0f, ((streak - (_mode.fieverModeEnterCap - 1)) / 4.0f)) * 12.0f;

                    // Starts the shake loop only if it is not already running. Later streaks just
                    // update _shakeAmount.
                    if (!_shakingCoroutineOn)
                        StartCoroutine(FeverShakeCoroutine());
                }
                message.gameObject.SetActive(false);
                message.gameObject.SetActive(true);
            }
        }

        private void CheckOpen()
        {
            // onPlay can fire while the view is already open, so Open runs only once.
            if (!isOpen)
            {
                Open();
            }
        }

        private void SpinnyGunMode_onEnterFever(int streak)
        {
        }

        private void SpinnyGunMode_onExitFever(int streak)
        {
            // Hides and recolours the message. Clearing _shouldShake lets the coroutine restore
            // the message position.
            message.gameObject.SetActive(false);
            message.color = Color.white;

            _shouldShake = false;
            _shakeAmount = 0.0f;
        }

        private IEnumerator FeverShakeCoroutine()
        {
            _shakingCoroutineOn = true;
            while (_shouldShake)
            {
                // The Vector2 from insideUnitCircle widens to a Vector3 with z set to 0.
                Vector3 random = Random.insideUnitCircle;
                message.transform.localPosition = _originalMessageTextPos + random * _shakeAmount;
                yield return null;
            }
            message.transform.localPosition = _originalMessageTextPos;
            _shakingCoroutineOn = false;
        }

        private IEnumerator MoveScoreAdd(CanvasGroup cg)
        {
            float duration = 1.75f;
            // This local hides the view's own transform. It refers to the popup.
            RectTransform transform = cg.transform as RectTransform;
            Vector2 src = transform.anchoredPosition;
            Vector2 dst = src + new Vector2(0.0f, 100.0f);
            // The loop ends after the duration or as soon as this view becomes inactive. Either
            // way the popup is destroyed afterwards.
            for (float t = 0.0f; t <= duration && (gameObject.activeInHierarchy); t += Time.deltaTime)
            {
                transform.anchoredPosition = Vector2.Lerp(src, dst, t / duration);
                // Alpha uses the raw t, so it reaches 0 after one second while the movement takes
                // 1.75 s.
                cg.alpha = Mathf.Lerp(1.0f, 0.0f, t);
                yield return null;
            }

            Destroy(cg.gameObject);
        }

        private void OnStageChanged(int stage, bool isBoss, bool isBossHard)
        {
            //Disable the fire button so we can animate the recap
            _player.canFire(false);

            if (!isOpen)
            {
                Open();
            }

            // With an interval of 5, stage 7 colours 2 circles and stage 5 colours none.
            int coloredRealStageCircles = stage % _mode.bossStageInterval;

            // Clears the boss flag on every stage change. BossViewTransition sets it again for
            // boss stages.
            if(_bossStageFlag)
            {
                _bossStageFlag = false;
            }
            if (isBoss)
            {
                StartCoroutine(BossViewTransition());
            }
            else
            {
                StartCoroutine(StageTransition(stage, coloredRealStageCircles));
            }
        }

        /// <summary>
        /// Stage transition views.
        /// </summary>
        /// <returns>The transition.</returns>
        /// <param name="stageNumber">Stage number.</param>
        /// <param name="coloredStageCircles">Colored stage circles. = stage % _mode.bossStageInterval</param>
        private IEnumerator StageTransition(int stageNumber, int coloredStageCircles)
        {
            yield return new WaitForSeconds(0.5f);
            message.gameObject.SetActive(false);
            // The first stage after a boss (interval 5, stage 6, remainder 1) waits an extra 1.8 s
            // before showing the stage.
            if (stageNumber > 2 && coloredStageCircles == 1)
            {
                yield return new WaitForSeconds(1.8f);
            }
            stage.text = $"Stage {stageNumber}";
            stage.gameObject.SetActive(true);
            bestScoreGameObject.SetActive(true);
            scoreGameObject.SetActive(true);
            // Stage 1 skips the change animation and the 0.7 s wait, and runs the ammo reveal
            // instead.
            if (stageNumber > 1)
                _stageAnimator.SetTrigger("OnChanged");
            _stageCircles[0].transform.parent.gameObject.SetActive(true);
            for (int i = 0; i < _stageCircles.Length; i++)
                _stageCircles[i].color = i < coloredStageCircles ? completedStageColor : defaultStageColor;
            if (stageNumber > 1)
            {
                yield return new WaitForSeconds(0.7f);
            }
            if (stageNumber == 1)
            {
                // The ammo reveal runs only on stage 1. Later stages keep the icons that are
                // already shown.
                yield return AnimateAmmo();
            }

            // Firing resumes and the stage starts only after the whole transition has played.
            _player.canFire(true);
            _mode.StartStage();
        }

        /// <summary>
        /// Boss View transitions.
        /// </summary>
        /// <returns></returns>
        private IEnumerator BossViewTransition()
        {
            // Set before the waits so that hits during the boss intro already show popups.
            _bossStageFlag = true;
            yield return new WaitForSeconds(0.5f);
            if (_currencyViewCanvas == null)
            {
                // The currency canvas is looked up once among the parent's children and then
                // cached. An SGCurrencyView must exist there.
                _currencyViewCanvas = transform.parent.GetComponentInChildren<SGCurrencyView>().GetComponent<Canvas>();
            }
            _currencyViewCanvas.enabled = false;
            message.gameObject.SetActive(false);
            stageClear.SetActive(false);
            // Both canvases stay hidden for 0.25 + 3.9 s. Firing resumes 0.3 s after they return,
            // about 4.95 s after this coroutine starts.
            _canvas.enabled = false;
            yield return new WaitForSeconds(0.25f);
            stage.gameObject.SetActive(false);
            bestScoreGameObject.SetActive(false);
            scoreGameObject.SetActive(false);
            yield return new WaitForSeconds(3.9f);
            _canvas.enabled = true;
            _currencyViewCanvas.enabled = true;
            bestScoreGameObject.SetActive(true);
            scoreGameObject.SetActive(true);
            yield return new WaitForSeconds(0.3f);

            _player.canFire(true);
            _mode.StartStage();
        }

        private IEnumerator AnimateAmmo()
        {
            // Hides every icon first so they can reappear one by one.
            for (int i = 0; i < ammoContainer.childCount; i++)
            {
                ammoContainer.GetChild(i).gameObject.SetActive(false);
            }
            float totalDuration = 0.3f;
            if (_player.equippedGun.useBullets)
            {
                ammoContainer.gameObject.SetActive(true);
                ammoBar.gameObject.SetActive(false);
                int i = 0;
                // Each icon appears after 0.3 / capacity seconds, so 6 bullets show one every 0.05
                // s. The pool grows if capacity exceeds the number of existing children.
                while (i < _player.capacity)
                {
                    yield return new WaitForSeconds(totalDuration / _player.capacity);

                    if (i >= ammoContainer.childCount)
                    {
                        Animator am = Instantiate(
                            ammoPrefab,
                            ammoContainer
                        );
                        _ammos.Add(am);
                        am.transform.SetAsLastSibling();
                    }
                    ammoContainer.GetChild(i).gameObject.SetActive(true);
                    i++;
                }
            }
            else
            {
                ammoContainer.gameObject.SetActive(false);
                ammoBar.gameObject.SetActive(true);
                SetAmmoBar(0);
                int numbersteps = 30;
                int i = 0;
                while (i < _player.capacity)
                {
                    yield return new WaitForSeconds(totalDuration / numbersteps);
                    // Integer step of at least 1. Capacity 90 fills in 30 steps of 3, and capacity
                    // 10 fills in 10 steps of 1 (0.1 s in total).
                    i += Mathf.Max(1, _player.capacity / numbersteps);
                    SetAmmoBar((float)i / _player.capacity);
                }
            }
        }

        private void SetAmmoBar(float value)
        {
            ammoBarFill.fillAmount = value;
            // The colour for this fill value is picked from colorsBarAmmo.
            ammoBarFill.color = FloatedColor.GetColorFromFloat(value, colorsBarAmmo, shouldLerpColorAmmo);

            if (animNoMoreAmmoBar != null && animNoMoreAmmoBar.isActiveAndEnabled)
            {
                // With the default threshold of 0.2, a fill of 0.15 fires "End" once, and rising
                // above 0.2 fires "Normal" once.
                bool ammoLow = value <= valueAnimNoMoreAmmoBar;
                if (ammoLow != ammoLowShown)
                {
                    if (ammoLow)
                    {
                        animNoMoreAmmoBar.SetTrigger("End");
                    }
                    else
                    {
                        animNoMoreAmmoBar.SetTrigger("Normal");
                    }
                    ammoLowShown = ammoLow;
                }
            }
        }

        private void OnApplicationPause(bool pause)
        {
            // On resuming the app, shows the pause popup unless the save-me screen is showing.
            if (!pause)
            {
                if (!GameOverManager.instance.isDisplayingSaveMe)
                {
                    PopupView.ShowPopup<SGPausePopup>();
                }
            }
        }
        public override void OnBackButton()
        {
            if(!GameOverManager.instance.isDisplayingSaveMe)
            {
                PopupView.ShowPopup<SGPausePopup>();
            }
        }
    }
}
