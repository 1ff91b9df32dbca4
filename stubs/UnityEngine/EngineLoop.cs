// Stand-in for the engine's player loop: boot, frames (Start, FixedUpdate, Update, coroutines,
// LateUpdate, OnGUI, end-of-frame destroys), pause/resume and quit. Driven by the host program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>The player loop that the host drives frame by frame.</summary>
	internal static class EngineLoop
	{
		internal static bool s_CreatingPrefab;
		static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
		static readonly List<(Object obj, float time)> s_PendingDestroy = new List<(Object, float)>();
		static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly List<Action> s_MainThreadQueue = new List<Action>();
		static float s_FixedAccumulator;
		internal static event Action OnLateTick;

		class Invocation { public MonoBehaviour Target; public string Method; public float Due; public float Repeat; }

		/// <summary>Runs the BeforeSceneLoad methods, loads the first scene, then runs the AfterSceneLoad ones.</summary>
		internal static void Boot(string firstScene)
		{
			var methods = RuntimeInitMethods();
			foreach (var m in methods.Where(m => m.Item2 == RuntimeInitializeLoadType.BeforeSceneLoad)) CallInit(m.Item1);
			if (firstScene != null) SceneManager.LoadSceneNow(firstScene, LoadSceneMode.Single);
			foreach (var m in methods.Where(m => m.Item2 == RuntimeInitializeLoadType.AfterSceneLoad)) CallInit(m.Item1);
		}

		static void CallInit(MethodInfo m)
		{
			try { m.Invoke(null, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		static List<Tuple<MethodInfo, RuntimeInitializeLoadType>> RuntimeInitMethods()
		{
			var entry = Assembly.GetEntryAssembly();
			var seen = new HashSet<string>();
			var queue = new Queue<Assembly>();
			if (entry != null) queue.Enqueue(entry);
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) queue.Enqueue(a);
			foreach (var dll in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
			{
				try { queue.Enqueue(Assembly.LoadFrom(dll)); } catch (Exception) { }
			}
			var result = new List<Tuple<MethodInfo, RuntimeInitializeLoadType>>();
			while (queue.Count > 0)
			{
				var a = queue.Dequeue();
				if (!seen.Add(a.FullName)) continue;
				foreach (var r in a.GetReferencedAssemblies())
				{
					if (seen.Contains(r.FullName)) continue;
					try { queue.Enqueue(Assembly.Load(r)); } catch (Exception) { }
				}
				if (a.GetReferencedAssemblies().All(r => r.Name != "UnityEngine")) continue;
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (var t in types)
				{
					foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
						if (attr != null) result.Add(Tuple.Create(m, attr.loadType));
					}
				}
			}
			return result;
		}

		internal static void Register(Behaviour b) { s_Behaviours.Add(b); }

		/// <summary>Queues work for the main thread (network callbacks arrive on other threads).</summary>
		internal static void Post(Action a) { lock (s_MainThreadQueue) s_MainThreadQueue.Add(a); }

		internal static void ScheduleDestroy(Object obj, float t) { s_PendingDestroy.Add((obj, Time.time + t)); }

		internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
		{
			s_Invokes.Add(new Invocation { Target = target, Method = method, Due = Time.time + delay, Repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			s_Invokes.RemoveAll(i => i.Target == (object)target && (method == null || i.Method == method));
		}
		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			return s_Invokes.Any(i => i.Target == (object)target && (method == null || i.Method == method));
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			return s_Behaviours.OfType<MonoBehaviour>().ToArray();
		}

		/// <summary>Runs one frame of dt seconds of game time.</summary>
		internal static void Frame(float dt)
		{
			Time.Advance(dt);
			Action[] posted;
			lock (s_MainThreadQueue) { posted = s_MainThreadQueue.ToArray(); s_MainThreadQueue.Clear(); }
			foreach (var a in posted) Guard(a);
			SceneManager.ProcessPending();

			var all = Live();
			foreach (var b in all)
			{
				if (!b.m_Started && b.isActiveAndEnabled) { b.m_Started = true; Messages.Invoke(b, "Start", null, false); }
			}
			s_FixedAccumulator += Time.deltaTime;
			while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
			{
				s_FixedAccumulator -= Time.fixedDeltaTime;
				foreach (var b in Live()) if (b.m_Started && b.isActiveAndEnabled) Messages.Invoke(b, "FixedUpdate", null, false);
				StepCoroutines(Coroutine.WaitKind.FixedUpdate);
			}
			foreach (var b in Live()) if (b.m_Started && b.isActiveAndEnabled) Messages.Invoke(b, "Update", null, false);
			RunInvokes();
			StepCoroutines(Coroutine.WaitKind.Frame);
			Guard(OnLateTick);
			foreach (var b in Live()) if (b.m_Started && b.isActiveAndEnabled) Messages.Invoke(b, "LateUpdate", null, false);
			GUILayout.BeginPass();
			foreach (var b in Live()) if (b.m_Started && b.isActiveAndEnabled) Messages.Invoke(b, "OnGUI", null, false);
			GUILayout.EndPass();
			StepCoroutines(Coroutine.WaitKind.EndOfFrame);
			RunDestroys();
		}

		static void Guard(Action a)
		{
			if (a == null) return;
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}

		static void RunInvokes()
		{
			foreach (var inv in s_Invokes.ToArray())
			{
				if (inv.Due > Time.time || !s_Invokes.Contains(inv)) continue;
				if (inv.Repeat > 0) inv.Due += inv.Repeat; else s_Invokes.Remove(inv);
				if (inv.Target == null) { s_Invokes.Remove(inv); continue; }
				if (inv.Target.isActiveAndEnabled || inv.Repeat <= 0) Messages.Invoke(inv.Target, inv.Method, null, false);
			}
		}

		static void StepCoroutines(Coroutine.WaitKind kind)
		{
			foreach (var mb in Live())
			{
				foreach (var co in mb.m_Coroutines.ToArray())
				{
					if (co.m_Kind == kind && !co.m_Done) co.Poll();
				}
			}
		}

		static void RunDestroys()
		{
			var due = s_PendingDestroy.Where(p => p.time <= Time.time).ToList();
			s_PendingDestroy.RemoveAll(p => p.time <= Time.time);
			foreach (var p in due) p.obj.DestroyNow();
		}

		/// <summary>Sends OnApplicationPause/OnApplicationFocus to every live script.</summary>
		internal static void SetPaused(bool paused)
		{
			foreach (var b in Live())
			{
				if (b.isActiveAndEnabled || b.m_Awoken) Messages.Invoke(b, "OnApplicationPause", paused, true);
			}
			foreach (var b in Live())
			{
				if (b.isActiveAndEnabled || b.m_Awoken) Messages.Invoke(b, "OnApplicationFocus", !paused, true);
			}
		}

		/// <summary>Sends OnApplicationQuit, then tears every scene down.</summary>
		internal static void Quit()
		{
			foreach (var b in Live()) Messages.Invoke(b, "OnApplicationQuit", null, false);
			foreach (var go in SceneManager.AllLoadedObjects().Where(g => g.transform.parent == null).ToArray()) go.DestroyNow();
		}

		/// <summary>Creates GameObjects that belong to no scene (prefabs and other assets) inside the callback.</summary>
		internal static T Prefab<T>(Func<T> build)
		{
			bool was = s_CreatingPrefab;
			s_CreatingPrefab = true;
			try { return build(); }
			finally { s_CreatingPrefab = was; }
		}
	}

	/// <summary>A running coroutine: a stack of enumerators and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal enum WaitKind { Frame, FixedUpdate, EndOfFrame }
		readonly MonoBehaviour m_Owner;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal readonly IEnumerator m_Root;
		internal WaitKind m_Kind;
		internal bool m_Done;
		object m_Wait;
		float m_WaitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Root = routine;
			m_Stack.Push(routine);
		}

		internal void Stop()
		{
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
		}

		internal void Poll()
		{
			if (m_Wait is WaitForSeconds && Time.time < m_WaitUntil) return;
			if (m_Wait is WaitForSecondsRealtime wr && Time.realtimeSinceStartup < wr.m_Until) return;
			if (m_Wait is Coroutine c && !c.m_Done) return;
			if (m_Wait is AsyncOperation op && !op.isDone) return;
			if (m_Wait is CustomYieldInstruction cy && cy.keepWaiting) return;
			Step();
		}

		/// <summary>Advances the top enumerator until it yields something to wait for.</summary>
		internal void Step()
		{
			while (!m_Done)
			{
				if (m_Stack.Count == 0) { Stop(); return; }
				IEnumerator top = m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (m_Done) return;
				if (!moved) { m_Stack.Pop(); continue; }
				object y = top.Current;
				m_Wait = y;
				m_Kind = y is WaitForFixedUpdate ? WaitKind.FixedUpdate : y is WaitForEndOfFrame ? WaitKind.EndOfFrame : WaitKind.Frame;
				if (y is IEnumerator nested) { m_Stack.Push(nested); m_Wait = null; continue; }
				if (y is WaitForSeconds ws) m_WaitUntil = Time.time + ws.m_Seconds;
				if (y is Coroutine co && co.m_Done) continue;
				return;
			}
		}
	}

	/// <summary>Base of the things a coroutine can yield.</summary>
	public class YieldInstruction { }

	/// <summary>Waits for seconds of scaled game time.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	/// <summary>Waits for seconds of real time.</summary>
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		internal readonly float m_Until;
		public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_Until; } }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>A yield that keeps the coroutine waiting while keepWaiting is true.</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	/// <summary>Waits until the predicate is true.</summary>
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	/// <summary>Waits while the predicate is true.</summary>
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	/// <summary>An operation that completes in the background (scene load, web request).</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal Func<bool> m_IsDone = () => true;
		internal Func<float> m_Progress;
		public event Action<AsyncOperation> completed;
		public bool isDone { get { return m_IsDone(); } }
		public float progress { get { return m_Progress != null ? m_Progress() : (isDone ? 1f : 0f); } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		internal void RaiseCompleted() { completed?.Invoke(this); }
	}

	/// <summary>The engine clock, advanced by the player loop.</summary>
	public static class Time
	{
		/// <summary>
		/// This clock starts when the static fields of Time are initialized, which can be later
		/// than program start. Unity's realtimeSinceStartup counts from the start of the game, so
		/// values read here can be smaller.
		/// </summary>
		static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
		public static float maximumDeltaTime { get; set; } = 0.3333333f;

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = Math.Min(dt, maximumDeltaTime) * timeScale;
			time += deltaTime;
			frameCount++;
		}
	}

	/// <summary>
	/// Only these two load types exist in this stub, and Boot calls methods for just these two.
	/// Unity's enum has further values for earlier stages of startup.
	/// </summary>
	public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1 }

	/// <summary>Marks a static method the player loop calls at boot.</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		public RuntimeInitializeLoadType loadType { get; private set; }
		public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
	}
}
