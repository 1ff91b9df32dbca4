// Stand-in for the engine's Java bridge (AndroidJavaClass/AndroidJavaObject): a plain Android
// device that answers the calls the code makes and logs what it was asked. No Java runs here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>A Java object on the stand-in device.</summary>
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string m_ClassName;
		internal readonly object m_Value;
		internal readonly Dictionary<string, object> m_Extras = new Dictionary<string, object>();

		internal AndroidJavaObject(string className, object value, bool _) { m_ClassName = className; m_Value = value; }

		public AndroidJavaObject(string className, params object[] args)
		{
			m_ClassName = className;
			if (className == "java.io.File")
			{
				m_Value = args.Length == 2 ? Path.Combine(PathOf(args[0]), args[1].ToString()) : args[0].ToString();
			}
			else if (className == "android.content.Intent" && args.Length == 2 && args[1] is AndroidJavaClass service)
			{
				m_Value = service.m_ClassName;
			}
			else
			{
				m_Value = args;
			}
		}

		static string PathOf(object o) { return o is AndroidJavaObject f ? (string)f.m_Value : o.ToString(); }
		internal static string DeviceRoot { get { return Path.Combine(Application.DataRoot, "android"); } }

		public T GetStatic<T>(string fieldName) { return (T)Device.GetStatic(m_ClassName, fieldName); }
		/// <summary>
		/// Always gives the type's default value in this stub and ignores the field name, unlike
		/// Unity, which reads the Java field.
		/// </summary>
		public T Get<T>(string fieldName) { return default(T); }
		public T Call<T>(string methodName, params object[] args) { return (T)Device.Call(this, methodName, args); }
		public void Call(string methodName, params object[] args) { Device.Call(this, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)Device.Call(this, methodName, args); }
		public void CallStatic(string methodName, params object[] args) { Device.Call(this, methodName, args); }
		/// <summary>
		/// Does nothing in this stub, unlike Unity, where Dispose releases the Java reference.
		/// </summary>
		public void Dispose() { }

		/// <summary>The stand-in device's answers.</summary>
		static class Device
		{
			internal static object GetStatic(string cls, string field)
			{
				switch (cls + "." + field)
				{
					case "com.unity3d.player.UnityPlayer.currentActivity": return new AndroidJavaObject("android.app.Activity", null, true);
					// A fixed API level in this stub, unlike Unity, which reports the running
					// device's SDK version.
					case "android.os.Build$VERSION.SDK_INT": return 28;
					case "libcore.io.Libcore.os": return new AndroidJavaObject("libcore.io.Os", null, true);
				}
				Debug.Log("[Android] no static " + cls + "." + field);
				return null;
			}

			internal static object Call(AndroidJavaObject self, string method, object[] args)
			{
				switch (self.m_ClassName + "." + method)
				{
					case "android.app.Activity.getNoBackupFilesDir": return File(Path.Combine(DeviceRoot, "no_backup"));
					case "android.app.Activity.getFilesDir": return File(Path.Combine(DeviceRoot, "files"));
					case "java.io.File.getAbsolutePath": return (string)self.m_Value;
					case "java.io.File.getParentFile": return File(Path.GetDirectoryName((string)self.m_Value));
					case "android.content.Intent.putExtra":
						self.m_Extras[args[0].ToString()] = args[1];
						return self;
					case "android.app.Activity.startService":
						var intent = (AndroidJavaObject)args[0];
						Debug.Log("[Android] startService " + intent.m_Value + " " + string.Join(" ", intent.m_Extras.Select(e => e.Key + "=" + e.Value)));
						return null;
				}
				Debug.Log("[Android] " + self.m_ClassName + "." + method + "(" + string.Join(", ", args) + ")");
				return null;
			}

			static AndroidJavaObject File(string path)
			{
				Directory.CreateDirectory(path);
				return new AndroidJavaObject("java.io.File", path, true);
			}
		}
	}

	/// <summary>A Java class on the stand-in device.</summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, null, true) { }
	}
}
