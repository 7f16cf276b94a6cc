// Stand-in of the Unity engine's player loop: the frame loop that tests and the start program drive
// (Awake/OnEnable/Start/Update messages, coroutines, Invoke, deferred Destroy, level loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_Name;
		internal bool m_Done;
		internal object m_Wait;
		internal float m_WaitUntil;
		internal int m_LastFrame = -1;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction { }

	public static partial class FrameLoop
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		class InvokeEntry { public MonoBehaviour mb; public string name; public float due; }
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
		static string s_PendingLevel; static int s_PendingIndex;
		static bool s_QuitSent;
		static string s_AutoDataPath;

		/// <summary>Simulated seconds per frame.</summary>
		const float FrameTime = 1f / 30f;
		/// <summary>Fires after a LoadLevel/LoadLevelAsync takes effect, with the level's name.</summary>
		public static event Action<string> LevelLoaded;
		/// <summary>Exceptions thrown by scripts during messages, coroutines and invokes (logged, as the engine does).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

		public static bool RunUntil(Func<bool> done, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				Step();
				Thread.Sleep(1);
			}
			return done();
		}

		public static void Step()
		{
			// Time moves a fixed 1/30 s per frame rather than by the real time that has passed, so
			// every wait is decided by a count of frames.
			Time.Advance(FrameTime);
			Input.BeginFrame();
			List<MonoBehaviour> live = LiveBehaviours();
			foreach (MonoBehaviour mb in live)
				if (!mb.m_Started && mb.isActiveAndEnabled) { mb.m_Started = true; Call(mb, "Start", null, false); }
			// Only Start and Update are called each frame. FixedUpdate, LateUpdate and OnGUI,
			// which Unity also calls, never run here.
			foreach (MonoBehaviour mb in live) if (mb.m_Started && mb.isActiveAndEnabled) Call(mb, "Update", null, false);
			RunInvokes();
			RunCoroutines();
			EndOfFrame();
			Input.EndFrame();
		}

		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray()) MarkDestroyed(go);
			s_Objects.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_DestroyQueue.Clear();
			s_PendingLevel = null; s_QuitSent = false;
			LevelLoaded = null; Exceptions.Clear();
			Time.ResetState(); Input.ResetState(); Application.ResetState(); Screen.ResetState(); GUIUtility.ResetState();
			ResetPlugIns();
			if (s_AutoDataPath != null) try { Directory.Delete(s_AutoDataPath, true); } catch (IOException) { }
			s_AutoDataPath = Path.Combine(Path.GetTempPath(), "engine-standin", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(s_AutoDataPath);
			Application.s_DataPath = s_AutoDataPath;
			PlayerPrefs.Load();
		}

		/// <summary>Makes go an asset (a prefab): out of the scene (no messages, not found, kept across level
		/// loads) while keeping its own active flag, so Instantiate and NGUITools.AddChild make live copies.</summary>
		public static GameObject Prefab(GameObject go)
		{
			if (go.activeInHierarchy) Deactivate(go);
			go.m_IsAsset = true;
			return go;
		}

		/// <summary>Sends OnApplicationPause(paused) to every live script, as the engine does when the app is sent away or back.</summary>
		public static void Pause(bool paused) { foreach (MonoBehaviour mb in LiveBehaviours()) Call(mb, "OnApplicationPause", paused, true); }

		// ---- objects ----
		internal static void Register(GameObject go) { s_Objects.Add(go); }
		internal static IEnumerable<GameObject> AllObjects() { return s_Objects.ToArray(); }

		static List<MonoBehaviour> LiveBehaviours()
		{
			var r = new List<MonoBehaviour>();
			foreach (GameObject go in s_Objects.ToArray())
				if (go.activeInHierarchy) foreach (Component c in go.m_Components) if (c is MonoBehaviour mb && mb.m_Awoken) r.Add(mb);
			return r;
		}

		internal static void Wake(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.m_Awoken) return;
			mb.m_Awoken = true;
			Call(mb, "Awake", null, false);
			if (mb.isActiveAndEnabled) Call(mb, "OnEnable", null, false);
		}

		static void Subtree(Transform t, List<GameObject> r) { r.Add(t.gameObject); foreach (Transform c in t.m_Children.ToArray()) Subtree(c, r); }

		internal static void Activate(GameObject go)
		{
			var all = new List<GameObject>(); Subtree(go.transform, all);
			foreach (GameObject g in all)
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.m_Components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || !c.IsAlive) continue;
					if (!mb.m_Awoken) Wake(mb);
					else if (mb.isActiveAndEnabled) Call(mb, "OnEnable", null, false);
				}
			}
		}

		/// <summary>Called before go leaves the active hierarchy: its scripts get OnDisable and lose their coroutines.</summary>
		internal static void Deactivate(GameObject go)
		{
			var all = new List<GameObject>(); Subtree(go.transform, all);
			foreach (GameObject g in all)
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.m_Components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || !mb.m_Awoken) continue;
					StopCoroutines(mb, x => true);
					if (mb.isActiveAndEnabled) Call(mb, "OnDisable", null, false);
				}
			}
		}

		internal static void QueueDestroy(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed || obj.m_DestroyQueued) return;
			obj.m_DestroyQueued = true;
			s_DestroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
			// Only a GameObject is torn down. A component given to Destroy stays attached and
			// live, whereas Unity removes it and sends it OnDisable and OnDestroy.
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				var all = new List<GameObject>(); Subtree(go.transform, all);
				foreach (GameObject g in all)
					foreach (Component c in g.m_Components.ToArray())
						if (c is MonoBehaviour mb && mb.m_Awoken) Call(mb, "OnDestroy", null, false);
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				foreach (GameObject g in all) MarkDestroyed(g);
			}
		}

		static void MarkDestroyed(GameObject g)
		{
			g.m_Destroyed = true;
			foreach (Component c in g.m_Components) c.m_Destroyed = true;
			s_Objects.Remove(g);
		}

		static void EndOfFrame()
		{
			while (s_DestroyQueue.Count > 0)
			{
				Object o = s_DestroyQueue[0]; s_DestroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			if (Application.s_QuitRequested && !s_QuitSent)
			{
				s_QuitSent = true;
				foreach (MonoBehaviour mb in LiveBehaviours()) Call(mb, "OnApplicationQuit", null, false);
				PlayerPrefs.Save();
			}
			if (s_PendingLevel != null)
			{
				string level = s_PendingLevel;
				s_PendingLevel = null;
				foreach (GameObject go in s_Objects.ToArray())
					if (go.transform.m_Parent == null && !go.m_KeepOnLoad && !go.m_IsAsset) DestroyNow(go);
				Application.s_LevelName = level; Application.s_LevelIndex = s_PendingIndex;
				// Scripts get no OnLevelWasLoaded message, which Unity sends after a level load;
				// only this event fires.
				LevelLoaded?.Invoke(level);
			}
		}

		internal static AsyncOperation LoadLevel(string name, int index)
		{
			if (name == null) name = index.ToString();
			s_PendingLevel = name; s_PendingIndex = index;
			return new AsyncOperation();
		}

		// ---- messages ----
		static MethodInfo Find(Type t, string name)
		{
			if (s_Methods.TryGetValue((t, name), out MethodInfo m)) return m;
			for (Type x = t; x != null && m == null; x = x.BaseType)
				foreach (MethodInfo mi in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) { m = mi; break; }
			s_Methods[(t, name)] = m;
			return m;
		}

		/// <summary>Calls a method by name (public or private, none or one argument); a method returning IEnumerator runs as a coroutine.</summary>
		internal static bool Call(MonoBehaviour mb, string name, object arg, bool withArg)
		{
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null) return false;
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { withArg ? arg : null };
			object result = Invoke(mb, m, args);
			if (result is IEnumerator e) StartCoroutine(mb, e, name);
			return true;
		}

		static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException ex) { Report(ex.InnerException); }
			catch (ArgumentException ex) { Report(ex); }
			return null;
		}

		static void Report(Exception ex)
		{
			Exceptions.Add(ex);
			Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, string name, object arg)
		{
			if (!CanRun(mb, name)) return null;
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null) { Debug.LogError("Coroutine '" + name + "' couldn't be started: no such method on " + mb.GetType().Name); return null; }
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
			object result = Invoke(mb, m, args);
			if (result is IEnumerator e) return StartCoroutine(mb, e, name);
			return new Coroutine { m_Owner = mb, m_Done = true, m_Name = name };
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (routine == null || !CanRun(mb, name)) return null;
			var c = new Coroutine { m_Owner = mb, m_Routine = routine, m_Name = name };
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		static bool CanRun(MonoBehaviour mb, string name)
		{
			if (mb.IsAlive && mb.gameObject.activeInHierarchy) return true;
			Debug.LogError("Coroutine " + name + " couldn't be started: " + mb.name + " is inactive or destroyed");
			return false;
		}

		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (c.m_Owner == (object)mb && match(c)) { c.m_Done = true; s_Coroutines.Remove(c); }
		}

		static void Advance(Coroutine c)
		{
			c.m_LastFrame = Time.frameCount;
			bool more;
			try { more = c.m_Routine.MoveNext(); }
			catch (Exception ex) { Report(ex); more = false; }
			if (!more) { c.m_Done = true; s_Coroutines.Remove(c); return; }
			object y = c.m_Routine.Current;
			if (y is WaitForSeconds w) c.m_WaitUntil = Time.time + w.m_Seconds;
			c.m_Wait = y;
		}

		static bool Ready(Coroutine c)
		{
			object y = c.m_Wait;
			if (y is WaitForSeconds) return Time.time >= c.m_WaitUntil;
			if (y is Coroutine inner) return inner.m_Done;
			if (y is WWW www) return www.isDone;
			// Any other yielded value, including an AsyncOperation from a level load, resumes the
			// coroutine on the next frame. Unity holds a coroutine that yields an AsyncOperation
			// until the operation is done.
			return true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done || c.m_LastFrame == Time.frameCount) continue;
				if (!c.m_Owner.IsAlive) { c.m_Done = true; s_Coroutines.Remove(c); continue; }
				if (Ready(c)) Advance(c);
			}
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour mb, string name, float delay)
		{
			s_Invokes.Add(new InvokeEntry { mb = mb, name = name, due = Time.time + delay });
		}

		internal static void CancelInvokes(MonoBehaviour mb, string name)
		{
			s_Invokes.RemoveAll(i => i.mb == mb && i.name == name);
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry i in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(i) || i.due > Time.time) continue;
				if (!i.mb.IsAlive) { s_Invokes.Remove(i); continue; }
				s_Invokes.Remove(i);
				Call(i.mb, i.name, null, false);
			}
		}
	}
}
