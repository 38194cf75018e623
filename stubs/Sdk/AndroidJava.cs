// Stand-in for Unity's Android Java bridge (AndroidJavaObject/AndroidJavaClass): no Java VM here; calls are recorded and answer nothing
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class AndroidJNIHelper
	{
		public static bool debug;
	}

	public class AndroidJavaObject : IDisposable
	{
		// Every call made through the bridge, e.g. "com.x.Class.method(arg,...)".
		public static List<string> calls = new List<string>();

		readonly string _className;

		public AndroidJavaObject(string className, params object[] args)
		{
			_className = className;
			Record("new " + className, args);
		}

		protected AndroidJavaObject(string className, bool handle)
		{
			_className = className;
		}

		static string Record(string call, object[] args)
		{
			string text = call + "(" + string.Join(",", (args ?? new object[0]).Select(Format)) + ")";
			calls.Add(text);
			Debug.Log("[Android stand-in] " + text);
			return text;
		}

		static string Format(object arg)
		{
			if (arg is Array array)
				return "[" + string.Join(",", array.Cast<object>().Select(Format)) + "]";
			return Convert.ToString(arg, System.Globalization.CultureInfo.InvariantCulture);
		}

		// Nothing answers: a Java object result is a handle named by the call that returned it, any other result is default.
		static ReturnType Answer<ReturnType>(string call)
		{
			if (typeof(ReturnType) == typeof(AndroidJavaObject))
				return (ReturnType)(object)new AndroidJavaObject(call, true);
			return default(ReturnType);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Record(_className + "." + methodName, args);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return Answer<ReturnType>(Record(_className + "." + methodName, args));
		}

		public void Call(string methodName, params object[] args)
		{
			Record(_className + "." + methodName, args);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return Answer<ReturnType>(Record(_className + "." + methodName, args));
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			calls.Add(_className + "." + fieldName);
			return Answer<FieldType>(_className + "." + fieldName);
		}

		public override string ToString() { return _className; }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
