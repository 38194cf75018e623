// Stand-in for Unity's object cloning behind Instantiate (no engine here)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityStandIn;

namespace UnityEngine
{
	static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, null, 0);
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject)
				{
					Host.CallMessage(copy, "Awake", null, false);
					Host.CallMessage(copy, "OnEnable", null, false);
				}
				return copy;
			}

			var map = new Dictionary<Object, Object>();
			GameObject clone = Build(source, map);
			clone.name = source.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);

			Transform st = source.transform, t = clone.transform;
			Vector3 worldPos = st.position, worldScale = st.lossyScale;
			Quaternion worldRot = st.rotation;
			if (parent != null) { t._parent = parent; parent._children.Add(t); }
			if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
			else if (parent == null || worldStays)
			{
				t.position = worldPos;
				t.rotation = worldRot;
				Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
				t.localScale = new Vector3(ps.x == 0 ? 0 : worldScale.x / ps.x, ps.y == 0 ? 0 : worldScale.y / ps.y, ps.z == 0 ? 0 : worldScale.z / ps.z);
			}

			foreach (Object o in map.Keys.OfType<GameObject>().Select(g => map[g])) ((GameObject)o)._building = false;
			if (clone.activeInHierarchy) Host.HierarchyActiveChanged(clone, true);
			return original is GameObject ? clone : map[original];
		}

		static GameObject Build(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, true) { layer = src.layer, tag = src.tag, _activeSelf = src._activeSelf };
			map[src] = go;
			foreach (Component c in src._components.Where(Object.Alive).ToArray())
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Transform tr) ((Transform)copy).CopyFrom(tr);
				if (c is Behaviour b) ((Behaviour)copy)._enabled = b.enabled;
				copy._go = go;
				go._components.Add(copy);
				Host.Register(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform._children.ToArray())
			{
				if (!Object.Alive(child)) continue;
				Transform ct = Build(child._go, map).transform;
				ct._parent = go.transform;
				go.transform._children.Add(ct);
			}
			return go;
		}

		static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;
		static bool IsDelegateLike(Type t) => typeof(Delegate).IsAssignableFrom(t) || UnitySerialization.IsListOrArray(t, out Type e) && typeof(Delegate).IsAssignableFrom(e);
		static readonly Type[] Roots = { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(ValueType) };

		// Copies what Unity would serialize: Objects (game and engine) by Unity's field rules, the engine's plain value classes (curves, events) by their data.
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			(src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			for (Type t = src.GetType(); t != null && !Roots.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || IsDelegateLike(f.FieldType)) continue;
					if ((!IsEngine(t) || src is Object) && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
				}
			(dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null field stays null in the clone, while Unity fills a null field of a
			// serializable plain class with a new instance.
			if (value == null) return null;
			if (value is Object o) return map != null && map.TryGetValue(o, out Object m) ? m : o;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate || depth > 10) return value;
			if (t.IsArray && t.GetArrayRank() == 1)
			{
				var a = (Array)value;
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) r.Add(CopyValue(item, map, depth + 1));
				return r;
			}
			if (t.IsValueType && IsEngine(t)) return value;
			bool deep = IsEngine(t) || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
			// Types Unity doesn't serialize, such as Dictionary or HashSet, come back as the same
			// reference, so the clone shares them with the original; Unity leaves such fields at
			// the new object's own initial values.
			if (!deep) return value;
			object copy;
			if (t.IsValueType) copy = value;
			else
			{
				try { copy = Activator.CreateInstance(t, true); }
				catch (MissingMethodException) { return value; }
			}
			CopyFields(value, copy, map, depth + 1);
			return copy;
		}
	}
}
