/*
 * Builds and runs the boss selection page. Boss entries are placed into rarity containers by
 * matching difficulty. The chosen boss is mirrored to a detail displayer and to the staged boss in
 * StageStaging. The count of beaten bosses drives the gun-unlock progress bar and the claim
 * button, and both are refreshed when a boss-unlocked event arrives. Claiming a gun shows a popup
 * and switches to the inventory page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Random = UnityEngine.Random;

namespace TORDATRA.TelbetorStarterKit
{
    public class SGBossPage : Page
    {
        /// <summary>
        /// Highlight moved under whichever entry is currently selected.
        /// </summary>
        [SerializeField] private RectTransform _itemSelection;
        [SerializeField] private SGSimpleBossDisplayer _bossSelected;
        [SerializeField] private List<BossRarityContainer> _bossContainers;
        [SerializeField] private GameObject _bossTemplate;
        [SerializeField] private Image _unlockableGun;
        [SerializeField] private GameObject _completedBar;
        [SerializeField] private Text _inProgresText;
        [SerializeField] private Image _inProgressImage;
        [SerializeField] private Image _inProgressBorder;
        [SerializeField] private CanvasGroup _claimCanvas;
        [SerializeField] protected ScrollRect _scrollRect;

        private bool _isRewardAvailable = false;
        /// <summary>
        /// Displayers created by PopulateItems and scanned by OnBossUnloked.
        /// </summary>
        private List<SGSimpleBossDisplayer> _bossDatasDisplayers;
        /// <summary>
        /// Beaten-boss count. PopulateItems recounts it from scratch, and OnBossUnloked increments
        /// it.
        /// </summary>
        private int _numberFoughtBosses;

        /// <summary>
        /// {0} is the clamped progress and {1} is the number of bosses required.
        /// </summary>
        private string _textProgressionUnlocking = "BOSS KILLED\n{0}/{1}";

        /// <summary>
        /// Raised at the end of every InitUnlockingProgress call, in both the completed and the
        /// in-progress branch.
        /// </summary>
        public event Action onUnlockProgress;
        /// <summary>
        /// Static, so every instance shares it; UpdateItem reads it to reselect the boss that was
        /// chosen before.
        /// </summary>
        public static BossStageDatas _currentSelectedBoss = null;

        public bool isRewardAvailable()
        {
            return _isRewardAvailable;
        }
        
        /// <summary>
        /// Subscribes to both events before base initialization, then sets the unlock sprite and
        /// builds the list.
        /// </summary>
        protected override void OnInitialize()
        {
            BossManager.onBossUnloked += OnBossUnloked;
            TORDATRA.TelbetorStarterKit.MainProcess.onModeChanged += MainProcess_onModeChanged;
            base.OnInitialize();

            UpdateUnlockableItem();

            PopulateItems();
        }

        /// <summary>
        /// Switching from mode 1 to mode 5 opens the page on this tab.
        /// </summary>
        private void MainProcess_onModeChanged(Mode newMode, Mode previousMode)
        {
            if(newMode.id == 5 && previousMode.id == 1)
            {
                this.pageView.SetPageOnNextOpen(id);
                pageView.Open();
            }
        }

        protected override void OnHide()
        {
            CenterOnSelected();
        }
        protected override void OnFocused()
        {
            CenterOnSelected();
            UpdateUnlockableItem();
        }
        /// <summary>
        /// Scrolls vertically so the highlight is in view, using the position computed by the
        /// static InventoryPage helper.
        /// </summary>
        private void CenterOnSelected()
        {
            if (_itemSelection != null && _scrollRect != null)
            {
                _scrollRect.verticalNormalizedPosition = InventoryPage.GetNormalizedPosition(_itemSelection, _scrollRect);
            }
        }
        /// <summary>
        /// Keeps the previous sprite when no gun is left to unlock.
        /// </summary>
        private void UpdateUnlockableItem()
        {
            var gunData = BossManager.instance.GetCurrentUnlockableGun();
            if (gunData != null)
            {
                _unlockableGun.sprite = gunData.sprite;
            }
        }
        /// <summary>
        /// Example: with 3 bosses required, a progression of 5 is clamped to 3, shows "3/3", leaves
        /// the bar full and enables the claim button at alpha 1. A progression of 1 gives a fill of
        /// about 0.33, and the button stays disabled at alpha 0.5.
        /// </summary>
        public void InitUnlockingProgress(int numberBossesFought)
        {
            // Reset to full first so that the completed and claimable states both show a full bar.
            _inProgressImage.fillAmount = 1;
            _claimCanvas.interactable = false;

            if (BossManager.instance.HasUnlockedAllGuns())
            {
                _claimCanvas.gameObject.SetActive(false);
                _completedBar.SetActive(true);
                _isRewardAvailable = false;

                onUnlockProgress?.Invoke();
            }
            else
            {
                _claimCanvas.gameObject.SetActive(true);
                _completedBar.SetActive(false);

                var bossManager = BossManager.instance;
                var currentBossCountToUnlock = bossManager.currentBossCountToUnlock;
                var currentProgression = bossManager.ComputeCurrentProgression(numberBossesFought);

                currentProgression = Mathf.Min(currentProgression, currentBossCountToUnlock);

                _inProgresText.text = string.Format(_textProgressionUnlocking, currentProgression, currentBossCountToUnlock);
                if (currentProgression < currentBossCountToUnlock)
                {
                    _inProgressImage.fillAmount = currentProgression / (float)currentBossCountToUnlock;
                }
                else
                {
                    _claimCanvas.interactable = true;
                }
                _claimCanvas.alpha = _claimCanvas.interactable ? 1f : .5f;
                // The reward is reported as available exactly when the claim button is
                // interactable.
                _isRewardAvailable = _claimCanvas.interactable;

                onUnlockProgress?.Invoke();
            }
        }

        public void OnClickClaim()
        {
            // The gun is read before UnlockCurrentGun, so the popup receives the gun that was
            // current at the time of the click.
            var gunData = BossManager.instance.GetCurrentUnlockableGun();
            BossManager.instance.UnlockCurrentGun();

            // Recomputes progress for the same boss count against the new unlock state.
            InitUnlockingProgress(_numberFoughtBosses);

            var popup = PopupView.GetPopup<SGSkinPopup>();
            popup.SetParameters(gunData);
            PopupView.ShowPopup<SGSkinPopup>();

            var pageView = GetComponentInParent<PageView>();
            pageView.Focus(nameof(SGInventoryPage)); 
        }
        
        /// <summary>
        /// Updates the detail displayer, passing this method as its callback, and updates the
        /// staged boss. The staged emote is cleared only when switching to a different boss.
        /// Finally the highlight is moved and the choice is stored in _currentSelectedBoss.
        /// </summary>
        public void OnItemSelected(BossStageDatas boss, Transform selected)
        {
            if (_bossSelected != null)
            {
                _bossSelected.SetBoss(boss, OnItemSelected);
            }

            if (StageStaging._bossScript != null)
            {
                if (StageStaging._bossScript._thisbossData != boss)
                {
                    StageStaging._bossScript.DeactivateEmote();
                }
                StageStaging._bossScript.SetBoss(boss, null);
            }

            if (_itemSelection != null)
            {
                _itemSelection.SetParent(selected);
                _itemSelection.SetAsFirstSibling();
                _itemSelection.localPosition = Vector3.zero;
            }
            _currentSelectedBoss = boss;
        }

        protected virtual void OnDestroy()
        {
            BossManager.onBossUnloked -= OnBossUnloked;
            TORDATRA.TelbetorStarterKit.MainProcess.onModeChanged -= MainProcess_onModeChanged;
        }

        /// <summary>
        /// A displayer matches when it has the same boss name but a different beaten flag. That
        /// match increments the count, refreshes the progress bar, updates the entry and clicks it;
        /// only the first match is handled.
        /// </summary>
        public void OnBossUnloked(BossStageDatas boss)
        {
            if (boss == null)
            {
                Debug.LogError("No boss");
                return;
            }
            foreach (var item in _bossDatasDisplayers)
            {
                if (item._thisbossData.stageBoss.bossName == boss.stageBoss.bossName && item._thisbossData.hasBeenBeaten != boss.hasBeenBeaten)
                {
                    _numberFoughtBosses++;
                    InitUnlockingProgress(_numberFoughtBosses);
                    UpdateItem(boss, item);
                    item.OnClick();
                    break;
                }
            }
        }

        /// <summary>
        /// Reapplies the boss data and clicks the entry again when it is the boss currently
        /// selected.
        /// </summary>
        public void UpdateItem(BossStageDatas boss, SGSimpleBossDisplayer displayer)
        {
            if (boss == null)
            {
                Debug.LogError("No boss");
                return;
            }
            if (displayer == null)
            {
                Debug.LogError("No displayer");
                return;
            }
            displayer.SetBoss(boss, OnItemSelected);
            if (_currentSelectedBoss != null && _currentSelectedBoss.stageBoss.bossName == boss.stageBoss.bossName)
            {
                displayer.OnClick();
            }
        }

        /// <summary>
        /// Rebuilds all entries and recounts the beaten bosses. It then selects either the
        /// lowest-difficulty beaten boss or, when none are beaten, the first entry of the
        /// lowest-level non-empty container, and finally refreshes the unlock progress.
        /// </summary>
        public void PopulateItems()
        {
            _numberFoughtBosses = 0;
            _bossDatasDisplayers = new List<SGSimpleBossDisplayer>();
            List<BossStageDatas> bossesAfterAnalyse = BossManager.GetListBossesAfterAnalyseBeaten();
            SGSimpleBossDisplayer minBossBeaten = null;
            foreach (var boss in bossesAfterAnalyse)
            {
                if (boss != null)
                {
                    foreach (var container in _bossContainers)
                    {
                        // Each container checked gets its label tinted, up to and including the
                        // one that matches.
                        container.transform.GetComponentInChildren<LocalizedText>().color = RarityManager.instance.GetRarityColor(container.bossRarity);
                        if (BossManager.instance.GetBossDifficultyLevel(container.bossRarity) == boss.bossdifficulty)
                        {
                            GameObject itemObject = Instantiate(_bossTemplate, container._bossContainer.transform);
                            SGSimpleBossDisplayer displayer = itemObject.GetComponent<SGSimpleBossDisplayer>();
                            if (displayer != null)
                            {
                                _bossDatasDisplayers.Add(displayer);
                                displayer.SetBoss(boss, OnItemSelected);
                                if (boss.hasBeenBeaten)
                                {
                                    // The strict comparison keeps the earliest beaten boss among
                                    // equal difficulties.
                                    if (minBossBeaten == null || minBossBeaten._thisbossData.bossdifficulty > displayer._thisbossData.bossdifficulty)
                                    {
                                        minBossBeaten = displayer;
                                    }
                                }
                            }
                            // Each boss is placed in at most one container.
                            break;
                        }
                    }
                    // A beaten boss is counted even if no container matched it.
                    if (boss.hasBeenBeaten)
                    {
                        _numberFoughtBosses++;
                    }
                }
            }
            SGSimpleBossDisplayer firstBoss = null;
            if (_numberFoughtBosses == 0)
            {
                BossRarityContainer firstRarity = null;
                // A null or empty candidate is always replaced. Otherwise a non-empty container
                // with a lower difficulty level takes its place.
                foreach (var container in _bossContainers)
                {
                    if (firstRarity == null || firstRarity._bossContainer.transform.childCount == 0)
                    {
                        firstRarity = container;
                    }
                    else if (BossManager.instance.GetBossDifficultyLevel(firstRarity.bossRarity) > BossManager.instance.GetBossDifficultyLevel(container.bossRarity))
                    {
                        if (container._bossContainer.transform.childCount > 0)
                        {
                            firstRarity = container;
                        }
                    }
                }
                // Takes the first entry of the chosen container, so that container must have at
                // least one child.
                firstBoss = firstRarity._bossContainer.GetChild(0).GetComponent<SGSimpleBossDisplayer>();
            }
            else if (minBossBeaten != null)
            {
                firstBoss = minBossBeaten;
            }
            else
            {
                Debug.LogError("No minBossBeaten");
            }
            if (firstBoss != null)
            {
                firstBoss.OnClick();
            }
            else
            {
                Debug.LogError("No boss");
            }
            if (StageStaging._bossScript != null)
            {
                // The staged boss is made transparent after the initial selection has been made.
                StageStaging._bossScript.SetColorsTransparent();
            }
            InitUnlockingProgress(_numberFoughtBosses);
        }

        /// <summary>
        /// Plays the staged boss's emote only when that boss has been beaten.
        /// </summary>
        public void OnClickBoss()
        {
            if (StageStaging._bossScript._thisbossData.hasBeenBeaten)
            {
                StageStaging._bossScript.SetEmote();
            }
        }
    }
}
