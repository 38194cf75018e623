/*
 * Serializable entry naming the Target prefab to spawn on a track side.
 */
using System;

[Serializable]
public class SpawnableTarget
{
    public Target prefab;
}
