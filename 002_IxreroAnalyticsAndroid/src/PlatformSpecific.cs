/*
 * Finds an app-private folder that Android does not back up, and starts a Java upload service
 * through Unity's Java interop. Each method looks up the current Unity activity itself, and the
 * class holds no state, so the calls can come in any order.
 */
using Ixrero.Analytics.Platform;
using System;
using System.IO;
using UnityEngine;

namespace Ixrero.Analytics.Android {

	/// <summary>
	/// A marker attribute with no members, placed on the class and its methods.
	/// </summary>
	public class PreserveAttribute : Attribute { }

	[Preserve]
	public class PlatformSpecific : IPlatformSpecific_Android
	{
		[Preserve]
		public void BeginBackgroundUpload(string cacheDirectory, string uploadingDirectory, string url)
		{
			var unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");

			var serviceClass = new AndroidJavaClass("com.ixrero.analyticsuploader.BackgroundUploader");
			// The Intent(Context, Class) constructor names the service class directly as the
			// target.
			var startServiceIntent = new AndroidJavaObject("android.content.Intent", unityActivity, serviceClass);
			// putExtra returns the same intent, so each returned object is ignored.
			startServiceIntent.Call<AndroidJavaObject>("putExtra", "cacheDirectory", cacheDirectory);
			startServiceIntent.Call<AndroidJavaObject>("putExtra", "uploadingDirectory", uploadingDirectory);
			startServiceIntent.Call<AndroidJavaObject>("putExtra", "url", url);
			unityActivity.Call<AndroidJavaObject>("startService", startServiceIntent);
		}

		[Preserve]
		public string GetNoBackupDirectory()
		{
			AndroidJavaObject unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
			// SDK_INT chooses the path. Level 21 and up uses getNoBackupFilesDir, levels 1 to 20
			// build a folder by hand, and anything lower returns null.
			int version = new AndroidJavaClass("android.os.Build$VERSION").GetStatic<int>("SDK_INT");
			if (version >= 21) // android lollipop
			{
				var noBackupDirectory = unityActivity.Call<AndroidJavaObject>("getNoBackupFilesDir");
				return Path.Combine(noBackupDirectory.Call<string>("getAbsolutePath"), "IxreroAnalytics");
			}
			// From http://stackoverflow.com/questions/8151835/how-to-get-path-to-the-private-data-folder-from-native-android-code/15133138#15133138
			else if (version >= 1) // Earlier android
			{
				// The parent of the files folder is the app's data folder, so .../files leads to a
				// sibling folder .../no_backup.
				var parentFilesDir = unityActivity.Call<AndroidJavaObject>("getFilesDir").Call<AndroidJavaObject>("getParentFile");
				var noBackupParentPath = new AndroidJavaObject("java.io.File", parentFilesDir, "no_backup").Call<string>("getAbsolutePath");
				// Does nothing if the folder already exists.
				Directory.CreateDirectory(noBackupParentPath);
				using (var libcore = new AndroidJavaClass("libcore.io.Libcore"))
				{
					// Fixes java.io.IOException: not owner
					var os = libcore.GetStatic<AndroidJavaObject>("os");
					os.Call("chmod", noBackupParentPath, 505);
				}
				// Only the parent is created; the IxreroAnalytics subfolder is left to the
				// caller.
				return Path.Combine(noBackupParentPath, "IxreroAnalytics");
			}

			// Null tells the caller that no folder could be found.
			return null;
		}
	}
}
