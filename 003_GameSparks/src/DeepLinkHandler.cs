/*
 * Queues incoming deep-link URLs and acts on them in the next Update. HandleURL strips the scheme,
 * stores the path and activates the object. Update then processes every queued path, clears the
 * queue and deactivates again. Only "friends/accept/<id>" paths do anything: they send a friend
 * acceptance to the backend.
 */
using UnityEngine;
using System.Collections.Generic;
using BrickWars.Analytics;
using Events = BrickWars.Analytics.Events;

public class DeepLinkHandler : MonoBehaviour
{
	[Tooltip("Paste a Url here in Inspector to test deep-linking")]
	public string m_DebugUrl;
	private static DeepLinkHandler s_Instance;
	public static DeepLinkHandler Instance { get { return s_Instance; } }

	// --------------------

	private List<string> m_DeeplinkPaths = new List<string>();
	private static System.Action<bool, string> asc = null;

	//-------------------------------
	#region Built In Functions
	private void Awake()
	{
		transform.SetParent(null);
		DontDestroyOnLoad(this);
		s_Instance = this;

		// Starting inactive keeps Update from running until HandleURL queues a link.
		gameObject.SetActive(false);
	}

	public void HandleURL(string url)
	{
		if (string.IsNullOrEmpty(url))
			return;

		var schemePART = "brickwars://";
		// Only the prefix check ignores case; the rest of the URL keeps its case.
		if (url.ToLower().StartsWith(schemePART))
			url = url.Substring(schemePART.Length);

		Debug.Log("Deeplink: " + url);
		gameObject.SetActive(true);
		m_DeeplinkPaths.Add(url);
	}

	public void Update()
	{
		if (!CanProcessDeepLinks())
			return;
		
		foreach (string deeplink in m_DeeplinkPaths)
		{
		    ProcessDeepLink(deeplink);
		}
 
		m_DeeplinkPaths.Clear();
		gameObject.SetActive(false);
	}

	private bool CanProcessDeepLinks()
	{
		return true;
	}

	private void ProcessDeepLink(string deepLinkPath)
	{
        Debug.Log("Process DeepLink: " + deepLinkPath);
        // Escaped "\/" pairs become plain slashes before splitting, so "friends\/accept\/abc"
        // yields "friends", "accept", "abc".
        string unescaped = deepLinkPath.Replace("\\/", "/");
	    string[] paths = unescaped.Split('/');

	    if(paths.Length > 2)
	    {
			if( paths[0] == "friends" && paths[1] == "accept" )
			{
				string playerId = paths[2];
				if( playerId.Length >= 24 )	// 24 is the hex player id length
				{
					Backend.Instance.AcceptFriendRequest(playerId, (bool success, string errorMessage) =>
					{
						// A failure shows the popup only when the frame controller and its popup
						// both exist; a success submits an analytics event tagged as coming from
						// an opened URL.
						if( !success && MainFrameController.Instance != null && MainFrameController.Instance.m_ErrorPopup != null )
						{
							MainFrameController.Instance.ShowErrorPopup(errorMessage, null);
						}

						if (success)
						{
							new Events.friend_accept().Submit(Events.friend_accept.source_location.open_url);
						}
					});
				}
			}
			else 
			{
				Debug.Log("incorrect paths");
			}
	    }
		else
		{
			Debug.Log("not enough paths");
		}
	}

	private void OnValidate()
	{
		// Lets a URL typed into the inspector be queued once, then clears the field so the next
		// validation does not queue it again.
		if (!string.IsNullOrEmpty(m_DebugUrl))
		{
			HandleURL(m_DebugUrl);
			m_DebugUrl = string.Empty;
		}
	}

	#endregion //End of Build in Functions
}
