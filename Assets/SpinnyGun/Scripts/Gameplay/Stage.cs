/*
 * Holds one stage's layout: target arrays for the four sides of the track, a base speed, and flags
 * allowing left/right or top/bottom swaps.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Stage", menuName = "SG/Stage", order = 1)]
public class Stage : ScriptableObject
{
	public SpawnableTarget[] bottomTargets;
    public SpawnableTarget[] rightTargets;
    public SpawnableTarget[] topTargets;
    public SpawnableTarget[] leftTargets;
    public float speed = 1;
    public bool canSwapLeftRight = true;
    public bool canSwapTopBottom = true;
}
