// Stand-in for the NativeShare plug-in (global class NativeShare), as the social screen's invite
// calls it: NativeShare.Share(body, filePath, url, subject, mimeType, chooser, chooserText).
using UnityEngine;

/// <summary>
/// The system share sheet with no screen: the request is logged and nothing is shared.
/// </summary>
public static class NativeShare
{
	public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
	{
		string file = string.IsNullOrEmpty(filePath) ? "" : " file " + filePath;
		string link = string.IsNullOrEmpty(url) ? "" : " url " + url;
		Debug.Log("[Share] " + subject + ": " + body + link + file + " (" + mimeType + (chooser ? ", chooser '" + chooserText + "'" : "") + ")");
	}
}
