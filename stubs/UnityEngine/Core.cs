// Stand-in for the engine's runtime services: Debug (to standard output), Application, SystemInfo,
// Screen, Resources (a registry the host fills plus text files on disk), PlayerPrefs (kept in a
// file), JsonUtility and the serialisation attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	/// <summary>Writes the engine's log to standard output.</summary>
	public static class Debug
	{
		static readonly object s_Lock = new object();
		public static bool isDebugBuild { get; internal set; }

		/// <summary>Every line logged, with its type (the host and tests listen here).</summary>
		internal static event Action<LogType, string> OnLog;

		static void Write(LogType type, string text)
		{
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[Warning] " : type == LogType.Exception ? "[Exception] " : "[Error] ";
			lock (s_Lock)
			{
				Console.Out.WriteLine(prefix + text);
				Console.Out.Flush();
			}
			OnLog?.Invoke(type, text);
		}

		public static void Log(object message) { Write(LogType.Log, Str(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { LogFormat(format, args); }
		public static void LogWarning(object message) { Write(LogType.Warning, Str(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarningFormat(format, args); }
		public static void LogError(object message) { Write(LogType.Error, Str(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { LogErrorFormat(format, args); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.ToString()); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void LogAssertion(object message) { Write(LogType.Assert, Str(message)); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Str(message)); }
		/// <summary>
		/// Does nothing in this stub, unlike Unity, which pauses the editor.
		/// </summary>
		public static void Break() { }
		/// <summary>
		/// These draw nothing in this stub, unlike Unity, which draws the lines in the editor's
		/// Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		static string Str(object o) { return o == null ? "Null" : o.ToString(); }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	/// <summary>The running application: platform, paths, version.</summary>
	public static class Application
	{
		static string s_DataRoot;
		internal static string DataRoot
		{
			get
			{
				if (s_DataRoot == null)
				{
					DataRoot = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), "run", "data");
				}
				return s_DataRoot;
			}
			set { s_DataRoot = Path.GetFullPath(value); Directory.CreateDirectory(s_DataRoot); }
		}

		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
		/// <summary>
		/// Folders under DataRoot in this stub, each created when read, not the platform's app data
		/// and cache locations that Unity reports.
		/// </summary>
		public static string persistentDataPath { get { return DirOf("persistent"); } }
		public static string temporaryCachePath { get { return DirOf("cache"); } }
		static string DirOf(string name) { string p = Path.Combine(DataRoot, name); Directory.CreateDirectory(p); return p; }
		public static string version { get; internal set; } = "1.0";
		public static string identifier { get; internal set; } = "com.example.game";
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		internal static event Action<string> OnOpenURL;
		internal static event Action OnQuit;

		public static void OpenURL(string url)
		{
			// Only logs the URL and raises OnOpenURL in this stub, unlike Unity, which opens the
			// URL in the system's browser.
			Debug.Log("[Application] OpenURL: " + url);
			OnOpenURL?.Invoke(url);
		}
		public static void Quit()
		{
			// Only logs and raises OnQuit in this stub, unlike Unity, which ends the player.
			Debug.Log("[Application] Quit");
			OnQuit?.Invoke();
		}
	}

	/// <summary>Facts about the device the host runs on.</summary>
	public static class SystemInfo
	{
		/// <summary>
		/// A fixed name in this stub; Unity reports the device's model.
		/// </summary>
		public static string deviceModel { get { return "Host stand-in device"; } }
		/// <summary>
		/// A random id that is written to device.id on first read and reused after that, unlike
		/// Unity, which derives the id from the device.
		/// </summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.DataRoot, "device.id");
				if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		/// <summary>
		/// Both read 0 in this stub, unlike Unity, which reports the hardware's values.
		/// </summary>
		public static int graphicsMemorySize { get { return 0; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int processorFrequency { get { return 0; } }
		public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
	}

	/// <summary>The display: a fixed portrait phone screen.</summary>
	public static class Screen
	{
		/// <summary>
		/// The host sets the size in this stub rather than the display, and currentResolution
		/// always reports 60 Hz, unlike Unity, which reads the real screen.
		/// </summary>
		public static int width { get; internal set; } = 1080;
		public static int height { get; internal set; } = 1920;
		public static int sleepTimeout { get; set; }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>Text or bytes loaded as an asset.</summary>
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}

	/// <summary>Loads assets by path: from the registry the host fills, else from files under the Resources folder.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
		internal static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static void Register(string path, Object asset) { s_Assets[path] = asset; }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			Object asset;
			if (s_Assets.TryGetValue(path, out asset) && type.IsInstanceOfType(asset)) return asset;
			// The disk fallback in this stub reads the file again on every call and returns a new
			// TextAsset each time. If several files share the base name, it takes whichever one
			// the directory lists first. Unity returns the asset it has already loaded.
			if (type.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path))))
			{
				string baseName = Path.GetFileName(path);
				string file = Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)))
					.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == baseName);
				if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = baseName };
			}
			return null;
		}
		public static T[] LoadAll<T>(string path) where T : Object
		{
			// Searches only the registry in this stub, matching any key that starts with the path,
			// so files on disk are never found here, even though Load finds them.
			return s_Assets.Where(kv => kv.Key.StartsWith(path)).Select(kv => kv.Value).OfType<T>().ToArray();
		}
		/// <summary>
		/// Does nothing in this stub, unlike Unity, which frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object asset) { }
	}

	/// <summary>Player preferences, written through to a file so they survive a restart.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string FilePath { get { return Path.Combine(Application.DataRoot, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = File.Exists(FilePath)
						? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
						: new Dictionary<string, object>();
				}
				return s_Values;
			}
		}
		/// <summary>
		/// Writes the whole file on every set in this stub, unlike Unity, which keeps changes in
		/// memory until Save or quit.
		/// </summary>
		static void Set(string key, object value) { lock (typeof(PlayerPrefs)) { Values[key] = value; Save(); } }
		static object Get(string key) { lock (typeof(PlayerPrefs)) { object v; return Values.TryGetValue(key, out v) ? v : null; } }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		/// <summary>
		/// In this stub a value of another type is converted: a stored float becomes an int, and a
		/// non-numeric string throws. Unity returns the default value when the stored type does not
		/// match.
		/// </summary>
		public static int GetInt(string key, int defaultValue) { var v = Get(key); return v == null ? defaultValue : Convert.ToInt32(v); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { var v = Get(key); return v == null ? defaultValue : Convert.ToSingle(v); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { var v = Get(key); return v == null ? defaultValue : Convert.ToString(v); }
		public static bool HasKey(string key) { return Get(key) != null; }
		public static void Save()
		{
			lock (typeof(PlayerPrefs)) File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
		}
	}

	/// <summary>JSON of an object's serialised fields (public ones and [SerializeField] ones).</summary>
	public static class JsonUtility
	{
		sealed class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var list = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				{
					list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
				}
				return list;
			}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}
			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				var c = base.CreateObjectContract(objectType);
				if (!objectType.IsValueType) c.DefaultCreator = () => Activator.CreateInstance(objectType, true);
				return c;
			}
		}

		/// <summary>
		/// Json.NET does the work in this stub, so dictionaries are written and read, which Unity's
		/// JsonUtility does not serialise.
		/// </summary>
		static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldResolver(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			Culture = System.Globalization.CultureInfo.InvariantCulture,
		};

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			return JsonConvert.DeserializeObject(json, type, s_Settings);
		}
		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }

	/// <summary>Components a script needs; AddComponent adds them first.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	/// <summary>
	/// Base of the serialisable events: the persistent calls a scene file holds (a target object and
	/// a method name, remapped like any reference when the object is cloned), then the listeners
	/// added at run time.
	/// </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[Serializable]
		class PersistentCall
		{
			public Object m_Target;
			public string m_MethodName;
			public object m_Argument;
		}

		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		internal readonly List<Delegate> m_Listeners = new List<Delegate>();
		protected void Add(Delegate d) { if (d != null) m_Listeners.Add(d); }
		protected void Remove(Delegate d) { m_Listeners.Remove(d); }
		public void RemoveAllListeners() { m_Listeners.Clear(); }

		/// <summary>A call set in the editor: the target's method by name (private ones too), with the event's argument if it takes one,
		/// or with the argument stored in the call (an int, a string, an object ...) when one is given.</summary>
		internal void AddPersistentListener(Object target, string methodName, object argument = null)
		{
			m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_Argument = argument });
		}

		protected void Fire(params object[] args)
		{
			foreach (var call in m_PersistentCalls.ToArray())
			{
				if (Object.IsNull(call.m_Target)) continue;
				object[] callArgs = call.m_Argument != null ? new[] { call.m_Argument } : args;
				var method = call.m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(m => m.Name == call.m_MethodName && m.GetParameters().Length <= callArgs.Length
						&& (call.m_Argument == null || m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(call.m_Argument)))
					.OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
				if (method == null) throw new MissingMethodException(call.m_Target.GetType().Name, call.m_MethodName);
				try { method.Invoke(call.m_Target, callArgs.Take(method.GetParameters().Length).ToArray()); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			}
			foreach (var d in m_Listeners.ToArray())
			{
				try { d.DynamicInvoke(args); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { Fire(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { Fire(arg0); }
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
		public void Invoke(T0 arg0, T1 arg1) { Fire(arg0, arg1); }
	}
}
