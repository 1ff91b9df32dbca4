// Stand-in for the engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject): written from the game's calls, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	/// <summary>Base of every engine object; compares equal to null once destroyed.</summary>
	public class Object
	{
		static int s_NextId;
		internal readonly int m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextId);
		internal bool m_Destroyed;
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }
		public override int GetHashCode() { return m_InstanceID; }

		internal static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, null, null); }
		/// <summary>
		/// worldPositionStays is ignored: the clone is always parented with its local position,
		/// rotation and scale kept. In Unity, passing true keeps the original's world position
		/// under the new parent instead.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, position, rotation); }
		public static Object Instantiate(Object original) { return Clone(original, null, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, position, rotation); }

		static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				var copy = (Object)ObjectCloner.NewInstance(original.GetType());
				ObjectCloner.CopySerialized(original, copy, new Dictionary<object, object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>();
			GameObject clone = ObjectCloner.CloneTree(source, map);
			clone.name = source.name + "(Clone)";
			if (parent != null) clone.transform.SetParent(parent, false);
			else clone.AttachToScene(SceneManager.GetActiveSceneData());
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			clone.ActivationChanged();
			return original is GameObject ? clone : (Object)map[original];
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineLoop.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }
		/// <summary>
		/// allowDestroyingAssets is ignored, so this stub destroys any object at once. Unity
		/// refuses to destroy an asset and logs an error unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

		internal virtual void DestroyNow() { m_Destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			go.transform.root.gameObject.AttachToScene(SceneManager.DontDestroyScene);
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var go in SceneManager.AllLoadedObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) list.Add(go);
				foreach (var c in go.m_Components)
				{
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
				}
			}
			return list.ToArray();
		}
	}

	/// <summary>Copies objects the way the engine's serialiser does: serialised fields only, with references inside the copied tree remapped.</summary>
	internal static class ObjectCloner
	{
		internal static object NewInstance(Type type)
		{
			return Activator.CreateInstance(type, true);
		}

		internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneNode(src, null, map, pairs);
			foreach (var p in pairs)
			{
				CopySerialized(p.Key, p.Value, map);
			}
			return root;
		}

		static GameObject CloneNode(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name, src.transform is RectTransform, true);
			go.m_SelfActive = src.m_SelfActive;
			go.layer = src.layer;
			go.tag = src.tag;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.CopyLocal(src.transform);
			if (parent != null) go.transform.SetParentRaw(parent);
			pairs.Add(new KeyValuePair<Component, Component>(src.transform, go.transform));
			foreach (var c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var copy = (Component)NewInstance(c.GetType());
				go.AttachComponent(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.transform.Children())
			{
				CloneNode(child.gameObject, go.transform, map, pairs);
			}
			return go;
		}

		internal static void CopySerialized(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				if (t.Assembly == typeof(Object).Assembly && (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform))) continue;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f, src)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		static bool IsSerialized(FieldInfo f, object owner)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			bool inEngine = owner.GetType().Assembly == typeof(Object).Assembly;
			return f.IsPublic || inEngine || f.IsDefined(typeof(SerializeField), true);
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			if (value is Object uo)
			{
				object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || t.IsPointer || value is Delegate || value is Type) return value;
			if (value is Array arr)
			{
				var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && t.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (var item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			if (!t.IsValueType && !t.IsSerializable) return value;
			if (value is IDictionary || value is IEnumerator) return value;
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return value;
			object dst = t.IsValueType ? Activator.CreateInstance(t) : NewInstance(t);
			for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
			{
				// The base classes' private fields too (a UnityEvent's persistent calls); readonly and [NonSerialized] ones are not serialised.
				foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) continue;
					f.SetValue(dst, CopyValue(f.GetValue(value), map));
				}
			}
			return dst;
		}
	}

	/// <summary>An entity in a scene: a name, an active flag, a layer, a tag and its components.</summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_SelfActive = true;
		internal SceneData m_Scene;
		internal bool m_ActiveInHierarchyCache;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false, false) { }
		public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)), false)
		{
			foreach (var t in components)
			{
				if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
			}
		}
		internal GameObject(string name, bool rect, bool detached)
		{
			this.name = name;
			m_Transform = rect ? new RectTransform() : new Transform();
			AttachComponent(m_Transform);
			if (!detached) AttachToScene(EngineLoop.s_CreatingPrefab ? null : SceneManager.GetActiveSceneData());
			m_ActiveInHierarchyCache = activeInHierarchy;
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is accepted here. Unity only allows layers 0 to 31 and logs an error when the
		/// value is outside that range.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is stored as the tag. Unity throws when the tag is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return m_SelfActive; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!m_SelfActive) return false;
				var p = transform.parent;
				return p != null ? p.gameObject.activeInHierarchy : m_Scene != null && !m_Scene.Building;
			}
		}
		public Scene scene { get { var r = transform.root.gameObject.m_Scene; return r == null ? default(Scene) : r.Scene; } }

		/// <summary>
		/// This stub only compares strings, so an undefined tag simply gives false. Unity logs an
		/// error for a tag that is not defined.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		internal void AttachToScene(SceneData scene)
		{
			if (m_Scene != null) m_Scene.Roots.Remove(this);
			m_Scene = scene;
			if (scene != null && !scene.Roots.Contains(this)) scene.Roots.Add(this);
		}

		internal void AttachComponent(Component c)
		{
			c.m_GameObject = this;
			c.name = name;
			m_Components.Add(c);
		}

		public void SetActive(bool value)
		{
			if (m_SelfActive == value) return;
			m_SelfActive = value;
			ActivationChanged();
		}

		/// <summary>Sends Awake/OnEnable or OnDisable through the subtree whose active state changed.</summary>
		internal void ActivationChanged()
		{
			bool now = activeInHierarchy;
			if (now != m_ActiveInHierarchyCache)
			{
				m_ActiveInHierarchyCache = now;
				foreach (var c in m_Components.ToArray())
				{
					if (c is Behaviour b) b.HierarchyActiveChanged(now);
				}
			}
			foreach (Transform child in transform.Children().ToArray())
			{
				child.gameObject.ActivationChanged();
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>
		/// This stub does not check DisallowMultipleComponent, so a second instance of such a type
		/// is always added. Unity refuses the second one, logs an error and returns null.
		/// </summary>
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (rt == typeof(RectTransform) && !(m_Transform is RectTransform)) UseRectTransform();
					else if (rt != null && !rt.IsAbstract && !rt.IsInterface && GetComponent(rt) == null) AddComponent(rt);
				}
			}
			var c = (Component)ObjectCloner.NewInstance(type);
			AttachComponent(c);
			if (c is Behaviour b && activeInHierarchy) b.HierarchyActiveChanged(true);
			return c;
		}

		/// <summary>Swaps the plain Transform for a RectTransform, keeping its place, values and children.</summary>
		void UseRectTransform()
		{
			var old = m_Transform;
			var rect = new RectTransform();
			rect.m_GameObject = this;
			rect.CopyLocal(old);
			rect.SetParentRaw(old.parent);
			foreach (Transform child in old.Children().ToArray()) child.SetParentRaw(rect);
			old.SetParentRaw(null);
			m_Components[m_Components.IndexOf(old)] = rect;
			m_Transform = rect;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c)); }
		public Component GetComponent(string type) { return m_Components.FirstOrDefault(c => !c.m_Destroyed && c.GetType().Name == type); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
		public Component[] GetComponents(Type type) { return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(false)); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			Collect(this, type, includeInactive, list);
			return list.ToArray();
		}
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.GetComponents(type));
			foreach (Transform child in go.transform.Children()) Collect(child.gameObject, type, includeInactive, list);
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			for (var t = transform; t != null; t = t.parent)
			{
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
			}
			return list.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var c in m_Components.ToArray())
			{
				if (c is MonoBehaviour mb && !c.m_Destroyed) received |= Messages.Invoke(mb, methodName, value, true);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in transform.Children().ToArray()) child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// The options argument is ignored, and every object up the chain is messaged with
			// DontRequireReceiver. As a result no error is ever logged when nothing receives the
			// message, unlike Unity with RequireReceiver.
			for (var t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		public static GameObject Find(string name)
		{
			// Only the object's own name is matched. Unity's GameObject.Find also accepts a path
			// with '/' separators and walks the hierarchy along it.
			return SceneManager.AllLoadedObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject FindWithTag(string tag)
		{
			// A tag that is not defined simply finds nothing here. Unity throws for an undefined
			// tag.
			return SceneManager.AllLoadedObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return SceneManager.AllLoadedObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			foreach (Transform child in transform.Children().ToArray()) child.gameObject.DestroyNow();
			bool wasActive = activeInHierarchy;
			foreach (var c in m_Components.ToArray())
			{
				if (c is Behaviour b && wasActive) b.HierarchyActiveChanged(false);
			}
			foreach (var c in m_Components.ToArray()) c.DestroyComponent();
			if (transform.parent != null) transform.SetParentRaw(null);
			AttachToScene(null);
			m_Destroyed = true;
		}
	}

	/// <summary>Base for everything attached to a GameObject.</summary>
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject?.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
		public bool CompareTag(string t) { return gameObject.tag == t; }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { gameObject.GetComponents(results); }
		public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { gameObject.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { gameObject.GetComponentsInChildren(includeInactive, results); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type type) { return gameObject.GetComponentInParent(type); }
		public T[] GetComponentsInParent<T>() { return gameObject.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return gameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { gameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, parameter, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessageUpwards(methodName, value, options); }

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			if (this is Transform) { gameObject.DestroyNow(); return; }
			if (this is Behaviour b && gameObject.activeInHierarchy) b.HierarchyActiveChanged(false);
			DestroyComponent();
		}

		internal virtual void DestroyComponent()
		{
			if (m_Destroyed) return;
			if (this is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
				mb.CancelInvoke();
				if (mb.m_Awoken) Messages.Invoke(mb, "OnDestroy", null, false);
			}
			m_Destroyed = true;
			m_GameObject.m_Components.Remove(this);
		}
	}

	/// <summary>A component that can be enabled and disabled.</summary>
	public class Behaviour : Component
	{
		bool m_Enabled = true;
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_OnEnableSent;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (m_GameObject != null && m_GameObject.activeInHierarchy) UpdateEnabledState();
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && !m_Destroyed; } }

		internal void HierarchyActiveChanged(bool active)
		{
			if (active && !m_Awoken)
			{
				m_Awoken = true;
				EngineLoop.Register(this);
				Messages.Invoke(this, "Awake", null, false);
			}
			UpdateEnabledState();
		}

		void UpdateEnabledState()
		{
			bool on = isActiveAndEnabled;
			if (on == m_OnEnableSent) return;
			m_OnEnableSent = on;
			if (!on && this is MonoBehaviour mb) mb.StopAllCoroutinesOnDeactivate();
			Messages.Invoke(this, on ? "OnEnable" : "OnDisable", null, false);
		}
	}

	/// <summary>Base of the game's scripts: receives the player loop's messages and runs coroutines.</summary>
	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new ArgumentNullException(nameof(routine));
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			m_Coroutines.Add(co);
			co.Step();
			return co;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var co in m_Coroutines.ToArray()) if (co.m_Root == routine) co.Stop();
		}
		public void StopAllCoroutines() { foreach (var co in m_Coroutines.ToArray()) co.Stop(); }
		internal void StopAllCoroutinesOnDeactivate() { if (!gameObject.activeInHierarchy || m_Destroyed) StopAllCoroutines(); }

		public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
		public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }
		public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
		public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }

		public static void print(object message) { Debug.Log(message); }
	}

	/// <summary>A data asset that lives outside scenes.</summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)ObjectCloner.NewInstance(type);
			Messages.Invoke(so, "Awake", null, false);
			Messages.Invoke(so, "OnEnable", null, false);
			return so;
		}
		public static ScriptableObject CreateInstance(string className)
		{
			var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
			return type == null ? null : CreateInstance(type);
		}
	}

	/// <summary>Finds and calls the engine messages (Awake, Update, ...) by name, private ones too.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, bool), MethodInfo> s_Cache = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, bool withArg)
		{
			var key = (type, name, withArg);
			lock (s_Cache)
			{
				MethodInfo m;
				if (s_Cache.TryGetValue(key, out m)) return m;
				for (Type t = type; t != null && m == null; t = t.BaseType)
				{
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(mi => mi.Name == name && !mi.IsGenericMethod && (withArg ? mi.GetParameters().Length == 1 : mi.GetParameters().Length == 0))
						.FirstOrDefault();
					if (m == null && withArg)
					{
						m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
							.FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == 0);
					}
				}
				s_Cache[key] = m;
				return m;
			}
		}


		/// <summary>Calls the method if the target has it; exceptions are logged as the engine does. IEnumerator results start as coroutines.</summary>
		internal static bool Invoke(object target, string name, object arg, bool withArg)
		{
			var m = Find(target.GetType(), name, withArg || arg != null);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
				{
					mb.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}
	}
}
