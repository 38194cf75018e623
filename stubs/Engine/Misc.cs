// Stand-in for Unity's LayerMask, Random, Resources and SceneManager (no engine here)
using System;
using UnityStandIn;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		public static int NameToLayer(string layerName) => Array.IndexOf(Host.Layers, layerName);
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 0, so every run gives the same sequence, while Unity seeds its generator
		/// differently on each run.
		/// </summary>
		static System.Random _rng = new System.Random(0);

		public static void InitState(int seed) => _rng = new System.Random(seed);
		public static float value => (float)(_rng.Next(0, 16777217) / 16777216.0);
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive) return minInclusive;
			if (maxExclusive < minInclusive) return maxExclusive + 1 + _rng.Next(minInclusive - maxExclusive);
			return _rng.Next(minInclusive, maxExclusive);
		}
		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = _rng.NextDouble() * 2.0 * Math.PI, r = Math.Sqrt(_rng.NextDouble());
				return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
			}
		}
	}

	public static class Resources
	{
		/// <summary>
		/// Does nothing here, while Unity frees the asset's loaded data.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public static class SceneManager
	{
		public static int sceneCount => Host.SceneCount;
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (!Host.LoadScene(sceneName, mode == LoadSceneMode.Single))
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
		}
	}
}
