/*
 * Tracks which bosses are beaten and which reward guns are unlocked, and saves both in
 * PlayerPrefs. GetListBossesAfterAnalyseBeaten walks every boss stage in every SpinnyGunMode pool
 * and rebuilds a static map from boss name to difficulty, which is the pool's minStage.
 * GetDifficultyFromBoss runs that scan the first time it is needed. Rarity, difficulty and XP
 * lookups read the serialized _rarityProperties table. Gun unlocking moves one saved index through
 * _gunsToUnlock. SetBossAsFought writes a boss's beaten flag and raises onBossUnloked with a new
 * BossStageDatas.
 */
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using System.Linq;

/// <summary>
/// Snapshot of one boss stage: its difficulty (the pool's minimum stage), whether it is beaten, and
/// its prefab.
/// </summary>
public class BossStageDatas
{
	public BossStage stageBoss;
	public uint bossdifficulty;
	public bool hasBeenBeaten;
	public GameObject bossPrefab;

	public BossStageDatas(BossStage stageBoss, uint bossDifficulty, bool hasBeenBeaten, GameObject prefab)
	{
		this.stageBoss = stageBoss;
		this.bossdifficulty = bossDifficulty;
		this.hasBeenBeaten = hasBeenBeaten;

		// bossPrefab is set only for a beaten boss whose prefab has an Animator, and stays null
		// otherwise. prefab must be non-null whenever hasBeenBeaten is true.
		if (hasBeenBeaten && prefab.GetComponent<Animator>() != null)
		{
			bossPrefab = prefab;
		}
	}
}

public class BossManager : SingletonMB<BossManager>
{
	public delegate void OnBossUnloked(BossStageDatas boss);

	public static event OnBossUnloked onBossUnloked;

	/// <summary>
	/// The full key is this prefix plus bossName. Its value is 1 once the boss is beaten, and the
	/// key is deleted when that is undone.
	/// </summary>
	private const string _keyBossFoughtPlayerPref = "BOSS_FOUGHT_";

	/// <summary>
	/// Stays null until the first scan. Each scan replaces it with a new dictionary.
	/// </summary>
	private static Dictionary<string, uint> _dictionnaryBossToDifficulty = null;
	[SerializeField] private BossGun[] _gunsToUnlock;
	[SerializeField] private BossRarityProperties[] _rarityProperties;
	/// <summary>
	/// Stores the index of the next gun to unlock. A missing key reads as 0.
	/// </summary>
	private const string BOSS_GUN_INDEX = "BOSS_GUN";

	/// <summary>
	/// Returns the difficulty of the first entry with this rarity, or -1 when the table is empty or
	/// has no match.
	/// </summary>
	public int GetBossDifficultyLevel(SkinRarity rarity)
	{
		if(_rarityProperties == null
			|| _rarityProperties.Length == 0)
		{
			return -1;
		}

		foreach(BossRarityProperties properties in _rarityProperties)
		{
			if(properties.rarity == rarity)
			{
				return properties.difficultyLevel;
			}
		}

		return -1;
	}

	/// <summary>
	/// Reverse lookup that needs an exact difficulty match; anything else falls back to Common.
	/// </summary>
	public SkinRarity GetRarityFromDifficulty(uint difficulty)
	{
		if(_rarityProperties == null
			|| _rarityProperties.Length == 0)
		{
			return SkinRarity.Common;
		}

		foreach(BossRarityProperties properties in _rarityProperties)
		{
			if(properties.difficultyLevel == difficulty)
			{
				return properties.rarity;
			}
		}

		return SkinRarity.Common;
	}

	public int GetXpReward(SkinRarity bossRarity)
	{
		if(_rarityProperties == null
			|| _rarityProperties.Length == 0)
		{
			return 0;
		}

		foreach(BossRarityProperties properties in _rarityProperties)
		{
			if(properties.rarity == bossRarity)
			{
				return properties.xpReward;
			}
		}

		return 0;
	}

	public SkinRarity GetBossRarity(string bossName)
	{
		uint difficulty = GetDifficultyFromBoss(bossName);

		// Scanning from the end returns the last entry whose level does not exceed the boss's
		// difficulty. With levels 0, 5 and 10 and a difficulty of 7, i=2 fails (7 < 10) and i=1
		// returns the rarity of the level-5 entry.
		for(int i = _rarityProperties.Length - 1; i >= 0; --i)
		{
			if(difficulty >= _rarityProperties[i].difficultyLevel)
			{
				return _rarityProperties[i].rarity;
			}
		}

		return SkinRarity.Common;
	}

    /// <summary>
    /// Returns -1 once every gun is unlocked; otherwise returns the kill count the current gun
    /// requires.
    /// </summary>
    public int currentBossCountToUnlock
    {
        get
        {
            if (HasUnlockedAllGuns())
                return -1;
            return _gunsToUnlock[currentBossIndex].bossCountToKill;
        }
    }

    public static int currentBossIndex
    {
        get { return PlayerPrefs.GetInt(BOSS_GUN_INDEX, 0); }
    }

    /// <summary>
    /// beaten=false deletes the key instead of writing 0. The event fires in both cases.
    /// </summary>
    public static void SetBossAsFought(BossStage boss, bool beaten = true)
    {

        string bossKey = _keyBossFoughtPlayerPref + boss.bossName;
	    if (beaten)
	    {
		    PlayerPrefs.SetInt(bossKey, 1);
	    }
	    else
	    {
		    if (PlayerPrefs.HasKey(bossKey))
		    {
			    PlayerPrefs.DeleteKey(bossKey);
		    }
	    }

        if (onBossUnloked != null)
        {
	        // The difficulty lookup can trigger the full scan of modes if the map is not built
	        // yet.
	        BossStageDatas bossData = new BossStageDatas(boss, GetDifficultyFromBoss(boss.bossName), beaten,
		        GetPrefabBossFromStage(boss));
	        onBossUnloked(bossData);
        }
    }
    

