// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour, Instantiate and Destroy, written for this project's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] int id = ++nextId;
		[NonSerialized] string objectName = "";
		public virtual string name { get => objectName; set => objectName = value; }
		static bool Alive(Object o) => !(o is null) && !o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			if (a is null || b is null) return !Alive(a) && !Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);
		public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
		public override int GetHashCode() => id;
		public override string ToString() => $"{name} ({GetType().FullName})";

		// Instantiate of a non-scene object (material, texture, mesh...): a field-by-field copy.
		protected internal virtual Object CloneObject() { var c = (Object)MemberwiseClone(); c.id = ++nextId; c.destroyed = false; return c; }

		public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null, false, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent, false, null, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Cloner.Instantiate(original, parent, worldPositionStays, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Instantiate(original, null, true, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Cloner.Instantiate(original, parent, true, position, rotation);
		public static void Destroy(Object obj, float t = 0) => Host.ScheduleDestroy(obj, t);
		public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj, true);
		public static void DontDestroyOnLoad(Object obj)
		{
			var go = obj as GameObject ?? (obj as Component)?.gameObject;
			// Unity honours DontDestroyOnLoad only for a root object or a component on one, and
			// otherwise warns and does nothing. This stub instead marks the root of whatever
			// hierarchy the object sits in.
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}
		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		/// <summary>
		/// Only components are searched, so with T as GameObject this returns an empty array,
		/// whereas Unity returns the active GameObjects.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object =>
			Host.AllObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool keepOnLoad, isPrefab;
		bool activeSelfValue = true;
		/// <summary>
		/// Unity throws a UnityException when a tag is set that is not defined in the tag list.
		/// This setter accepts any string.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public Transform transform { get; private set; }
		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Host.Register(this);
		}
		public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfValue;
		public bool activeInHierarchy => !destroyed && !isPrefab && activeSelfValue && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
		public bool active { get => activeInHierarchy; set => SetActive(value); }
		public void SetActive(bool value)
		{
			if (value == activeSelfValue || destroyed) return;
			bool before = activeInHierarchy;
			activeSelfValue = value;
			if (before != activeInHierarchy) Host.ActivationChanged(this, !before);
		}

		void Attach(Component c) { c.gameObject = this; components.Add(c); }
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type.IsInstanceOfType(transform)) return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			if (c is Transform t)
			{
				// a RectTransform replaces the plain Transform, keeping its place in the hierarchy
				t.CopyFrom(transform);
				components[components.IndexOf(transform)] = t;
				t.gameObject = this;
				transform.destroyed = true;
				transform = t;
				return t;
			}
			Attach(c);
			if (c is MonoBehaviour b) Host.Added(b);
			return c;
		}
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var ch in transform.children.ToArray()) foreach (var g in ch.gameObject.Tree(includeInactive)) yield return g;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
			Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
		public T GetComponentInParent<T>() { for (var t = transform; t != null; t = t.parent) { var c = t.GetComponent<T>(); if (c != null) return c; } return default; }

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				var parts = name.TrimStart('/').Split('/', 2);
				foreach (var r in Host.AllObjects.Where(g => g.transform.parent is null && g.name == parts[0] && g.activeInHierarchy))
				{
					var t = parts.Length == 1 ? r.transform : r.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Host.AllObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		/// <summary>
		/// A tag that is not defined gives null here, and an empty array from
		/// FindGameObjectsWithTag, unlike Unity, which throws a UnityException for both.
		/// </summary>
		public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		public static GameObject[] FindGameObjectsWithTag(string tag) => Host.AllObjects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		internal void CopyStateFrom(GameObject src) { tag = src.tag; activeSelfValue = src.activeSelfValue; }
	}

	public class UnityException : Exception { public UnityException(string message) : base(message) { } }

	public enum Space { World, Self }

	public class Component : Object
	{
		[NonSerialized] GameObject owner;
		public GameObject gameObject { get => owner; internal set => owner = value; }
		public Transform transform => owner?.transform;
		public override string name { get => owner?.name; set => owner.name = value; }
		public string tag { get => owner.tag; set => owner.tag = value; }
		public T GetComponent<T>() => owner.GetComponent<T>();
		public Component GetComponent(Type type) => owner.GetComponent(type);
		public T[] GetComponents<T>() => owner.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;
		public bool enabled
		{
			get => enabledValue;
			set
			{
				if (value == enabledValue) return;
				enabledValue = value;
				if (this is MonoBehaviour b && b.awoken && !destroyed && gameObject.activeInHierarchy) Host.Message(b, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled => enabledValue && gameObject != null && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;
		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
		public void Invoke(string method, float time) => Host.Invoke(this, method, time);
		public void CancelInvoke() => Host.CancelInvoke(this, null);
		public void CancelInvoke(string method) => Host.CancelInvoke(this, method);
		public bool IsInvoking(string method) => Host.IsInvoking(this, method);
	}
}
