using System;
using System.Collections.Generic;

namespace TORDATRA.TelbetorStarterKit
{
    public static class WeightedPicker
    {
        /// <summary>
        /// Weights at or below zero are never picked. Example: weights 1,0,3 and pick 2.5: 2.5 is
        /// not below 1, leaving 1.5, which falls in index 2.
        /// </summary>
        public static T Pick<T>(IList<T> list, Func<int, IList<T>, float> weight, out int index)
        {
            float totalWeight = 0f;
            for (int i = 0; i < list.Count; i++)
            {
                float w = weight(i, list);
                if (w > 0f)
                {
                    totalWeight += w;
                }
            }

            float pick = UnityEngine.Random.Range(0f, totalWeight);
            index = -1;

            for (int i = 0; i < list.Count; i++)
            {
                float w = weight(i, list);
                if (w <= 0f)
                {
                    continue;
                }

                // Set before the test, so a pick equal to the total (float Range includes it)
                // lands on the last positive weight.
                index = i;
                if (pick < w)
                {
                    break;
                }
                pick -= w;
            }

            // With no positive weight, index stays -1 and default(T) is returned.
            return index == -1 ? default(T) : list[index];
        }
    }
}
