/*
 * Defines a boss stage asset with timed speed phases. It finds the boss among its spawnable
 * targets and caches that boss's hp and sprite. UpdateBossInfo must run before bossHp or
 * bossSprite are read; until then they hold 0 and null.
 */
using UnityEngine;

[System.Serializable]
public struct BossPhase
{
	public float minDuration;
	public float maxDuration;
	public float speed;

	public float GetDuration()
	{
		// Picks a random float between minDuration and maxDuration.
		return Random.Range(minDuration, maxDuration);
	}
}

[CreateAssetMenu(fileName = "BossStage", menuName = "SG/Boss Stage", order = 1)]
public class BossStage : Stage
{
	public string bossName;
	public bool inverseOnHit;

	public BossPhase[] phases;

	public Sprite overrideSprite;
	
	public int bossHp
	{
		get;
		private set;
	}

	public Sprite bossSprite
	{
		get;
		private set;
	}

	public void UpdateBossInfo()
	{
		// Searches bottom, right, top, then left, and the first target flagged isBoss wins.
		Target boss = GetBossTarget(bottomTargets);
		if(boss == null)
		{
			boss = GetBossTarget(rightTargets);
		}

		if(boss == null)
		{
			boss = GetBossTarget(topTargets);
		}

		if(boss == null)
		{
			boss = GetBossTarget(leftTargets);
		}

		if(boss == null)
		{
			Debug.LogError("This boss stage does not have a Boss Target.", this);
			return;
		}		

		bossHp = boss.hp;

		// An override sprite takes priority over the sprite on the boss prefab.
		if(overrideSprite != null)
		{
			bossSprite = overrideSprite;
			return;
		}

		
		// Uses the first SpriteRenderer found on the boss or its children.
		var spriteRenderer = boss.GetComponentInChildren<SpriteRenderer>();
		
		bossSprite = spriteRenderer.sprite;

	}

	private Target GetBossTarget(SpawnableTarget[] targets)
	{
		if(targets == null)
			return null;

		foreach(var t in targets)
		{		
			if(t.prefab != null && t.prefab.isBoss)
				return t.prefab;
		}

		return null;
	}
}
