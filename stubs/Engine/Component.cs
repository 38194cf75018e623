// Stand-in for Unity's Component, Behaviour and MonoBehaviour (no engine here)
using System;
using System.Collections;
using UnityStandIn;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _go;
		internal bool _awoken, _on, _started;

		public GameObject gameObject => _go;
		public Transform transform => _go?.transform;
		public override string name { get => _go != null ? _go.name : base.name; set { if (_go != null) _go.name = value; else base.name = value; } }
		public bool CompareTag(string tag) => _go.CompareTag(tag);

		public T GetComponent<T>() => _go.GetComponent<T>();
		public Component GetComponent(Type type) => _go.GetComponent(type);
		public T[] GetComponents<T>() => _go.GetComponents<T>();
		public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => _go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => _go.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => _go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => _go.GetComponentInParent<T>();
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => _go.GetComponentsInParent<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (_go != null && _go.activeInHierarchy && !_destroyed)
				{
					if (value) Host.ActivateComponent(this);
					else Host.DeactivateComponent(this, false);
				}
			}
		}
		public bool isActiveAndEnabled => _enabled && _go != null && _go.activeInHierarchy && !_destroyed;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
		public void StopCoroutine(Coroutine routine) => Host.StopCoroutine(this, routine, null);
		public void StopAllCoroutines() => Host.StopCoroutine(this, null, null);
	}
}
