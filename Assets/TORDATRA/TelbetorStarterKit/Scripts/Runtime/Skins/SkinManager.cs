/*
 * Tracks which skins are owned and which is selected in each category, both saved in PlayerPrefs,
 * and builds the gacha pools from every used skin. Awake first unlocks the default skins and gives
 * each category a selection, then groups used skins by pool name into SkinPool objects and loads
 * gacha prices. That order lets the pools count defaults as unlocked. Unlocks and locks update the
 * save flag, the matching pool's lists and the static events, and paid unlocks take the pool's
 * price from StatsManager. RollGacha only builds a sequence of skins ending on one already picked
 * by UnlockRandomSkin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public class SkinManager : SingletonMB<SkinManager>
    {
        /// <summary>
        /// Static events, so listeners can subscribe without an instance; isGacha is true only for
        /// unlocks from UnlockRandomSkin.
        /// </summary>
        public delegate void OnSkinUnlocked(SkinData unlockedSkin, bool isGacha);
        public static event OnSkinUnlocked onSkinUnlocked;
        public delegate void OnSkinLocked(SkinData lockedSkin);
        public static event OnSkinLocked onSkinLocked;
        public delegate void OnSkinSelected(SkinData selectedSkin, string skinCategory);
        public static event OnSkinSelected onSkinSelected;

        private const string DEFAULT_POOL_NAME = "Default";
        /// <summary>
        /// Unlock flags are saved as "SKIN_" + id, with 1 for unlocked and 0 for locked; selections
        /// use the format "{0}_{1}", giving keys such as "SEL__Default".
        /// </summary>
        private const string SKIN_SAVE_PREFIX = "SKIN_";
        private const string SELECTED_SKIN_PREFIX = "SEL_";

        [SerializeField]
        [Tooltip("All the skins used in the game should be referenced here (even if it's not in a gacha).")]
        private SkinData[] _usedSkins = null;

        /// <summary>
        /// Unlocked on every awake; element 0 is the fallback selection in GetSelectedSkin and
        /// LockSkin.
        /// </summary>
        [SerializeField] private SkinData[] _defaultUnlockedSkins = null;

        [SerializeField] private GachaPrice[] _gachaPrices;
        [Serializable]
        public struct GachaPrice
        {
            public string poolName;
            public int price;
        }

        private Dictionary<string, SkinPool> _skinPoolMap = new Dictionary<string, SkinPool>();
        /// <summary>
        /// Every pool that is rolled or priced needs an entry here; UnlockSkin only charges pools
        /// that have one.
        /// </summary>
        private Dictionary<string, int> _gachaPriceMap = new Dictionary<string, int>();

        protected override void OnAwake()
        {
            foreach (var skin in _defaultUnlockedSkins)
            {
                // Saved before the pools are built, so SkinPool.Init sees defaults as unlocked;
                // saving also refreshes isUnlocked, which SetSelectedSkin needs before it will
                // persist the choice.
                SetSkinUnlocked(skin);

                // Not save doesn't exit, let's set the default skin as the selected one
                string selectedSkinId = PlayerPrefs.GetString(string.Format("{0}_{1}", SELECTED_SKIN_PREFIX, skin.category), null);
                if (string.IsNullOrEmpty(selectedSkinId))
                {
                    SetSelectedSkin(skin);
                }
            }

            foreach (SkinData sd in _usedSkins)
            {
                // Skins with no pool name can still be owned and selected, but they never join a
                // gacha pool.
                if (string.IsNullOrEmpty(sd.pool))
                {
                    continue;
                }

                // Create the Pool if it doesn't exist
                if (!_skinPoolMap.ContainsKey(sd.pool))
                {
                    // Capacity is the total number of used skins, the most any one pool can hold.
                    _skinPoolMap.Add(sd.pool, new SkinPool() { name = sd.pool, skins = new List<SkinData>(_usedSkins.Length) });
                }

                // Add this skin to the Pool
                _skinPoolMap[sd.pool].skins.Add(sd);
            }

            foreach (KeyValuePair<string, SkinPool> kvp in _skinPoolMap)
            {
                SkinPool pool = kvp.Value;
                // Sorts each pool's skins into locked and unlocked according to the save.
                pool.Init();
            }

            foreach (GachaPrice gp in _gachaPrices)
            {
                // A repeated poolName makes Dictionary.Add throw.
                _gachaPriceMap.Add(gp.poolName, gp.price);
            }
        }

        #region Unlock/Get skin info
        public int GetLockedSkinsCount(string poolName = DEFAULT_POOL_NAME)
        {
            // An unknown pool logs an error and returns -1 instead of throwing.
            if (!_skinPoolMap.ContainsKey(poolName))
            {
                Debug.LogError("Dico dont contain " + poolName);
                return -1;
            }
            return _skinPoolMap[poolName].lockedCount;
        }

        public int GetUnockedSkinsCount(string poolName = DEFAULT_POOL_NAME)
        {
            if (!_skinPoolMap.ContainsKey(poolName))
            {
                Debug.LogError("Dico dont contain " + poolName);
                return -1;
            }
            return _skinPoolMap[poolName].unlockedCount;
        }

        public int GetSkinsCount(string poolName = DEFAULT_POOL_NAME)
        {
            if (!_skinPoolMap.ContainsKey(poolName))
            {
                Debug.LogError("Dico dont contain " + poolName);
                return -1;
            }
            return _skinPoolMap[poolName].count;
        }

        public IList<SkinData> GetSkins(string poolName = DEFAULT_POOL_NAME)
        {
            // Throws KeyNotFoundException for an unknown pool; returns the pool's own list, not a
            // copy.
            return _skinPoolMap[poolName].skins;
        }

        public T GetSkin<T>(string name, string poolName = null) where T : SkinData
        {
            // With no pool name, every used skin is searched. Matching is on the asset name, not
            // id, and a skin of another type gives null.
            IList<SkinData> sds = (poolName == null) ? _usedSkins : _skinPoolMap[poolName].skins;

            foreach (SkinData sd in sds)
            {
                if (sd.name.Equals(name))
                {
                    return (sd as T);
                }
            }
            return null;
        }

        public List<SkinData> GetLockedSkins(List<SkinData> cachedSkinList, string poolName = DEFAULT_POOL_NAME)
        {
            if (cachedSkinList == null)
            {
                // Only allocates when no list is passed; a passed list is cleared and refilled
                // with the pool's locked skins as they are at call time.
                cachedSkinList = new List<SkinData>(_skinPoolMap[poolName].lockedCount);
            }
            cachedSkinList.Clear();

            if (_skinPoolMap[poolName].lockedCount > 0)
            {
                cachedSkinList.AddRange(_skinPoolMap[poolName].lockedSkins);
            }

            return cachedSkinList;
        }
        #endregion

        #region Unlock/Lock with Coins/Free
        public SkinData UnlockRandomSkin(string poolName = DEFAULT_POOL_NAME, bool isFree = false)
        {
            if (GetLockedSkinsCount(poolName) == 0)
            {
                Debug.LogErrorFormat("No more Skins can be unlocked in the pool: '{0}'", poolName);
                return null;
            }

            SkinPool skinPool = _skinPoolMap[poolName];
            SkinData skinUnlocked = skinPool.UnlockRandomSkin();

            // The pick is saved before the price is taken and before listeners are told, with
            // isGacha true.
            SetSkinUnlocked(skinUnlocked);

            if (!isFree)
            {
                // The balance isn't checked here; CanRollGacha is the method that compares it with
                // the price.
                StatsManager.instance.AddCurrency(-(_gachaPriceMap[poolName]));
            }

            InvokeSkinUnlockedEvent(skinUnlocked, true);

            return skinUnlocked;
        }

        public void TakeCoinForGatcha(string poolName = DEFAULT_POOL_NAME, bool isFree = false)
        {
            // Takes the pool's price without unlocking anything; with isFree set it does nothing.
            if (!isFree)
            {
                StatsManager.instance.AddCurrency(-(_gachaPriceMap[poolName]));
            }
        }

        public int GetSkinPoolPrice(string poolName = DEFAULT_POOL_NAME)
        {
            return _gachaPriceMap[poolName];
        }

        public bool CanRollGacha(string poolName = DEFAULT_POOL_NAME)
        {
            // No more skin to unlock
            if (GetLockedSkinsCount(poolName) == 0)
            {
                return false;
            }

            // A tie counts as affordable: with a price of 100 and currency of 100, the roll is
            // allowed.
            return StatsManager.instance.currency >= _gachaPriceMap[poolName];
        }

        /// <summary>
        /// Lazy iterator, so nothing runs until the first MoveNext. It expects unlockedSkin to be
        /// already unlocked, so it is not in its pool's locked list, and cachedGachaSkins must be a
        /// non-null list. That list is refilled with the locked skins plus unlockedSkin and
        /// shuffled. The method then yields tickCount skins, walking forward around the shuffled
        /// list so the last one yielded is unlockedSkin.
        /// </summary>
        public System.Collections.Generic.IEnumerator<SkinData> RollGacha(SkinData unlockedSkin, int tickCount, List<SkinData> cachedGachaSkins)
        {
            GetLockedSkins(cachedGachaSkins, unlockedSkin.pool);
            cachedGachaSkins.Add(unlockedSkin);
            // Fisher–Yates shuffle: each slot, from the end, swaps with a random slot at or before
            // it, because Range's integer maximum is exclusive.
            for (int i = cachedGachaSkins.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                SkinData swap = cachedGachaSkins[i];
                cachedGachaSkins[i] = cachedGachaSkins[j];
                cachedGachaSkins[j] = swap;
            }

            // Get the index of the skin that will be unlocked
            int unlockIndex = 0;
            // Despite the name, this count includes unlockedSkin; it is the length of the circular
            // list.
            int lockedSkinCount = cachedGachaSkins.Count;
            for (int i = 0; i < lockedSkinCount; i++)
            {
                if (cachedGachaSkins[i] == unlockedSkin)
                {
                    unlockIndex = i;
                    break;
                }
            }

            // Get the index of the first tick to do
            int startIndex = unlockIndex - tickCount + 1;

            // Detect negative index (so that we can have a circular list)
            if (startIndex < 0)
            {
                // Example with 5 skins and unlockIndex 1: tickCount 4 gives a start of -2, which
                // becomes 5 - 2 = 3, so slots 3, 4, 0, 1 are yielded. tickCount 12 gives -10,
                // which becomes 5 - 0 = 5, and the modulo below wraps it back to slot 0.
                int absIndex = (-startIndex) % lockedSkinCount;
                startIndex = lockedSkinCount - absIndex;
            }

            for (int i = 0; i < tickCount; i++)
            {
                // The last tick reads slot (startIndex + tickCount - 1) mod count, which equals
                // unlockIndex.
                yield return cachedGachaSkins[(startIndex + i) % lockedSkinCount];
            }
        }

        public void UnlockSkin(SkinData skin, bool isFree = false)
        {
            // A skin that is already owned is left alone: no charge and no event.
            if (IsSkinUnlockedInSave(skin))
            {
                return;
            }

            if (!string.IsNullOrEmpty(skin.pool))
            {
                SkinPool sp = _skinPoolMap[skin.pool];
                sp.UnlockSkin(skin);
            }

            SetSkinUnlocked(skin);

            // Free unlocks, such as SkinItem purchases, skip the charge; skins in a pool with no
            // price are never charged.
            if (!isFree && _gachaPriceMap.ContainsKey(skin.pool))
            {
                StatsManager.instance.AddCurrency(-(_gachaPriceMap[skin.pool]));
            }

            InvokeSkinUnlockedEvent(skin, false);
        }

        public void LockSkin(SkinData skin)
        {
            if (!IsSkinUnlockedInSave(skin))
            {
                return;
            }

            if (!string.IsNullOrEmpty(skin.pool))
            {
                SkinPool sp = _skinPoolMap[skin.pool];
                sp.LockSkin(skin);
            }

            SetSkinLocked(skin);
            // If the locked skin was the selection for its category, the first default skin is
            // selected instead.
            if (GetSelectedSkin(skin.category) == skin)
            {
                if (_defaultUnlockedSkins.Length == 0)
                {
                    Debug.LogError("No default skin to set");
                }

                // Set a default skin as current skin
                SetSelectedSkin(_defaultUnlockedSkins[0]);
            }

            if (onSkinLocked != null)
            {
                onSkinLocked(skin);
            }
        }
        #endregion

        /// <summary>
        /// Static so SkinData can read its own flag without the manager; a missing key reads as 0,
        /// meaning locked.
        /// </summary>
        public static bool IsSkinUnlockedInSave(SkinData skin)
        {
            return PlayerPrefs.GetInt(SKIN_SAVE_PREFIX + skin.id, 0) == 1;
        }
        
        public void SetSelectedSkin(SkinData skin)
        {
            // Listeners are told even about a locked skin, but only unlocked skins are saved, so
            // for a locked skin GetSelectedSkin keeps returning the earlier choice.
            if (onSkinSelected != null)
            {
                onSkinSelected(skin, skin.category);
            }
            if (skin.isUnlocked)
            {
                PlayerPrefs.SetString(string.Format("{0}_{1}", SELECTED_SKIN_PREFIX, skin.category), skin.id);
            }
        }

        public SkinData GetSelectedSkin(string skinCategory)
        {
            string skinId = PlayerPrefs.GetString(string.Format("{0}_{1}", SELECTED_SKIN_PREFIX, skinCategory), null);

            // With no saved choice, this returns the first default skin in the category, otherwise
            // the first default overall; a saved id that matches no used skin also falls back to
            // the first default.
            if (string.IsNullOrEmpty(skinId))
            {
                foreach (SkinData skin in _defaultUnlockedSkins)
                {
                    if (skin.category.Equals(skinCategory))
                    {
                        return skin;
                    }
                }
                return _defaultUnlockedSkins[0];
            }

            foreach (SkinData sd in _usedSkins)
            {
                if (sd.id.Equals(skinId))
                {
                    return sd;
                }
            }

            return _defaultUnlockedSkins[0];
        }

        public bool IsDefault(SkinData skin)
        {
            foreach (var dus in _defaultUnlockedSkins)
            {
                // Compares references, so only the assets in the default list count.
                if (skin == dus)
                {
                    return true;
                }
            }

            return false;
        }

        public SkinData[] GetDefaultSkins()
        {
            // Returns the serialized array itself, so changes to its elements affect the manager.
            return _defaultUnlockedSkins;
        }

        /// <summary>
        /// Calls to this method are compiled away unless UNITY_EDITOR or DEVELOPMENT_BUILD is
        /// defined where the call is made. It unlocks every used skin for free, whether already
        /// owned or not, and raises an event for each one.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        public void UnlockAll()
        {
            foreach (SkinData sd in _usedSkins)
            {
                if (!string.IsNullOrEmpty(sd.pool))
                {
                    SkinPool sp = _skinPoolMap[sd.pool];
                    sp.UnlockSkin(sd);
                }
                SetSkinUnlocked(sd);
                InvokeSkinUnlockedEvent(sd, false);
            }
        }

        private void SetSkinUnlocked(SkinData skin)
        {
            // Writes only the saved flag and the cached isUnlocked; moving the skin between pool
            // lists is left to the caller.
            PlayerPrefs.SetInt(SKIN_SAVE_PREFIX + skin.id, 1);
            skin.UpdateUnlockedStatus();
        }

        private void SetSkinLocked(SkinData skin)
        {
            PlayerPrefs.SetInt(SKIN_SAVE_PREFIX + skin.id, 0);
            skin.UpdateUnlockedStatus();
        }

        private void InvokeSkinUnlockedEvent(SkinData unlockedSkin, bool isGacha)
        {
            if (onSkinUnlocked != null)
            {
                onSkinUnlocked(unlockedSkin, isGacha);
            }
        }
    }
}
