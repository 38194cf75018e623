/*
 * Singleton holding the level badges set in the Inspector: the level each unlocks at, its sprite
 * and its color.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class LevelBadgeManager : SingletonMB<LevelBadgeManager>
{
    [SerializeField]
    private LevelBadge[] _levelBadges;

    public LevelBadge[] GetLevelBadges()
    {
        return _levelBadges;
    }

    [System.Serializable]
    public struct LevelBadge
    {
        public int levelToUnlock;
        public Sprite badge;
        public Color color;
    }
}
