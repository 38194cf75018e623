/*
 * Serializable values tied to one skin rarity: a difficulty level and an XP reward.
 */
using System;
using TORDATRA.TelbetorStarterKit;

[Serializable]
public struct BossRarityProperties
{
	public SkinRarity rarity;
	public int difficultyLevel;
	public int xpReward;
}
