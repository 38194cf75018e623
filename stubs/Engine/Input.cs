// Stand-in for Unity's Input (no engine here)
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
		internal static readonly bool[] _buttonDown = new bool[3], _button = new bool[3];

		public static Vector3 mousePosition { get; internal set; }
		/// <summary>
		/// Stays true until Clear empties the set, unlike Unity's GetKeyDown, which is true for one
		/// frame only.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);
		public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && _buttonDown[button];
		public static bool GetMouseButton(int button) => button >= 0 && button < 3 && _button[button];

		internal static void Clear()
		{
			_keysDown.Clear();
			for (int i = 0; i < 3; i++) _buttonDown[i] = _button[i] = false;
		}
	}
}
