// Stand-in for Unity's Object, GameObject, Component, Behaviour and MonoBehaviour (object model and messages), not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	/// <summary>
	/// This stub names only two flags, while Unity's HideFlags also has values such as
	/// HideInHierarchy.
	/// </summary>
	public enum HideFlags { None = 0, HideAndDontSave = 61 }

	// Implemented by a stand-in component that must deep-copy private data after Instantiate copied its fields.
	public interface ICloneFixup { void AfterClone(); }

	public class Object
	{
		private string _name = string.Empty;
		internal bool destroyed;
		public virtual string name { get => _name; set => _name = value; }
		public HideFlags hideFlags { get; set; }

		/// <summary>
		/// This stub uses the runtime identity hash, which need not be unique per object, unlike
		/// Unity, whose instance IDs are unique among loaded objects.
		/// </summary>
		public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

		internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
		public override int GetHashCode() => GetInstanceID();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Runtime.ScheduleDestroy(obj, Time.time + t);
		}
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Runtime.DestroyNow(obj); }
		/// <summary>
		/// This stub ignores allowAssets, unlike Unity, which refuses to destroy an asset unless it
		/// is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowAssets) => DestroyImmediate(obj);
		/// <summary>
		/// This does nothing in the stub, unlike Unity, which moves the object to a scene that is
		/// kept across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { }

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
		/// <summary>
		/// This stub ignores worldPositionStays, unlike Unity, where it decides whether the clone
		/// keeps its world pose or takes the original's pose relative to the parent.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, true, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, true, position, rotation);
		public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = Runtime.SceneComponents().Where(c => type.IsInstanceOfType(c)).Cast<object>()
				.Concat(type == typeof(GameObject) ? Runtime.SceneObjects().Where(g => g.activeInHierarchy) : Enumerable.Empty<object>()).ToArray();
			Array arr = Array.CreateInstance(type, found.Length);
			Array.Copy(found, arr, found.Length);
			return (Object[])arr;
		}
		public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; } }
		public string tag { get => go.tag; set => go.tag = value; }
		public bool CompareTag(string t) => go.tag == t;
		public Component GetComponent(Type t) => go.GetComponent(t);
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(string t) => go.GetComponent(t);
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public void SendMessage(string m) => go.SendMessage(m);
		public void SendMessage(string m, object v) => go.SendMessage(m, v);
		public void SendMessage(string m, object v, SendMessageOptions o) => go.SendMessage(m, v, o);
		public void SendMessage(string m, SendMessageOptions o) => go.SendMessage(m, o);
		public void BroadcastMessage(string m) => go.BroadcastMessage(m, null, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string m, object v, SendMessageOptions o) => go.BroadcastMessage(m, v, o);
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (go != null && go.activeInHierarchy && Runtime.SceneLoaded && !go.isAsset)
				{
					if (value) { Runtime.Awake(this); Runtime.Call(this, "OnEnable"); }
					else Runtime.Call(this, "OnDisable");
				}
			}
		}
		public bool isActiveAndEnabled => enabled && go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Runtime.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			return StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
		}
		public void StopCoroutine(Coroutine c) => Runtime.StopCoroutine(c);
		public void StopCoroutine(IEnumerator e) => Runtime.StopCoroutine(this, e);
		public void StopAllCoroutines() => Runtime.StopCoroutines(this);
		public void Invoke(string methodName, float time) => Runtime.StartCoroutine(this, Runtime.InvokeLater(this, methodName, time, -1f), methodName);
		public void InvokeRepeating(string methodName, float time, float repeat) => Runtime.StartCoroutine(this, Runtime.InvokeLater(this, methodName, time, repeat), methodName);
		public void CancelInvoke() => Runtime.StopInvokes(this, null);
		public void CancelInvoke(string methodName) => Runtime.StopInvokes(this, methodName);
		public bool IsInvoking(string methodName) => Runtime.IsInvoking(this, methodName);
		public bool IsInvoking() => Runtime.IsInvoking(this, null);
		public static void print(object message) => Debug.Log(message);
		public bool useGUILayout { get; set; } = true;
	}

	public sealed class GameObject : Object
	{
		private readonly List<Component> components = new List<Component>();
		private bool _activeSelf = true;
		private Transform _transform;
		internal bool isAsset;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] types) : this(name, false)
		{
			foreach (Type t in types) AddComponent(t);
		}
		internal GameObject(string name, bool rect)
		{
			this.name = name;
			_transform = rect ? new RectTransform() : new Transform();
			_transform.go = this;
			components.Add(_transform);
			Runtime.Register(this);
		}

		public Transform transform => _transform;
		internal IReadOnlyList<Component> Components => components;
		public GameObject gameObject => this;
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => !destroyed && _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool before = activeInHierarchy;
			_activeSelf = value;
			bool after = activeInHierarchy;
			if (before != after) Runtime.ActivationChanged(this, after);
		}

		internal void ReplaceTransform(Transform t)
		{
			components[components.IndexOf(_transform)] = t;
			_transform = t;
			t.go = this;
		}

		public Component AddComponent(Type t)
		{
			if (t == typeof(RectTransform) || t == typeof(Transform))
			{
				if (t == typeof(RectTransform) && !(_transform is RectTransform))
				{
					RectTransform rt = new RectTransform();
					_transform.CopyTo(rt);
					ReplaceTransform(rt);
				}
				return _transform;
			}
			Component c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			components.Add(c);
			Runtime.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		internal void AddClonedComponent(Component c) { c.go = this; components.Add(c); }
		internal void RemoveComponent(Component c) => components.Remove(c);

		public Component GetComponent(Type t) => components.FirstOrDefault(c => !c.destroyed && t.IsInstanceOfType(c));
		public T GetComponent<T>() { object c = GetComponent(typeof(T)); return c == null ? default : (T)c; }
		public Component GetComponent(string typeName) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == typeName);
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject g, bool inactive, List<T> list)
		{
			if (!inactive && !g.activeInHierarchy) return;
			list.AddRange(g.GetComponents<T>());
			foreach (Transform c in g.transform.children.ToArray()) Collect(c.gameObject, inactive, list);
		}
		/// <summary>
		/// This stub searches parents whether or not they are active, unlike Unity, whose overload
		/// without includeInactive returns only components on active objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = _transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToArray())
					received |= Runtime.Send(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		/// <summary>
		/// This stub ignores options and logs no error when nothing receives the message, unlike
		/// Unity, which logs one under RequireReceiver.
		/// </summary>
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			foreach (Transform c in _transform.children.ToArray()) c.gameObject.BroadcastMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				bool rooted = name.StartsWith("/");
				string[] parts = name.TrimStart('/').Split('/');
				foreach (GameObject g in Runtime.SceneObjects())
				{
					if (g.name != parts[0] || !g.activeInHierarchy || (rooted && g.transform.parent != null)) continue;
					Transform t = parts.Length == 1 ? g.transform : g.transform.Find(string.Join("/", parts.Skip(1)));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Runtime.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		/// <summary>
		/// Here and in the next method, a tag that is not defined gives null or an empty array in
		/// this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Runtime.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Runtime.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
	}
}
