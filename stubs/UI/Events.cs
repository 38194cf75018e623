// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent) (no engine here)
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	/// <summary>Listeners are called in the order they were added; those added or removed during an Invoke take effect for the next one.
	/// Persistent (inspector) listeners are serialized: a clone calls its own copy of their target, before the runtime ones.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		readonly List<Delegate> _listeners = new List<Delegate>();
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		internal void AddPersistent(Object target, string methodName) { m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName }); }
		protected void InvokePersistent()
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
				if (call.target != null) call.target.GetType().GetMethod(call.methodName, Type.EmptyTypes).Invoke(call.target, null);
		}

		protected void Add(Delegate call) { if (call != null) _listeners.Add(call); }
		protected void Remove(Delegate call) { _listeners.Remove(call); }
		protected Delegate[] Calls => _listeners.ToArray();

		public void RemoveAllListeners() { _listeners.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { InvokePersistent(); foreach (Delegate d in Calls) ((UnityAction)d)(); }
	}

	[Serializable]
	class PersistentCall
	{
		public Object target;
		public string methodName;
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		/// <summary>
		/// Unlike Unity, persistent listeners are never called for this event.
		/// </summary>
		public void Invoke(T0 arg0) { foreach (Delegate d in Calls) ((UnityAction<T0>)d)(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { Add(call); }
		/// <summary>
		/// Persistent listeners are skipped here too, unlike Unity.
		/// </summary>
		public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in Calls) ((UnityAction<T0, T1>)d)(arg0, arg1); }
	}
}

namespace UnityEditor.Events
{
	/// <summary>The editor's way of adding an inspector listener, which the start uses to build its scene.</summary>
	public static class UnityEventTools
	{
		public static void AddPersistentListener(UnityEngine.Events.UnityEvent unityEvent, UnityEngine.Events.UnityAction call) => unityEvent.AddPersistent((UnityEngine.Object)call.Target, call.Method.Name);
	}
}
