using System;

[Serializable]
public class StagePool
{
    /// <summary>
    /// Makes this boss pool replace the current one at a given boss, for players who lost enough games
    /// </summary>
    [Serializable]
    public class OverridingPool
    {
        public int stageOverrided;
        public int numberGameOverBeforeOverriding;
        public int percentage;
    }

    public Stage[] stages;
    public uint minStage;
    /// <summary>
    /// Starts empty rather than null, so code looping over the overriding pools needs no null
    /// check.
    /// </summary>
    public OverridingPool[] overridingPools = new OverridingPool[0];
}
