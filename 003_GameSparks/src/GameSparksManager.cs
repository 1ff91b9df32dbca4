/*
 * Sets up the GameSparks connection for the game and passes its pushed script messages on to the
 * Backend's friend events. Awake makes this the persistent instance and applies API settings read
 * from a JSON resource. Start subscribes to GameSparks availability and to the script-message
 * listeners, and OnDestroy removes them again. Facebook sign-in is a chain of callbacks:
 * initialise the SDK if needed, log into Facebook with read permissions, send the Facebook access
 * token to GameSparks, then hand the response to AfterFBLogin. Friend messages become
 * FriendDetails and are passed on only when the Backend event has subscribers.
 */
using Facebook.Unity;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameSparksManager : MonoBehaviour
{
    /// <summary>
    /// JsonUtility fills these fields from the Environment resource, so their names must match the
    /// JSON keys, and the class must be Serializable for that to work.
    /// </summary>
    [Serializable]
    public class Environment
    {
        public string DisplayName;
        public string APIKey;
        public string APISecret;
        public bool PreviewBuild;
        public bool DebugBuild;
    }

    private delegate void FacebookLoginCallback(AuthenticationResponse _resp);

    public static GameSparksManager Instance;

    /// <summary>
    /// Null when the resource is missing or does not parse; the GameSparks settings are then left
    /// unchanged.
    /// </summary>
    public Environment CurrentEnvironment { get; private set; }

    public bool m_IsLoggedIn;

    public bool IsLoggedIn
    {
        get { return m_IsLoggedIn; }
    }

    public void ConnectWithFacebook()
    {
        // FB.Init runs BeginFacebookLogin as its init callback, so both branches reach the same
        // step.
        if(!FB.IsInitialized)
        {
            Debug.Log("Initializing Facebook");
            FB.Init(BeginFacebookLogin, null);
        }
        else
        {
            BeginFacebookLogin();
        }
    }

    public void DisconnectFacebook()
    {
        // Asks GameSparks to unlink the Facebook identity. The result is only logged, and no local
        // state changes.
        new SocialDisconnectRequest().SetSystemId("FB").SetDurable(true).Send(delegate(SocialDisconnectResponse response)
        {
            if (response.HasErrors)
            {
                Debug.Log("Error disconnecting facebook: " + response.Errors.ToString());
            }
            else
            {
                Debug.Log("Disconnected from facebook");
            }
        });
    }

    private void BeginFacebookLogin()
    {
        // When Facebook already reports a login, this method does nothing, and no GameSparks
        // connect request is sent from here.
        if (!FB.IsLoggedIn)
        {
            Debug.Log("Logging into Facebook");

            List<string> permissions = new List<string>
            {
                "public_profile",
                "email",
                "user_friends"
            };

            FB.LogInWithReadPermissions(permissions, LoginWithReadPermissionCallback);
        }
    }

    private void LoginWithReadPermissionCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            Debug.Log("Logging into gamesparks with facebook details");
            ConnectGameSparksToFacebook(AfterFBLogin);
        }
        else
        {
            Debug.Log("Something wrong  with FB");
        }
    }

    private void AfterFBLogin(AuthenticationResponse _resp)
    {
        Debug.Log(_resp.DisplayName);
    }

    private void ConnectGameSparksToFacebook(FacebookLoginCallback _fbLoginCallback)
    {
        // Reads the current Facebook access token, so this must run after a successful Facebook
        // login. The callback runs only when GameSparks reports no errors.
        new FacebookConnectRequest().SetAccessToken(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString)
            .Send(delegate (AuthenticationResponse response) {
                if (!response.HasErrors)
                {
                    Debug.Log("Logged into gamesparks with facebook");
                    _fbLoginCallback(response);
                }
                else
                {
                    Debug.Log("Error Logging into facebook");
                }
            });
    }

    void Awake()
    {
        // The newest instance replaces any earlier one; Destroy here removes that earlier
        // component.
        if (Instance != null)
        {
            Destroy(Instance);
            Instance = null;
        }

        Instance = this;

        // DontDestroyOnLoad works only on root objects, so the object is first detached from any
        // parent.
        transform.SetParent(null);
        DontDestroyOnLoad(this);

        // The settings are applied during Awake, before the Start callbacks run.
        LoadGameSparksEnvironment();
    }

    void OnDestroy()
    {
        GS.GameSparksAvailable -= OnGameSparksAvailable;
        ScriptMessage_ForceRelogin.Listener -= OnForceReloginMessage;
        ScriptMessage_ConsoleCommand.Listener -= OnConsoleCommandMessage;
        ScriptMessage_FriendStatusChanged.Listener -= OnFriendStatusChanged;
        ScriptMessage_FriendRemoved.Listener -= OnFriendRemoved;
        ScriptMessage_AcceptedFriendRequest.Listener -= OnAcceptedFriendRequest;
    }

    void Start()
    {
        BrickWarsUser.GetLocalUser();

        GS.GameSparksAvailable += OnGameSparksAvailable;
        ScriptMessage_ForceRelogin.Listener += OnForceReloginMessage;
        ScriptMessage_ConsoleCommand.Listener += OnConsoleCommandMessage;
        ScriptMessage_FriendStatusChanged.Listener += OnFriendStatusChanged;
        ScriptMessage_FriendRemoved.Listener += OnFriendRemoved;
        ScriptMessage_AcceptedFriendRequest.Listener += OnAcceptedFriendRequest;
    }

    void LoadGameSparksEnvironment()
    {
        string loadPath = "Environment";
        Debug.Log("Loading GameSparks Environment from " + loadPath + "...");

        TextAsset environmentFile = Resources.Load<TextAsset>(loadPath);
        if (environmentFile == null)
        {
            return;
        }

        Environment environment = JsonUtility.FromJson<Environment>(environmentFile.text);
        if (environment == null)
        {
            return;
        }

        // The forced-staging switch turns on the preview build and marks the display name; for
        // example, Live becomes Live(+prev).
        if (ForcedStaging.IsEnabled())
        {
            environment.PreviewBuild = true;
            environment.DisplayName += "(+prev)";
        }

        ApplyEnvironment(environment);
    }

    void ApplyEnvironment(Environment environment)
    {
        CurrentEnvironment = environment;

        // Apply to GameSparks
        GameSparksSettings.ApiKey = environment.APIKey;
        GameSparksSettings.ApiSecret = environment.APISecret;
        GameSparksSettings.DebugBuild = environment.DebugBuild;
        GameSparksSettings.PreviewBuild = environment.PreviewBuild;

        // If there's a GameSparksUnity component in the scene, override it's settings with ours,
        // because this file is outside the project settings and can be switched.
        GameSparksUnity gameSparksUnity = FindObjectOfType<GameSparksUnity>();
        // FindObjectOfType returns only the first active instance it finds. If none is in the
        // scene, only the static settings change.
        if (gameSparksUnity != null)
        {
            gameSparksUnity.settings = GameSparksSettings.Instance;
            Debug.Log("Overrode GameSparksUnity.settings");
        }
    }

    void OnForceReloginMessage(ScriptMessage_ForceRelogin message)
    {
        // A server-pushed relogin request just restarts the Backend login.
        Backend.Instance.Login();
    }

    void OnConsoleCommandMessage(ScriptMessage_ConsoleCommand message)
    {
        BrickWarsUser user = BrickWarsUser.GetLocalUser();
        // Console commands from the server run only for developer users, and only when a
        // SmartConsole exists in the scene. A message with no command key is ignored.
        if (!user.IsDeveloper)
        {
            return;
        }

        SmartConsole console = FindObjectOfType<SmartConsole>();
        if (console != null)
        {
            string command = message.Data.GetString("command");
            if (command != null)
            {
                SmartConsole.ExecuteLine(command);
            }
        }
    }

    void OnFriendStatusChanged(ScriptMessage_FriendStatusChanged friendStatusChanged)
    {
        Debug.Log("FriendOnline Message!");

        // With no subscribers, the message is dropped before any FriendDetails is built. The
        // removal and accepted-request handlers below work the same way.
        if (Backend.OnFriendStatusChanged == null)
        {
            return;
        }

        Backend.FriendDetails details = new Backend.FriendDetails(friendStatusChanged.Data);
        Backend.OnFriendStatusChanged(details);
    }

    void OnFriendRemoved(ScriptMessage_FriendRemoved friendRemoved)
    {
        Debug.Log("FriendRemoved Message!");

        if (Backend.OnFriendRemoved == null)
        {
            return;
        }

        Backend.FriendDetails details = new Backend.FriendDetails(friendRemoved.Data);
        Backend.OnFriendRemoved(details);
    }

    void OnAcceptedFriendRequest(ScriptMessage_AcceptedFriendRequest acceptedRequest)
    {
        Debug.Log("AcceptedFriendRequest Message!");

        if (Backend.OnFriendRequestAccepted == null)
        {
            return;
        }

        Backend.FriendDetails details = new Backend.FriendDetails(acceptedRequest.Data);
        Backend.OnFriendRequestAccepted(details);
    }

    void OnGameSparksAvailable(bool available)
    {
        // Only a loss of availability is handled, by logging and raising a backend error;
        // regaining availability is ignored.
        if (!available)
        {
            ConnectionLog.Msg("OnGameSparksAvailable is false", false);
            Backend.Instance.OnError(null, "gsNotAvailable");
        }
    }
}
