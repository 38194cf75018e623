// Stand-in for Unity's ScriptableObject (no engine here)
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			UnityStandIn.Host.CallMessage(so, "Awake", null, false);
			UnityStandIn.Host.CallMessage(so, "OnEnable", null, false);
			return so;
		}
	}
}
