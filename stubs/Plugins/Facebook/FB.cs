// Stand-in for the Facebook SDK (namespace Facebook.Unity), as the game's Facebook sign-in calls it:
// FB.IsInitialized, FB.Init(onInitComplete, onHideUnity), FB.IsLoggedIn,
// FB.LogInWithReadPermissions(permissions, callback) with an ILoginResult, and
// AccessToken.CurrentAccessToken.TokenString.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	/// <summary>The outcome of an SDK call.</summary>
	public interface IResult
	{
		bool Cancelled { get; }
		string Error { get; }
	}

	/// <summary>The outcome of a login: the session's token when one was granted.</summary>
	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	/// <summary>A session token. This device never has one: CurrentAccessToken stays null.</summary>
	public class AccessToken
	{
		AccessToken()
		{
		}

		public static AccessToken CurrentAccessToken { get { return null; } }
		public string TokenString { get; private set; }
	}

	/// <summary>
	/// The SDK on a device where nobody signs in to Facebook. Init completes at once (it is local);
	/// every login request is logged and answered as the user cancelling it, with no token, so
	/// IsLoggedIn stays false.
	/// </summary>
	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return false; } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			Debug.Log("[Facebook] Init");
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Debug.Log("[Facebook] LogInWithReadPermissions(" + (permissions == null ? "" : string.Join(", ", permissions)) + "): the user cancelled, no access token");
			if (callback != null)
			{
				callback(new LoginResult());
			}
		}

		/// <summary>A login the user cancelled: no token, no error.</summary>
		sealed class LoginResult : ILoginResult
		{
			public bool Cancelled { get { return true; } }
			public string Error { get { return null; } }
			public AccessToken AccessToken { get { return null; } }
		}
	}
}
