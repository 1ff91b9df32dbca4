// Stand-in for UnityEngine.SceneManagement: scenes are built by builders the host registers per
// scene name (scene files are engine assets and are not part of the project).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
	/// <summary>The engine's data for one loaded scene.</summary>
	internal sealed class SceneData
	{
		static int s_NextHandle;
		internal readonly int Handle = ++s_NextHandle;
		internal string Name;
		internal bool Loaded = true;
		internal bool Building;
		internal readonly List<GameObject> Roots = new List<GameObject>();
		internal SceneManagement.Scene Scene { get { return new SceneManagement.Scene(this); } }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	/// <summary>Handle of a scene.</summary>
	public struct Scene
	{
		readonly SceneData m_Data;
		internal Scene(SceneData data) { m_Data = data; }
		internal SceneData Data { get { return m_Data; } }
		public string name { get { return m_Data?.Name.Substring(m_Data.Name.LastIndexOf('/') + 1); } }
		public bool isLoaded { get { return m_Data != null && m_Data.Loaded; } }
		public int handle { get { return m_Data?.Handle ?? 0; } }
		public string path { get { return m_Data == null ? null : "Assets/" + m_Data.Name + ".unity"; } }
		public bool IsValid() { return m_Data != null; }
		/// <summary>
		/// An invalid scene gives an empty array in this stub, unlike Unity, which throws an
		/// ArgumentException when the scene is not valid or not loaded.
		/// </summary>
		public GameObject[] GetRootGameObjects() { return m_Data == null ? new GameObject[0] : m_Data.Roots.ToArray(); }
		public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
		public override bool Equals(object o) { return o is Scene s && s == this; }
		public override int GetHashCode() { return handle; }
	}

	/// <summary>Loads scenes through the builders registered for their names.</summary>
	public static class SceneManager
	{
		static readonly List<SceneData> s_Scenes = new List<SceneData>();
		static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
		static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
		static readonly List<Action> s_PendingUnloads = new List<Action>();
		static SceneData s_Active;
		internal static readonly SceneData DontDestroyScene = new SceneData { Name = "DontDestroyOnLoad" };

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;

		class PendingLoad { public string Name; public LoadSceneMode Mode; public AsyncOperation Op; public bool Done; public int FramesWaited; }

		/// <summary>Registers the code that builds a scene's objects (what the scene file holds in the engine).</summary>
		internal static void RegisterBuilder(string name, Action build) { s_Builders[name] = build; }

		internal static SceneData GetActiveSceneData()
		{
			if (s_Active == null || !s_Active.Loaded)
			{
				s_Active = s_Scenes.FirstOrDefault(s => s.Loaded) ?? CreateSceneData("Untitled");
			}
			return s_Active;
		}

		static SceneData CreateSceneData(string name)
		{
			var data = new SceneData { Name = name };
			s_Scenes.Add(data);
			return data;
		}

		internal static IEnumerable<GameObject> AllLoadedObjects()
		{
			var result = new List<GameObject>();
			foreach (var s in s_Scenes.Where(s => s.Loaded).Concat(new[] { DontDestroyScene }))
			{
				foreach (var root in s.Roots.ToArray()) Collect(root.transform, result);
			}
			return result;
		}
		static void Collect(Transform t, List<GameObject> result)
		{
			result.Add(t.gameObject);
			foreach (Transform c in t.Children()) Collect(c, result);
		}

		public static int sceneCount { get { return s_Scenes.Count(s => s.Loaded); } }
		public static Scene GetActiveScene() { return GetActiveSceneData().Scene; }
		public static Scene GetSceneAt(int index) { return s_Scenes.Where(s => s.Loaded).ElementAt(index).Scene; }
		public static Scene GetSceneByName(string name)
		{
			var d = s_Scenes.FirstOrDefault(s => s.Loaded && (s.Name == name || s.Name.EndsWith("/" + name)));
			return d == null ? default(Scene) : d.Scene;
		}

		/// <summary>
		/// Any name is accepted in this stub, even one a loaded scene already has, unlike Unity,
		/// which throws an ArgumentException for a name already in use.
		/// </summary>
		public static Scene CreateScene(string sceneName)
		{
			var data = CreateSceneData(sceneName);
			return data.Scene;
		}

		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			if (go.transform.parent != null) throw new ArgumentException("Gameobject is not a root in a scene");
			go.AttachToScene(scene.Data);
			go.ActivationChanged();
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(sceneName, mode).Op; }

		static PendingLoad Queue(string name, LoadSceneMode mode)
		{
			var p = new PendingLoad { Name = name, Mode = mode, Op = new AsyncOperation() };
			p.Op.m_IsDone = () => p.Done;
			p.Op.m_Progress = () => p.Done ? 1f : Math.Min(0.9f, p.FramesWaited * 0.45f);
			if (!s_Builders.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return p;
			}
			s_Pending.Add(p);
			return p;
		}

		/// <summary>Called at the start of each frame: loads the scenes whose loads were asked for and may activate.</summary>
		internal static void ProcessPending()
		{
			var unloads = s_PendingUnloads.ToArray();
			s_PendingUnloads.Clear();
			foreach (var unload in unloads) unload();
			foreach (var p in s_Pending.ToArray())
			{
				p.FramesWaited++;
				if (p.FramesWaited < 2 || !p.Op.allowSceneActivation) continue;
				s_Pending.Remove(p);
				LoadSceneNow(p.Name, p.Mode);
				p.Done = true;
				p.Op.RaiseCompleted();
			}
		}

		internal static void LoadSceneNow(string name, LoadSceneMode mode)
		{
			Action build;
			if (!s_Builders.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (mode == LoadSceneMode.Single)
			{
				foreach (var s in s_Scenes.Where(s => s.Loaded).ToArray()) Unload(s);
			}
			var data = CreateSceneData(name);
			var previous = s_Active;
			s_Active = data;
			data.Building = true;
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
			data.Building = false;
			if (mode == LoadSceneMode.Additive && previous != null && previous.Loaded) s_Active = previous;
			foreach (var root in data.Roots.ToArray()) root.ActivationChanged();
			sceneLoaded?.Invoke(data.Scene, mode);
		}

		static void Unload(SceneData s)
		{
			foreach (var root in s.Roots.ToArray()) root.DestroyNow();
			s.Loaded = false;
			s_Scenes.Remove(s);
			sceneUnloaded?.Invoke(s.Scene);
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
		/// <summary>
		/// This stub queues the unload of any loaded scene, even the last one, and the operation
		/// finishes at the next ProcessPending; Unity refuses to unload the last loaded scene and
		/// returns null for it.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			var data = scene.Data;
			bool done = false;
			var op = new AsyncOperation { m_IsDone = () => done };
			if (data != null) s_PendingUnloads.Add(() => { if (data.Loaded) Unload(data); done = true; });
			return op;
		}
	}
}
