// Stand-in of the Unity engine's object model: Object (with the engine's null rule), GameObject,
// Component, Behaviour, MonoBehaviour and Transform. Written from what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_Destroyed;
		internal bool m_DestroyQueued;

		internal virtual bool IsAlive { get { return !m_Destroyed; } }

		public virtual string name { get; set; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || !o.IsAlive; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && IsNull(this)); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Uses the short type name, giving "Player (GameObject)"; Unity shows the namespaced name,
		/// "Player (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }

		/// <summary>A game object (the scripts destroy no other kind) goes at the end of the current frame.</summary>
		public static void Destroy(Object obj) { FrameLoop.QueueDestroy(obj); }
		public static void DestroyImmediate(Object obj) { FrameLoop.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_KeepOnLoad = true;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_KeepOnLoad, m_IsAsset;
		/// <summary>
		/// Any string is accepted as a tag here; in Unity, setting a tag that is not defined in the
		/// project throws.
		/// </summary>
		public string tag = "Untagged";
		readonly Transform m_Transform;

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			FrameLoop.Register(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_IsAsset) return false;
				return !m_Destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			if (!value) { if (was) FrameLoop.Deactivate(this); m_ActiveSelf = false; }
			else { m_ActiveSelf = true; if (activeInHierarchy) FrameLoop.Activate(this); }
		}

		public T AddComponent<T>() where T : Component
		{
			T c = (T)Activator.CreateInstance(typeof(T), true);
			Attach(c);
			if (activeInHierarchy) FrameLoop.Wake(c);
			return c;
		}
		internal void Attach(Component c) { c.m_GameObject = this; m_Components.Add(c); }

		public T GetComponent<T>() { foreach (Component c in m_Components) if (c is T t && c.IsAlive) return t; return default(T); }
		public T[] GetComponents<T>() { var r = new List<T>(); foreach (Component c in m_Components) if (c is T t && c.IsAlive) r.Add(t); return r.ToArray(); }
		public T GetComponentInChildren<T>() { T[] a = GetComponentsInChildren<T>(false); return a.Length > 0 ? a[0] : default(T); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var r = new List<T>();
			Collect(m_Transform, r, includeInactive);
			return r.ToArray();
		}
		static void Collect<T>(Transform t, List<T> r, bool includeInactive)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.m_GameObject.m_Components) if (c is T x && c.IsAlive) r.Add(x);
			foreach (Transform ch in t.m_Children.ToArray()) Collect(ch, r, includeInactive);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool got = false;
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour mb && c.IsAlive) got |= FrameLoop.Call(mb, methodName, value, true);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			// The options argument is ignored, so nothing is logged when no script receives the
			// message; Unity logs an error for RequireReceiver.
			foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>(false)) FrameLoop.Call(mb, methodName, null, true);
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal override bool IsAlive { get { return !m_Destroyed && !ReferenceEquals(m_GameObject, null) && !m_GameObject.m_Destroyed; } }

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject?.transform; } }
		public override string name { get { return m_GameObject?.name; } set { if (m_GameObject != null) m_GameObject.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour mb && IsAlive && m_GameObject.activeInHierarchy && mb.m_Awoken)
					FrameLoop.Call(mb, value ? "OnEnable" : "OnDisable", null, false);
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && IsAlive && m_GameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started;

		public Coroutine StartCoroutine(IEnumerator routine) { return FrameLoop.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return FrameLoop.StartCoroutine(this, methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) { return FrameLoop.StartCoroutine(this, methodName, value); }
		public void StopCoroutine(string methodName) { FrameLoop.StopCoroutines(this, c => c.m_Name == methodName); }
		public void StopCoroutine(IEnumerator routine) { FrameLoop.StopCoroutines(this, c => c.m_Routine == routine); }

		public void Invoke(string methodName, float time) { FrameLoop.AddInvoke(this, methodName, time); }
		public void CancelInvoke(string methodName) { FrameLoop.CancelInvokes(this, methodName); }
	}

	public class Transform : Component
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool isActive = gameObject.activeInHierarchy;
			if (wasActive && !isActive) FrameLoop.Deactivate(gameObject);
			else if (!wasActive && isActive) FrameLoop.Activate(gameObject);
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }

		public Vector3 lossyScale
		{
			get { Vector3 s = localScale; for (Transform p = m_Parent; p != null; p = p.m_Parent) s = Vector3.Scale(s, p.localScale); return s; }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
	}

	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

	/// <summary>Instantiate: a copy of the object tree; each component's serialized fields (public or
	/// [SerializeField]) holding values, objects or arrays or lists of them are copied, and references into the
	/// copied tree point at the copies.</summary>
	static class Cloner
	{
		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Only game objects and components can be copied here; Unity can also instantiate
			// other objects, such as a Mesh.
			if (src == null) throw new ArgumentException("Instantiate: the object to copy is null or not a scene object");
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject copy = CloneTree(src, null, map, pairs);
			copy.name = src.name + "(Clone)";
			if (pos.HasValue) { copy.transform.localPosition = pos.Value; copy.transform.localRotation = rot.Value; }
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			if (copy.activeInHierarchy) FrameLoop.Activate(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name) { tag = src.tag };
			go.m_ActiveSelf = src.m_ActiveSelf;
			Transform t = go.transform, st = src.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			map[src] = go; map[st] = t;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || !c.IsAlive) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform ch in st.m_Children) CloneTree(ch.gameObject, t, map, pairs);
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour b) ((Behaviour)dst).m_Enabled = b.m_Enabled;
			for (Type t = src.GetType(); t != null && !IsCore(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					if (!Copyable(f.FieldType)) continue;
					f.SetValue(dst, Copy(f.GetValue(src), map));
				}
		}

		static bool IsCore(Type t) { return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform); }

		static bool Copyable(Type t)
		{
			if (t.IsArray) return Copyable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
			// Fields of other reference types, such as plain classes, keep whatever the new
			// instance's constructor gave them; Unity also copies fields of [Serializable]
			// classes.
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType;
		}

		static object Copy(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			if (v is IList l && !(v is Array))
			{
				var list = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in l) list.Add(Copy(x, map));
				return list;
			}
			Array a = (Array)v;
			Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
			for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map), i);
			return r;
		}
	}
}
