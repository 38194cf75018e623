// Stand-in for Unity's Animator (no engine here: keeps the state, triggers and parameters it is told)
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		/// <summary>Last state asked with Play (no state machine here).</summary>
		public string playedState;
		/// <summary>Every SetTrigger call, in order.</summary>
		public readonly List<string> firedTriggers = new List<string>();
		/// <summary>Triggers set and not reset yet (no transition consumes them here).</summary>
		public readonly HashSet<string> pendingTriggers = new HashSet<string>();

		readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

		public void Play(string stateName) { playedState = stateName; }

		public void SetTrigger(string name) { firedTriggers.Add(name); pendingTriggers.Add(name); }
		public void ResetTrigger(string name) { pendingTriggers.Remove(name); }

		public void SetBool(string name, bool value) { _bools[name] = value; }
		public bool GetBool(string name) => _bools.TryGetValue(name, out bool v) && v;
	}
}
