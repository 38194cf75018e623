// Stand-in for Unity's GameObject (no engine here)
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _building;
		string _tag = "Untagged";

		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			var t = new Transform();
			t._go = this;
			_components.Add(t);
			Host.Register(this);
			foreach (Type type in components) AddComponent(type);
		}

		// Built by Instantiate: no components yet, no lifecycle until the clone is complete.
		internal GameObject(string name, bool building)
		{
			this.name = name;
			_building = building;
			Host.Register(this);
		}

		public Transform transform => _components.Count > 0 ? (Transform)_components[0] : null;
		public GameObject gameObject => this;
		/// <summary>
		/// Any int is kept here; Unity accepts only 0 to 31 and logs an error for other values.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here, while Unity throws when the tag isn't defined in the tag
		/// manager.
		/// </summary>
		public string tag { get => _tag; set => _tag = value; }
		public bool CompareTag(string tag) => _tag == tag;
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy
		{
			get
			{
				if (!_activeSelf || _building || _destroyed) return false;
				Transform p = transform?.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool before = activeInHierarchy;
			_activeSelf = value;
			bool after = activeInHierarchy;
			if (before != after) Host.HierarchyActiveChanged(this, after);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			if (componentType.IsInstanceOfType(transform)) return transform;
			var c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			if (activeInHierarchy) Host.ActivateComponent(c);
			return c;
		}

		internal void Attach(Component c)
		{
			c._go = this;
			if (c is Transform t && _components.Count > 0)
			{
				var old = (Transform)_components[0];
				t.TakeOver(old);
				_components[0] = t;
				old._destroyed = true;
			}
			else _components.Add(c);
			Host.Register(c);
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => _components.FirstOrDefault(c => type.IsInstanceOfType(c) && Alive(c));
		public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
		public Component[] GetComponents(Type type) => _components.Where(c => type.IsInstanceOfType(c) && Alive(c)).ToArray();

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
		public T GetComponentInParent<T>(bool includeInactive)
		{
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
				{
					T c = t.gameObject.GetComponent<T>();
					if (c != null) return c;
				}
			return default;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		// This object and its descendants, depth first (inactive ones only when asked).
		internal IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!Alive(this) || (!includeInactive && !activeSelf)) yield break; // relative to the searched object, so a prefab kept under an inactive holder answers as Unity's prefab assets do
			yield return this;
			foreach (Transform child in transform._children.ToArray())
				foreach (GameObject g in child.gameObject.Tree(includeInactive)) yield return g;
		}

		public static GameObject Find(string name) => Host.FindGameObject(name);
		public static GameObject FindGameObjectWithTag(string tag) => Host.LiveObjects.FirstOrDefault(g => g.activeInHierarchy && g.CompareTag(tag));
	}
}
