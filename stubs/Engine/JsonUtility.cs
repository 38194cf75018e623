// Stand-in for Unity's JsonUtility, Unity's field rules handed to Newtonsoft.Json (no engine here)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityContractResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			NullValueHandling = NullValueHandling.Ignore,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			FloatParseHandling = FloatParseHandling.Double,
		};

		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			// Any type is created here, Object subclasses included, while Unity's FromJson throws
			// for MonoBehaviour and ScriptableObject types and needs FromJsonOverwrite for them.
			object target = Activator.CreateInstance(type, true);
			JsonConvert.PopulateObject(json, target, Settings);
			return target;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
		}
	}

	// Unity's serialization rules, shared by JsonUtility and Instantiate.
	static class UnitySerialization
	{
		// Fields Unity serializes: public or [SerializeField], instance, not [NonSerialized], base classes included (up to the engine's Object classes).
		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			var chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				chain.Insert(0, t);
			foreach (Type t in chain)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly)
						yield return f;
		}

		internal static bool IsListOrArray(Type t, out Type element)
		{
			element = null;
			if (t.IsArray && t.GetArrayRank() == 1) element = t.GetElementType();
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) element = t.GetGenericArguments()[0];
			return element != null;
		}

		internal static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsAbstract || t.IsInterface) return false;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Assembly == typeof(object).Assembly || t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			if (t.IsGenericTypeDefinition) return false;
			return t.Assembly == typeof(Object).Assembly && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static bool IsSerializableField(Type t)
		{
			if (IsListOrArray(t, out Type e)) return !IsListOrArray(e, out _) && IsSerializableType(e);
			return IsSerializableType(t);
		}
	}

	sealed class UnityContractResolver : DefaultContractResolver
	{
		protected override JsonContract CreateContract(Type objectType)
		{
			JsonContract contract;
			if (UnitySerialization.IsListOrArray(objectType, out _) || objectType.IsPrimitive || objectType.IsEnum || objectType == typeof(string))
				return base.CreateContract(objectType);
			contract = CreateObjectContract(objectType);
			if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
			{
				contract.OnSerializingCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
				contract.OnDeserializedCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
			}
			return contract;
		}

		protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
		{
			var props = new List<JsonProperty>();
			foreach (FieldInfo f in UnitySerialization.Fields(type))
			{
				// Object references and lists of them are left out of the JSON here, while Unity's
				// JsonUtility writes them as instance IDs.
				if (!UnitySerialization.IsSerializableField(f.FieldType) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
				if (UnitySerialization.IsListOrArray(f.FieldType, out Type e) && typeof(Object).IsAssignableFrom(e)) continue;
				JsonProperty p = CreateProperty(f, memberSerialization);
				p.PropertyName = f.Name;
				p.Readable = p.Writable = true;
				p.Ignored = false;
				props.RemoveAll(x => x.PropertyName == f.Name);
				props.Add(p);
				foreach (FormerlySerializedAsAttribute old in f.GetCustomAttributes<FormerlySerializedAsAttribute>().Where(a => a.oldName != f.Name))
				{
					JsonProperty o = CreateProperty(f, memberSerialization);
					o.PropertyName = old.oldName;
					o.Readable = false;
					o.Writable = true;
					props.Add(o);
				}
			}
			return props;
		}
	}
}
