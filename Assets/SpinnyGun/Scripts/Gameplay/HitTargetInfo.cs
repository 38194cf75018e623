/*
 * Holds a hit target's position, up direction and hit points.
 */
using UnityEngine;

public class HitTargetInfo
{
	public Vector3 position;
	public Vector3 up;
	public int hp;
}
