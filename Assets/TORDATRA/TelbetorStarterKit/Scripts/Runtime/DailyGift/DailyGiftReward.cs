/*
 * Abstract ScriptableObject base for daily gift rewards; each subclass asset implements
 * GiveReward, which receives the current reward step.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public abstract class DailyGiftReward : ScriptableObject
    {
        // ---------------------------------------------------------------------
        // Public abstract functions
        // ---------------------------------------------------------------------

        public abstract void GiveReward(int step);
    }
}
