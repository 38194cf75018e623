namespace TORDATRA.TelbetorStarterKit
{
    public static class RandomPicker
    {
        public static T Pick<T>(T[] items)
        {
            // Integer Range excludes the upper bound, so every index can come out; an empty array
            // throws.
            return items[UnityEngine.Random.Range(0, items.Length)];
        }
    }
}
