// Stand-in for the GameSparks SDK client: the GS entry point (availability, authentication,
// reconnect), GameSparksSettings and the GameSparksUnity component. Own code written from what the
// game's scripts call.
using System;
using UnityEngine;

namespace GameSparks.Core
{
    /// <summary>
    /// The connection's state as the game sees it. The first use of GS starts the connection to the
    /// backend stand-in (see Connection); state changes and events happen on the main thread.
    /// </summary>
    public static class GS
    {
        internal const string AuthTokenKey = "gamesparks.authtoken";
        internal const string UserIdKey = "gamesparks.userid";

        static string s_UserId;

        static GS()
        {
            Connection.EnsureStarted();
        }

        /// <summary>True once the backend answered the connect handshake, until the connection drops.</summary>
        public static bool Available { get; private set; }

        /// <summary>True while the current connection belongs to a known player.</summary>
        public static bool Authenticated => Available && s_UserId != null;

        /// <summary>Raised on the main thread when Available changes.</summary>
        public static event Action<bool> GameSparksAvailable;

        /// <summary>
        /// Makes a new connection attempt now when no connection is up (instead of waiting for the
        /// next retry); a working connection is kept as it is.
        /// </summary>
        public static void Reconnect()
        {
            Connection.Reconnect();
        }

        /// <summary>Main thread: the handshake was answered.</summary>
        internal static void OnConnected(string userId, string authToken)
        {
            if (!string.IsNullOrEmpty(authToken))
            {
                PlayerPrefs.SetString(AuthTokenKey, authToken);
            }
            s_UserId = string.IsNullOrEmpty(userId) ? null : userId;
            if (s_UserId != null)
            {
                PlayerPrefs.SetString(UserIdKey, s_UserId);
            }
            SetAvailable(true);
        }

        /// <summary>Main thread: the connection was lost.</summary>
        internal static void OnDisconnected()
        {
            s_UserId = null;
            SetAvailable(false);
        }

        /// <summary>Main thread: keeps the token and user of a successful authentication answer.</summary>
        internal static void NoteAuthentication(GSObject answer)
        {
            if (answer.GetString("@class") != ".AuthenticationResponse" || answer.ContainsKey("error"))
            {
                return;
            }
            string token = answer.GetString("authToken");
            string userId = answer.GetString("userId");
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(userId))
            {
                return;
            }
            PlayerPrefs.SetString(AuthTokenKey, token);
            PlayerPrefs.SetString(UserIdKey, userId);
            s_UserId = userId;
        }

        static void SetAvailable(bool available)
        {
            if (Available == available)
            {
                return;
            }
            Available = available;
            if (GameSparksAvailable != null)
            {
                GameSparksAvailable(available);
            }
        }
    }
}

/// <summary>The SDK's settings asset; the static members read and write the one instance's values.</summary>
public class GameSparksSettings : ScriptableObject
{
    static GameSparksSettings s_Instance;
    static volatile bool s_DebugBuild;

    public static GameSparksSettings Instance
    {
        get
        {
            if ((object)s_Instance == null)
            {
                s_Instance = CreateInstance<GameSparksSettings>();
                s_Instance.name = "GameSparksSettings";
            }
            return s_Instance;
        }
    }

    public static string ApiKey { get; set; }

    public static string ApiSecret { get; set; }

    /// <summary>When true the connection logs each frame sent and received (shortened).</summary>
    public static bool DebugBuild
    {
        get { return s_DebugBuild; }
        set { s_DebugBuild = value; }
    }

    public static bool PreviewBuild { get; set; }
}

/// <summary>The SDK's scene component: holds the settings and starts the connection when it wakes.</summary>
public class GameSparksUnity : MonoBehaviour
{
    public GameSparksSettings settings;

    void Awake()
    {
        GameSparks.Core.Connection.EnsureStarted();
    }
}
