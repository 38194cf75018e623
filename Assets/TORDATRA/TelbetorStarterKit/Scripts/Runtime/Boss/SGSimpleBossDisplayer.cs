/*
 * Shows a single boss entry: either a static sprite, UI image and life icons, or an instantiated
 * boss prefab. SetBoss chooses the mode and applies beaten/unbeaten styling. Update shakes the
 * shown transform for a short time after SetEmote. OnClick hands the stored boss data to the
 * callback given to SetBoss.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TORDATRA.TelbetorStarterKit;

namespace TORDATRA.TelbetorStarterKit
{
    public class SGSimpleBossDisplayer : MonoBehaviour
    {
        [SerializeField] private EmoteBoss bossEmote;
        [SerializeField] private Text _bossName;
        [SerializeField] private Image _bossImage;
        [SerializeField] public SpriteRenderer _bossSprite;
        [SerializeField] private Image _bossMask;
        [SerializeField] public SpriteRenderer _questionMarkSprite;
        [SerializeField] private Image _bossOneLifeImageTemplate;
        [SerializeField] private Transform _bossLifeImagesContainer;
        [SerializeField] private GameObject _questionMark;

        /// <summary>
        /// Boss last passed to SetBoss. It is compared by reference to decide whether the prefab
        /// must be recreated.
        /// </summary>
        public BossStageDatas _thisbossData;
        private Action<BossStageDatas, Transform> _todoOnClick;

        public GameObject bossInstantiated;

        /// <summary>
        /// A negative value means no shake. SetEmote sets it to 0, and Update counts it up to
        /// timeShakingMax.
        /// </summary>
        private float timeShaking = -1;
        [SerializeField] private float timeShakingMax = 0.3f;

        [SerializeField] private float shakingAmplitude = 20;
        [SerializeField] private float shakingSpeed = 100;

        /// <summary>
        /// Original alpha of each sprite renderer in the instantiated prefab, inactive ones
        /// included. Rebuilt only when the prefab is recreated.
        /// </summary>
        public Dictionary<SpriteRenderer, float> normalAlphaColorsSpritesBoss = new Dictionary<SpriteRenderer, float>();

        public void SetEmote()
        {
            if (bossEmote != null)
            {
                timeShaking = 0;
                bossEmote.TriggerEmoteBossList();
            }
        }

        public void DeactivateEmote()
        {
            if (bossEmote != null)
            {
                bossEmote.Deactivate();
            }
        }

        /// <summary>
        /// The instantiated prefab takes priority over the static sprite as the transform to shake.
        /// </summary>
        private void Update()
        {
            Transform bossTransform = null;
            if (bossInstantiated != null)
                bossTransform = bossInstantiated.transform;
            else if (_bossSprite != null)
                bossTransform = _bossSprite.transform;

            if (bossTransform != null)
                if (timeShaking < timeShakingMax && timeShaking >= 0)
                {
                    // The x offset is sin(time·speed) divided by the amplitude field, so a larger
                    // value gives a smaller shake. With 20, x stays within ±0.05.
                    bossTransform.transform.localPosition = new Vector3(Mathf.Sin(Time.time * shakingSpeed) / shakingAmplitude, 0, 0);
                    timeShaking += Time.deltaTime;
                }
                else if (bossTransform.transform.localPosition != Vector3.zero)
                {
                    bossTransform.transform.localPosition = Vector3.zero;
                }
        }

        /// <summary>
        /// Makes the UI image, sprite, mask and question-mark sprite white with alpha 0, then turns
        /// off the emote. The instantiated prefab is not touched.
        /// </summary>
        public void SetColorsTransparent()
        {
            if (_bossImage != null)
            {
                _bossImage.color = new Color(1, 1, 1, 0);
            }

            if (_bossSprite != null)
            {
                _bossSprite.color = new Color(1, 1, 1, 0);
            }

            if (_bossMask != null)
            {
                _bossMask.color = new Color(1, 1, 1, 0);
            }

            if (_questionMarkSprite != null)
            {
                _questionMarkSprite.color = new Color(1, 1, 1, 0);
            }
            DeactivateEmote();
        }

        public void SetBoss(BossStageDatas boss, Action<BossStageDatas, Transform> onClick, bool isBossOnTop = false)
        {
            if (boss == null)
            {
                Debug.LogError("Null boss");
                return;
            }
            BossStage bossStage = boss.stageBoss;
            if (bossStage == null)
            {
                Debug.LogError("Null bossStage");
                return;
            }

            // Evaluated before the field is overwritten.
            bool newBoos = boss != _thisbossData;
            _thisbossData = boss;
            if (_bossName != null)
            {
                _bossName.text = bossStage.bossName;
            }
            // Boss info is refreshed only when the sprite is missing or the HP reads zero.
            if (bossStage.bossSprite == null || bossStage.bossHp == 0)
                bossStage.UpdateBossInfo();

            if (_bossImage != null)
            {
                _bossImage.sprite = bossStage.bossSprite;
            }

            if (_bossSprite != null)
            {
                _bossSprite.sprite = bossStage.bossSprite;
                Bounds bounds = _bossSprite.sprite.bounds;
                if (bounds.size.x > 0 || bounds.size.y > 0)
                {
                    // Scales the sprite so its larger side spans 1.2 units. Example: bounds
                    // 2.4×1.2 give maxSize 0.5, so the sprite scale is 0.5 and the question-mark
                    // scale is 0.5/0.5 = 1.
                    float maxSize = 1.2f / Mathf.Max(bounds.size.x, bounds.size.y);
                    _bossSprite.transform.localScale = new Vector3(maxSize, maxSize, 1f);

                    if (_questionMarkSprite != null)
                    {
                        if (maxSize > 0)
                            _questionMarkSprite.transform.localScale = new Vector3(0.5f / maxSize, 0.5f / maxSize, 1f);
                    }
                }
                else
                {
                    Debug.LogError("No sprite, bounds 0");
                }
            }

            if (_bossOneLifeImageTemplate != null && _bossLifeImagesContainer != null)
            {
                // Brings the number of life icons to the boss HP. Example: with 2 icons and HP 5,
                // three are added; with 7 icons and HP 5, indices 6 and 5 are destroyed.
                for (int i = _bossLifeImagesContainer.childCount; i < bossStage.bossHp; ++i)
                {
                    Instantiate(_bossOneLifeImageTemplate, _bossLifeImagesContainer);
                }

                for (int i = _bossLifeImagesContainer.childCount; i > bossStage.bossHp; --i)
                {
                    Destroy(_bossLifeImagesContainer.GetChild(i - 1).gameObject);
                }
            }

            _todoOnClick = onClick;


            // Prefab mode. It needs the on-top flag and a prefab; otherwise the static display
            // below is used.
            if (isBossOnTop && boss.bossPrefab != null)
            {
                // The prefab is rebuilt only for a different boss or when none exists, so repeat
                // calls for the same boss keep the instance.
                if (newBoos || bossInstantiated == null)
                {
                    if (bossInstantiated != null)
                    {
                        Destroy(bossInstantiated);
                    }

                    bossInstantiated = Instantiate(boss.bossPrefab, this.transform);
                    normalAlphaColorsSpritesBoss.Clear();
                    foreach (var sr in bossInstantiated.GetComponentsInChildren<SpriteRenderer>(true))
                    {
                        normalAlphaColorsSpritesBoss.Add(sr, sr.color.a);
                    }
                }

                // Every call moves all transforms of the prefab to the "Player" layer, including
                // children whose instance was kept.
                var trs = bossInstantiated.GetComponentsInChildren<Transform>();
                foreach (var tr in trs)
                    tr.gameObject.layer = LayerMask.NameToLayer("Player");

                bossInstantiated.transform.localPosition = Vector3.zero;
                if (_questionMarkSprite != null)
                {
                    _questionMarkSprite.gameObject.SetActive(false);
                }
                // The static visuals are hidden through a transparent colour here, then through
                // zero scale below. The question marks and the mask are hidden as well.
                if (_bossSprite != null)
                {
                    _bossSprite.color = new Color(0, 0, 0, 0);
                }
                if (_bossMask != null)
                {
                    _bossMask.enabled = false;
                }
                if (_questionMark != null)
                {
                    _questionMark.SetActive(false);
                }

                if (_bossSprite != null)
                    _bossSprite.transform.localScale = Vector3.zero;
            }
            else
            {
                // Static mode discards any prefab left from an earlier call.
                if (bossInstantiated != null)
                {
                    Destroy(bossInstantiated);
                }

                // An unbeaten boss gets its mask tinted with the rarity colour mapped from its
                // difficulty, keeping the mask's own alpha.
                if (!_thisbossData.hasBeenBeaten)
                {
                    DeactivateEmote();
                    if (_bossMask != null)
                    {
                        SkinRarity rarity = SingletonMB<BossManager>.instance.GetRarityFromDifficulty(_thisbossData.bossdifficulty);
                        var col = SingletonMB<RarityManager>.instance.GetRarityColor(rarity);
                        _bossMask.color = new Color(col.r, col.g, col.b, _bossMask.color.a);
                    }
                }
                // Beaten bosses show their name and life icons. Unbeaten ones show the mask and
                // question marks instead.
                if (_bossName != null)
                {
                    _bossName.enabled = _thisbossData.hasBeenBeaten;
                }
                if (_bossLifeImagesContainer != null)
                {
                    _bossLifeImagesContainer.gameObject.SetActive(_thisbossData.hasBeenBeaten);
                }
                if (_bossMask != null)
                {
                    _bossMask.enabled = !_thisbossData.hasBeenBeaten;
                }
                if (_questionMarkSprite != null)
                {
                    _questionMarkSprite.gameObject.SetActive(!_thisbossData.hasBeenBeaten);
                }
                if (_questionMark != null)
                {
                    _questionMark.SetActive(!_thisbossData.hasBeenBeaten);
                }
                // A beaten boss is drawn white; an unbeaten one is a black silhouette. Both keep
                // the sprite's current alpha.
                if (_bossSprite != null)
                {
                    if (_thisbossData.hasBeenBeaten)
                    {
                        _bossSprite.color = new Color(1, 1, 1, _bossSprite.color.a);
                    }
                    else
                    {
                        _bossSprite.color = new Color(0, 0, 0, _bossSprite.color.a);
                    }
                }
            }
        }

        /// <summary>
        /// Before SetBoss has stored a callback, clicking does nothing.
        /// </summary>
        public void OnClick()
        {
            if (_todoOnClick != null)
            {
                _todoOnClick(_thisbossData, this.transform);
            }
        }
    }
}
