// Stand-in for Unity's Animator (no engine here: keeps the state, triggers and parameters it is told)
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public float speed = 1f;

		/// <summary>Last state asked with Play (no state machine here).</summary>
		public string playedState;
		/// <summary>Every SetTrigger call, in order.</summary>
		public readonly List<string> firedTriggers = new List<string>();
		/// <summary>Triggers set and not reset yet (no transition consumes them here).</summary>
		public readonly HashSet<string> pendingTriggers = new HashSet<string>();

		readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> _ints = new Dictionary<string, int>();

		public void Play(string stateName) { playedState = stateName; }
		public void Play(string stateName, int layer) { playedState = stateName; }
		public void Play(string stateName, int layer, float normalizedTime) { playedState = stateName; }

		public void SetTrigger(string name) { firedTriggers.Add(name); pendingTriggers.Add(name); }
		public void ResetTrigger(string name) { pendingTriggers.Remove(name); }

		public void SetBool(string name, bool value) { _bools[name] = value; }
		public bool GetBool(string name) => _bools.TryGetValue(name, out bool v) && v;
		public void SetFloat(string name, float value) { _floats[name] = value; }
		public float GetFloat(string name) => _floats.TryGetValue(name, out float v) ? v : 0f;
		public void SetInteger(string name, int value) { _ints[name] = value; }
		public int GetInteger(string name) => _ints.TryGetValue(name, out int v) ? v : 0;
	}
}
