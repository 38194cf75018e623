/*
 * Pairs a number of bosses to kill with a gun skin, serialized for Unity.
 */
using System;

[Serializable]
public class BossGun
{
	public int bossCountToKill;
	public SGSkinData gun;
}
