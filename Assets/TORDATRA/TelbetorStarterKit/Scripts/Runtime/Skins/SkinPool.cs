/*
 * Splits one gacha pool's skins into locked and unlocked lists according to the save, then moves
 * skins between those lists as they are unlocked or locked. Init must run after skins is set and
 * before any other member, since the lists behind the counts stay null until then. SkinManager
 * builds each pool from its used skins and calls Init during its own awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    [Serializable]
    public class SkinPool
    {
        public string name = "Default";

        public IList<SkinData> skins;
        private List<SkinData> _lockedSkins;
        public List<SkinData> lockedSkins { get { return _lockedSkins; } }
        public int lockedCount { get { return _lockedSkins.Count; } }

        private List<SkinData> _unlockedSkins;
        public int unlockedCount { get { return _unlockedSkins.Count; } }
        public int count { get { return skins.Count; } }

        public void Init()
        {
            _lockedSkins = new List<SkinData>(skins.Count);
            _unlockedSkins = new List<SkinData>(skins.Count);

            SkinManager sm = SkinManager.instance;

            foreach (SkinData skinData in skins)
            {
                // Refreshed first, so skins unlocked earlier in the same awake, such as the
                // defaults, land in the unlocked list.
                skinData.UpdateUnlockedStatus();
                if (skinData.isUnlocked)
                {
                    _unlockedSkins.Add(skinData);
                    continue;
                }
                _lockedSkins.Add(skinData);
            }

            _lockedSkins.TrimExcess();
        }

        public SkinData UnlockRandomSkin()
        {
            SkinData skinData = null;
            int index = -1;

            // Picks only among locked skins, weighted by each skin's weight. The removal is
            // skipped when index stays -1, and the unlocked list only grows when a skin is
            // returned.
            skinData = WeightedPicker.Pick(_lockedSkins, (int i, IList<SkinData> array) => (array[i].weight), out index);
            if (index != -1)
            {
                _lockedSkins.RemoveAt(index);
            }

            if (skinData != null)
            {
                _unlockedSkins.Add(skinData);
            }

            return skinData;
        }

        public void UnlockSkin(SkinData skin)
        {
            // Remove does nothing for a skin that isn't in the list, and Add doesn't skip
            // duplicates; SkinManager.UnlockSkin and LockSkin check the saved state before calling
            // here.
            _lockedSkins.Remove(skin);
            _unlockedSkins.Add(skin);
        }

        public void LockSkin(SkinData skin)
        {
            _unlockedSkins.Remove(skin);
            _lockedSkins.Add(skin);
        }
    }
}