	/// <summary>
	/// Returns the prefab of the first target found, checking left, right, top and bottom in that
	/// order. Returns null for a null boss or when all four arrays are empty.
	/// </summary>
	public static GameObject GetPrefabBossFromStage(BossStage boss)
	{
		if (boss == null)
		{
			return null;
		}
		
		if (boss.leftTargets.Length > 0)
		{
			return boss.leftTargets[0].prefab.gameObject;
		}
		
		if (boss.rightTargets.Length > 0)
		{
			return boss.rightTargets[0].prefab.gameObject;
		}
		
		if (boss.topTargets.Length > 0)
		{
			return boss.topTargets[0].prefab.gameObject;
		}
		
		if (boss.bottomTargets.Length > 0)
		{
			return boss.bottomTargets[0].prefab.gameObject;
		}

		return null;
	}


	public static uint GetDifficultyFromBoss(string bossID)
	{
		if (_dictionnaryBossToDifficulty == null)
		{
			GetListBossesAfterAnalyseBeaten();
		}

		// An unknown name logs an error and returns 0, which looks the same as a boss whose pool
		// starts at stage 0.
		if(_dictionnaryBossToDifficulty == null)
		{
		    Debug.LogError("Null dico can't init");
		}
	    else if (!_dictionnaryBossToDifficulty.ContainsKey(bossID))
	    {
	        Debug.LogError("Cant find " + bossID + " " + _dictionnaryBossToDifficulty.Count );
		}
        else
	    {
	        return _dictionnaryBossToDifficulty[bossID];
        }
	    return 0;
    }

	/// <summary>
	/// Debug helper that calls SetBossAsFought on every boss stage, so the event fires once per
	/// boss.
	/// </summary>
	public static void DEBUG_SetAllBossesAsBeaten(bool beaten)
	{
		List<SpinnyGunMode> modes = MainProcess.instance.GetAllModes<SpinnyGunMode>();
		foreach (var mode in modes)
		{
			foreach (var stagePool in mode.GetBossPools())
			{
				foreach (var stage in stagePool.stages)
				{
					BossStage boss = stage as BossStage;
					if (boss != null)
					{
						SetBossAsFought(boss, beaten);
					}
				}
			}
		}
	}

	public static List<BossStageDatas> GetListBossesAfterAnalyseBeaten()
	{
		List<BossStageDatas> bossesData = new List<BossStageDatas>();
			
		List<SpinnyGunMode> modes = MainProcess.instance.GetAllModes<SpinnyGunMode>();
		// Rebuilding the map on every call keeps it in step with the current modes.
		_dictionnaryBossToDifficulty = new Dictionary<string, uint>();
		foreach (var mode in modes)
		{
			foreach (var stagePool in mode.GetBossPools())
			{
				foreach (var stage in stagePool.stages)
				{
					BossStage boss = stage as BossStage;
					if (boss != null)
					{
						string bossName = boss.bossName;
						bool _bossHasBeenBeaten = false;
						if (PlayerPrefs.HasKey(_keyBossFoughtPlayerPref + bossName) &&
						    PlayerPrefs.GetInt(_keyBossFoughtPlayerPref + bossName) > 0)
						{
							_bossHasBeenBeaten = true;
						}
						else
						{
							_bossHasBeenBeaten = false;
						}

						// If two stages share a name, the first pool's difficulty is kept, but
						// both still appear in the returned list.
						if (_dictionnaryBossToDifficulty.ContainsKey(bossName))
						{
							Debug.LogError("Two bosses " + bossName);
						}
						else
						{
							_dictionnaryBossToDifficulty.Add(bossName, stagePool.minStage);
						}
						
						bossesData.Add(new BossStageDatas(boss,stagePool.minStage, _bossHasBeenBeaten, GetPrefabBossFromStage(boss)));
					}
				}
			}
		}

		return bossesData.ToList();
	}
	
	
	
	public SGSkinData GetCurrentUnlockableGun()
	{
		int index = currentBossIndex;
		// Returns null once the saved index is past the end of the gun list.
		if (index >= _gunsToUnlock.Length)
			return null;

		return _gunsToUnlock [index].gun;
	}
	
	public void UnlockCurrentGun()
	{
		SGSkinData gunToUnlock = GetCurrentUnlockableGun();
		SingletonMB<SkinManager>.instance.UnlockSkin(gunToUnlock);
		SingletonMB<SkinManager>.instance.SetSelectedSkin(gunToUnlock);
		
		int nextIndex = currentBossIndex + 1;
		
		// Moving the saved index on makes the next gun current. Save writes it out at once instead
		// of waiting for the usual flush.
		PlayerPrefs.SetInt(BOSS_GUN_INDEX, nextIndex);
		PlayerPrefs.Save();
	}

	public bool HasUnlockedAllGuns()
	{
		// True only when the saved index equals the gun count exactly.
		return currentBossIndex == _gunsToUnlock.Length;
	}

	/// <summary>
	/// killedBossesCount is a total across all guns; the thresholds of guns already unlocked are
	/// subtracted. With thresholds 3 and 5, index 1 and 4 kills, the result is 4 - 3 = 1 toward the
	/// second gun.
	/// </summary>
	public int ComputeCurrentProgression(int killedBossesCount)
	{
		if (HasUnlockedAllGuns())
			return -1;

		int previousProgression = 0;
		for (int i = 0; i < currentBossIndex; ++i)
		{
			previousProgression += _gunsToUnlock[i].bossCountToKill;
		}

		return killedBossesCount - previousProgression;
	}
}
