/*
 * Wraps each GameSparks backend call the game makes and feeds the results back into local state.
 * Each public request method builds a request, usually sets the shared timeout, sends it, and in
 * the asynchronous callback checks for errors (mostly through CheckError, which hands failures to
 * OnError) before passing the response's ScriptData to HandlePlayerUpdates and then calling the
 * caller's callback. HandlePlayerUpdates reads the known sections of that data, raises the
 * matching static events, and runs the local user's changed callbacks only after every section has
 * been applied. OnError and ShowNewVersionPopup share a static flag so only one blocking popup
 * shows at a time; its buttons restart into the front-end loader, which clears the flag. Any
 * response carrying serverUTC also resets the static clock offset behind ServerUTCSeconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Helpshift;

/// <summary>
/// Reached through the lazily created Instance singleton. Most members are instance methods, but
/// the error-popup flag, the clock offset and every update event are static, so they are shared
/// state rather than per-instance state.
/// </summary>
public class Backend
{
    #region Types
    public class LoginFailedResponse
    {
        public enum Reason
        {
            Unknown,
            ClientOutOfDate,
        }

        public Reason m_Reason;
        public string m_StoreUrl;
    }

    /// <summary>
    /// Outcome passed to Dig's callback. NewMap is chosen when the server reports a new map, and it
    /// comes with no reward. Otherwise the digResult "success" flag picks DigSuccess or DigFailed.
    /// </summary>
    public enum DigResult
    {
        NewMap,
        DigSuccess,
        DigFailed
    }

    /// <summary>
    /// One friend's snapshot. The GSData constructor reads long key names, while
    /// RequestFriendsStatus fills the fields through an object initializer from the short keys
    /// name, icon, stat and ver.
    /// </summary>
    public class FriendDetails
    {
        public enum Status
        {
            Offline = 0,
            Available,
            Busy,
        }

        public FriendDetails()
        {
        }

        /// <summary>
        /// A missing PlayerId or DisplayName leaves the field null. Missing integers become 0
        /// through GetValueOrDefault, so an absent Status reads as Offline.
        /// </summary>
        public FriendDetails( GameSparks.Core.GSData gsData )
        {
            m_PlayerId      = gsData.ContainsKey( "PlayerId" )      ? gsData.GetString( "PlayerId" )    : null;
            m_DisplayName   = gsData.ContainsKey( "DisplayName" )   ? gsData.GetString( "DisplayName" ) : null;

            m_AvatarId      = gsData.GetInt( "AvatarId" ).GetValueOrDefault( 0 );
            m_Status        = (Status) gsData.GetInt( "Status" ).GetValueOrDefault( 0 );
            m_VersionHash   = gsData.GetInt( "VersionHash" ).GetValueOrDefault( 0 );
        }

        public string m_PlayerId;
        public string m_DisplayName;
        public int    m_AvatarId;
        public int    m_VersionHash;
        public Status m_Status;
    }

    #endregion Types

    /// <summary>
    /// Created on the first read of Instance and kept for the rest of the run.
    /// </summary>
    private static Backend s_Instance       = null;
    public static Backend Instance
    {
        get
        {
            if( s_Instance == null )
            {
                s_Instance = new Backend();
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// Login, RegisterPlayer and RequestUserDetails test this alongside HasErrors, so setting it
    /// sends those three down their failure paths even when the server succeeded.
    /// </summary>
    public static bool s_ForceError = false;
    /// <summary>
    /// 10000 ms, which is 10 seconds, applied by the requests that call SetMaxResponseTimeInMillis.
    /// The friend, news, dig, persona, downloadable and UpdateUserDetails requests do not call it.
    /// </summary>
    public static int s_DefaultMaxResponseTimeMS = 10000;

    /// <summary>
    /// Seconds to add to the local UTC clock to get server time. It stays 0, so server time equals
    /// local time, until HandlePlayerUpdates sees a non-zero serverUTC value.
    /// </summary>
    private static long m_ServerTimeOffsetSeconds = 0;
    public static long ServerUTCSeconds
    {
        get
        {
            // Whole seconds since DateTime's year-1 origin, not the Unix epoch. The offset is a
            // difference of two DateTimes, so the choice of epoch cancels out. For example, a
            // local clock 30 s behind the server gives an offset of 30, and the value becomes
            // local seconds + 30.
            return DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond + m_ServerTimeOffsetSeconds;
        }
    }

    public static DateTime ServerUTCDateTime
    {
        get
        {
            // Converts the whole-second count back to ticks, so any sub-second part is lost. The
            // single-argument DateTime constructor leaves Kind unspecified rather than Utc.
            return new DateTime( ServerUTCSeconds * TimeSpan.TicksPerSecond );
        }
    }

    /// <summary>
    /// Has three outcomes: a request error, an out-of-date client, or success. Only success applies
    /// player updates and calls onComplete. Both failure outcomes call onFailed, after a popup has
    /// been queued.
    /// </summary>
    public void Login( Action onFailed = null, Action onComplete = null )
    {
        ConnectionLog.Msg( "Login" );
        ConnectionLog.Msg(" Version: " + GlobalConfig.Instance.Version.Version );
        ConnectionLog.Msg(" BuildNum: " + GlobalConfig.Instance.Version.BuildNumber );
        ConnectionLog.Msg(" VersionHash: " + GlobalConfig.Instance.Version.VersionHash );

        // The version string has its dots replaced with underscores before sending, so "1.2.3" is
        // sent as "1_2_3". The raw VersionHash is also sent for comparison.
        new GameSparks.Api.Requests.LogEventRequest_PlayerLogin()
            .SetMaxResponseTimeInMillis( s_DefaultMaxResponseTimeMS )
            .Set_ClientVersion( GlobalConfig.Instance.Version.Version.Replace( '.', '_' ) )
            .Set_VersionHash( GlobalConfig.Instance.Version.VersionHash )
            .Set_ClientSKU( GlobalConfig.Instance.SKU )
        .Send( ( response ) =>
        {
            // s_ForceError takes this branch even on a good response. OnError shows the Connection
            // Lost popup, which restarts the app on either choice.
            if( response.HasErrors || s_ForceError )
            {
                ConnectionLog.Msg( "Login Error" );
                OnError( response );

                if( onFailed != null )
                {
                    onFailed();
                }
            }
            else if( response.ScriptData.ContainsKey( "updateDetails" ) )
            {
                // The presence of updateDetails means the server refused this client version. No
                // player updates are applied here, and the flow ends in the update popup instead
                // of onComplete.
                ConnectionLog.Msg( "Client is out of date" );
                GameSparks.Core.GSData data = response.ScriptData.GetGSData( "updateDetails" );
                // storeUrl starts empty so the popup still appears when updateDetails has no
                // nested data. In that case GotoStore is handed an empty URL.
                string storeUrl = string.Empty;
                if( data != null )
                {
                    storeUrl = data.GetString( "store_url" );
                    ConnectionLog.Msg( "StoreUrl: " + storeUrl, false );
                }
                ShowNewVersionPopup( storeUrl );

                if (onFailed != null)
                {
                    onFailed();
                }
            }
            else
            {
                ConnectionLog.Msg( "Login Success" );
                // Player state is applied before onComplete, so the caller's continuation already
                // sees the logged-in data.
                HandlePlayerUpdates( response.ScriptData );

                if( onComplete != null )
                {
                    onComplete();
                }
            }
        } );
    }

    /// <summary>
    /// Device authentication that also sets the display name. On failure, onComplete is never
    /// called, and recovery relies on the OnError popup restarting the app.
    /// </summary>
    public void RegisterPlayer( string displayName, Action onComplete = null )
    {
        ConnectionLog.Msg( "Registering Player with GameSparks..." );

        new GameSparks.Api.Requests.DeviceAuthenticationRequest()
            .SetMaxResponseTimeInMillis( s_DefaultMaxResponseTimeMS )
            .SetDisplayName( displayName )
        .Send( ( response ) =>
        {
            if( response.HasErrors || s_ForceError )
            {
                ConnectionLog.Msg( "RegisterPlayer failed" );
                OnError( response );
            }
            else
            {
                ConnectionLog.Msg( "RegisterPlayer success" );
                HandlePlayerUpdates( response.ScriptData );

                if( onComplete != null )
                {
                    onComplete();
                }
            }
        } );
    }

    /// <summary>
    /// On success, the Crashlytics user identifier is set to the account's UserId before updates
    /// are applied. The full AccountDetailsResponse is then passed to the caller.
    /// </summary>
    public void RequestUserDetails( Action<GameSparks.Api.Responses.AccountDetailsResponse> onComplete = null )
    {
        ConnectionLog.Msg( "RequestUserDetails" );

        new GameSparks.Api.Requests.AccountDetailsRequest()
            .SetMaxResponseTimeInMillis( s_DefaultMaxResponseTimeMS )
        .Send( ( response ) =>
        {
            if( response.HasErrors || s_ForceError )
            {
                ConnectionLog.Msg( "RequestUserDetails failed" );
                OnError( response );
            }
            else
            {
                Fabric.Crashlytics.Crashlytics.SetUserIdentifier( response.UserId );

                ConnectionLog.Msg( "RequestUserDetails success" );
                HandlePlayerUpdates( response.ScriptData );

                if( onComplete != null )
                {
                    onComplete( response );
                }
            }
        } );
    }

    public void GameBegin( int arenaId, Action onComplete = null )
    {
        ConnectionLog.Msg( "GameBegin" );

        new GameSparks.Api.Requests.LogEventRequest_GameBegin()
            .SetMaxResponseTimeInMillis( s_DefaultMaxResponseTimeMS )
            .Set_ArenaId( arenaId )
        .Send( ( response ) =>
        {
            // CheckError returns true after it has already shown the error popup, so the callback
            // is simply dropped on failure. The same pattern appears in every CheckError caller
            // below.
            if( CheckError( response, "GameBegin" ) )
            {
                return;
            }

            HandlePlayerUpdates( response.ScriptData );

            if( onComplete != null )
            {
                onComplete();
            }
        } );
    }

    /// <summary>
    /// Marked durable and reports the match result as an int cast of Constants.Result. The caller
    /// receives the reward parsed from playerReward, which this method requires.
    /// </summary>
    public void GameComplete( int arenaId, int normalBlocksDestroyed, int specialBlocksDestroyed, Constants.Result result, string opponentPlayerId, int opponentSkillRating, string challengeInstanceId, Action<PlayerRewardUpdate> onComplete = null )
    {
        ConnectionLog.Msg( "GameComplete" );

        new GameSparks.Api.Requests.LogEventRequest_GameComplete()
            .SetMaxResponseTimeInMillis( s_DefaultMaxResponseTimeMS )
            .SetDurable( true )
            .Set_ArenaId( arenaId )
            .Set_BlocksDestroyed( normalBlocksDestroyed )
            .Set_SpecialBlocksDestroyed( specialBlocksDestroyed )
            .Set_Result( (int) result )
            .Set_OpponentPlayerId( opponentPlayerId )
            .Set_OpponentSkillRating( opponentSkillRating )
            .Set_ChallengeInstanceId( challengeInstanceId )
        .Send( ( response ) =>
        {
            if( CheckError( response, "GameComplete" ) )
            {
                return;
            }

            HandlePlayerUpdates( response.ScriptData );

            // HandlePlayerUpdates has already parsed this same playerReward and fired its updated
            // event. The caller therefore gets a second, separately built PlayerRewardUpdate from
            // the same data.
            GameSparks.Core.GSData playerRewardData = response.ScriptData.GetGSData( "playerReward" );
            // A missing reward is treated as a backend failure: it is logged, the Connection Lost
            // popup is shown, and onComplete is not called. A reward that fails to parse is
            // handled the same way.
            if( playerRewardData == null )
            {
                UnityEngine.Debug.LogError( "GameComplete response missing playerReward" );
                OnError( response );
                return;
            }

            PlayerRewardUpdate playerRewardUpdate = PlayerRewardUpdate.FromGameSparks( playerRewardData );
            if( playerRewardUpdate == null )
            {
                UnityEngine.Debug.LogError( "GameComplete response failed to construct PlayerRewardUpdate" );
                OnError( response );
                return;
            }

            if( onComplete != null )
            {
                onComplete( playerRewardUpdate );
            }
        } );
    }

    // for sending both display name and avatar id update requests
    public void UpdateUserDetails( string displayName, int newAvatarId, Action<bool, string> onComplete ) 
    {
        // Unlike most calls, this sets no timeout and bypasses CheckError, so a failure shows no
        // popup. Updates are applied only on success, and the callback gets a success flag plus
        // the server's "message" text, which is empty when Errors is null.
        new GameSparks.Api.Requests.LogEventRequest_UpdatePlayerDetails()
            .Set_DisplayName( displayName )
            .Set_AvatarId( newAvatarId )
        .Send( ( response ) =>
        {
            if( !response.HasErrors )
            {
                HandlePlayerUpdates( response.ScriptData );
            }

            string errorMessage = response.Errors == null ? string.Empty : response.Errors.GetString( "message" );

            if( onComplete != null )
            {
                onComplete( !response.HasErrors, errorMessage );
            }
        } );
    }

    /// <summary>
    /// Durable request. On failure the callback receives false with no popup, leaving the caller to
    /// handle a rejected name.
    /// </summary>
    public void ChangeDisplayName( string newDisplayName, Action<bool> onComplete = null )
    {
        ConnectionLog.Msg( "ChangeDisplayName" );

        new GameSparks.Api.Requests.ChangeUserDetailsRequest()
            .SetMaxResponseTimeInMillis( s_DefaultMaxResponseTimeMS )
            .SetDisplayName( newDisplayName )
            .SetDurable( true )
        .Send( ( response ) =>
        {
            if( response.HasErrors )
            {
                if( onComplete != null )
                {
                    onComplete( false );
                }

                return;
            }

            HandlePlayerUpdates( response.ScriptData );

            if( onComplete != null )
            {
                onComplete( true );
            }
        } );
    }

    /// <summary>
    /// Sends the avatar id through a custom event rather than the account-details request used by
    /// ChangeDisplayName.
    /// </summary>
    public void ChangeAvatar( int newAvatarId, Action onComplete = null )
    {
        ConnectionLog.Msg( "ChangeAvatar" );

        new GameSparks.Api.Requests.LogEventRequest_ChangeAvatar()
            .SetMaxResponseTimeInMillis( s_DefaultMaxResponseTimeMS )
            .Set_AvatarId( newAvatarId )
        .Send( ( response ) =>
        {
            if( CheckError( response, "ChangeAvatar" ) )
            {
                return;
            }

            HandlePlayerUpdates( response.ScriptData );

            if( onComplete != null )
            {
                onComplete();
            }
        } );
    }

    /// <summary>
    /// Saves one deck's card list and selects that slot in the same request. The deck data is keyed
    /// by the slot index as a string: index 2 with cards [10, 11] becomes {"2": [10, 11]}.
    /// </summary>
    public void ChangeDeck( int selectedDeckIndex, int[] cardIds, Action onComplete = null )
    {
        ConnectionLog.Msg( "ChangeDeck" );

        // the deck data needs to be assembled manually to avoid the deck 256 limit for packed arrays
        GameSparks.Core.GSRequestData deckData = new GameSparks.Core.GSRequestData();
        // AddNumberList takes a list, so the array is copied first. A null cardIds throws here,
        // before anything is sent.
        List<int> cardIdList = new List<int>( cardIds.Length );
        cardIdList.AddRange( cardIds );
        deckData.AddNumberList( selectedDeckIndex.ToString(), cardIdList );
        
        new GameSparks.Api.Requests.LogEventRequest_ChangeDeck()
            .SetMaxResponseTimeInMillis( s_DefaultMaxResponseTimeMS )
            .Set_SelectedDeckIndex( selectedDeckIndex )
            .Set_Decks( deckData )
            .SetDurable( true )
        .Send( ( response ) =>
        {
            if( CheckError( response, "ChangeDeck" ) )
            {
                return;
            }

            HandlePlayerUpdates( response.ScriptData );

            // The analytics save event is submitted only after the server has accepted the change
            // and the updates are applied.
            new BrickWars.Analytics.Events.deck_management().Submit( BrickWars.Analytics.Events.deck_management.result_type.save, selectedDeckIndex );

            if( onComplete != null )
            {
                onComplete();
            }
        } );
    }

    /// <summary>
    /// Uses the same ChangeDeck event as ChangeDeck but without Set_Decks, so only the selected
    /// slot changes. Analytics records it as a select rather than a save.
    /// </summary>
    public void ChangeDeckSlot( int selectedDeckIndex, Action onComplete = null )
    {
        ConnectionLog.Msg( "ChangeDeckSlot" );

        new GameSparks.Api.Requests.LogEventRequest_ChangeDeck()
            .SetMaxResponseTimeInMillis( s_DefaultMaxResponseTimeMS )
            .Set_SelectedDeckIndex( selectedDeckIndex )
            .SetDurable( true )
        .Send( ( response ) =>
        {
            if( CheckError( response, "ChangeDeckSlot" ) )
            {
                return;
            }

            HandlePlayerUpdates( response.ScriptData );

            new BrickWars.Analytics.Events.deck_management().Submit( BrickWars.Analytics.Events.deck_management.result_type.select, selectedDeckIndex );
            if( onComplete != null )
            {
                onComplete();
            }
        } );
    }

    /// <summary>
    /// Any resulting card and currency changes arrive through HandlePlayerUpdates. The upgrade
    /// analytics event is submitted only after a successful response.
    /// </summary>
    public void UpgradeCard( int cardId, Action onComplete = null )
    {
        ConnectionLog.Msg( "UpgradeCard" );

        new GameSparks.Api.Requests.LogEventRequest_UpgradeCard()
            .SetMaxResponseTimeInMillis( s_DefaultMaxResponseTimeMS )
            .Set_CardId( cardId )
        .Send( ( response ) =>
        {
            if( CheckError( response, "UpgradeCard" ) )
            {
                return;
            }

            HandlePlayerUpdates( response.ScriptData );

            new BrickWars.Analytics.Events.card_management().Submit( BrickWars.Analytics.Events.card_management.event_type.upgrade, cardId );
            if( onComplete != null )
            {
                onComplete();
            }
        } );
    }

    /// <summary>
    /// Durable request. The new chest timer state is delivered through the playerChests section
    /// handled by HandlePlayerUpdates.
    /// </summary>
    public void BeginUnlockingSlotChest( int slotIndex, Action onComplete = null )
    {
        ConnectionLog.Msg( "BeginUnlockingSlotChest" );

        new GameSparks.Api.Requests.LogEventRequest_BeginSlotChestUnlock()
            .SetMaxResponseTimeInMillis( s_DefaultMaxResponseTimeMS )
            .SetDurable( true )
            .Set_SlotIndex( slotIndex )
        .Send( ( response ) =>
        {
            if( CheckError( response, "BeginUnlockingSlotChest" ) )
            {
                return;
            }

            HandlePlayerUpdates( response.ScriptData );

            if( onComplete != null )
            {
                onComplete();
            }
        } );
    }

    /// <summary>
    /// Follows the same sequence as GameComplete: check the error, apply updates, then require and
    /// parse playerReward before calling back.
    /// </summary>
    public void OpenSlotChest( int slotIndex, Action<PlayerRewardUpdate> onComplete = null )
    {
        ConnectionLog.Msg( "OpenSlotChest" );

        new GameSparks.Api.Requests.LogEventRequest_OpenSlotChest()
            .SetMaxResponseTimeInMillis( s_DefaultMaxResponseTimeMS )
            .SetDurable( true )
            .Set_SlotIndex( slotIndex )
        .Send( ( response ) =>
        {
            if( CheckError( response, "OpenSlotChest" ) )
            {
                return;
            }

            HandlePlayerUpdates( response.ScriptData );

            GameSparks.Core.GSData playerRewardData = response.ScriptData.GetGSData( "playerReward" );
            if( playerRewardData == null )
            {
                UnityEngine.Debug.LogError( "OpenSlotChest response missing playerReward" );
                OnError( response );
                return;
            }

            PlayerRewardUpdate playerRewardUpdate = PlayerRewardUpdate.FromGameSparks( playerRewardData );
            if( playerRewardUpdate == null )
            {
                UnityEngine.Debug.LogError( "OpenSlotChest response failed to construct PlayerRewardUpdate" );
                OnError( response );
                return;
            }

            if( onComplete != null )
            {
                onComplete( playerRewardUpdate );
            }
        } );
    }

    /// <summary>
    /// Same reward sequence as OpenSlotChest, but the request is neither durable nor tied to a slot
    /// index.
    /// </summary>
    public void OpenRewardChest( Action<PlayerRewardUpdate> onComplete = null )
    {
        ConnectionLog.Msg( "OpenRewardChest" );

        new GameSparks.Api.Requests.LogEventRequest_OpenRewardChest()
            .SetMaxResponseTimeInMillis( s_DefaultMaxResponseTimeMS )
        .Send( ( response ) =>
        {
            if( CheckError( response, "OpenRewardChest" ) )
            {
                return;
            }

            HandlePlayerUpdates( response.ScriptData );

            GameSparks.Core.GSData playerRewardData = response.ScriptData.GetGSData( "playerReward" );
            if( playerRewardData == null )
            {
                UnityEngine.Debug.LogError( "OpenRewardChest response does not contain playerReward" );
                OnError( response );
                return;
            }

            PlayerRewardUpdate playerRewardUpdate = PlayerRewardUpdate.FromGameSparks( playerRewardData );
            if( playerRewardUpdate == null )
            {
                UnityEngine.Debug.LogError( "OpenRewardChest response failed to construct PlayerRewardUpdate" );
                OnError( response );
                return;
            }

            if( onComplete != null )
            {
                onComplete( playerRewardUpdate );
            }
        } );
    }

    /// <summary>
    /// onComplete has no default value here, yet it is still null-checked, so passing null is
    /// allowed.
    /// </summary>
    public void OpenFreeChest( Action<PlayerRewardUpdate> onComplete )
    {
        ConnectionLog.Msg( "OpenFreeChest" );

        new GameSparks.Api.Requests.LogEventRequest_OpenFreeChest()
            .SetMaxResponseTimeInMillis( s_DefaultMaxResponseTimeMS )
        .Send( ( response ) =>
        {
            if( CheckError( response, "OpenFreeChest" ) )
            {
                return;
            }

            HandlePlayerUpdates( response.ScriptData );

            GameSparks.Core.GSData playerRewardData = response.ScriptData.GetGSData( "playerReward" );
            if( playerRewardData == null )
            {
                UnityEngine.Debug.LogError( "OpenFreeChest response has no playerReward" );
                OnError( response );
                return;
            }

            PlayerRewardUpdate playerRewardUpdate = PlayerRewardUpdate.FromGameSparks( playerRewardData );
            if( playerRewardUpdate == null )
            {
                UnityEngine.Debug.LogError( "OpenFreeChest response failed to construct PlayerRewardUpdate" );
                OnError( response );
                return;
            }

            if( onComplete != null )
            {
                onComplete( playerRewardUpdate );
            }
        } );
    }

    /// <summary>
    /// Sends the recipe id and the quantity to forge. The resulting items come back both as general
    /// updates and as the playerReward handed to the caller.
    /// </summary>
    public void ForgeItem( int recipeId, int quantity, Action<PlayerRewardUpdate> onComplete = null )
    {
        ConnectionLog.Msg( "ForgeItem" );

        new GameSparks.Api.Requests.LogEventRequest_ForgeItem()
            .SetMaxResponseTimeInMillis( s_DefaultMaxResponseTimeMS )
            .Set_RecipeId( recipeId )
            .Set_RecipeQuantity( quantity )
        .Send( ( response ) =>
        {
            if( CheckError( response, "ForgeItem" ) )
            {
                return;
            }

            HandlePlayerUpdates( response.ScriptData );

            GameSparks.Core.GSData playerRewardData = response.ScriptData.GetGSData( "playerReward" );
            if( playerRewardData == null )
            {
                UnityEngine.Debug.LogError( "ForgeItem response does not contain playerReward" );
                OnError( response );
                return;
            }

            PlayerRewardUpdate playerRewardUpdate = PlayerRewardUpdate.FromGameSparks( playerRewardData );
            if( playerRewardUpdate == null )
            {
                UnityEngine.Debug.LogError( "ForgeItem failed to construct PlayerRewardUpdate" );
                OnError( response );
                return;
            }

            if( onComplete != null )
            {
                onComplete( playerRewardUpdate );
            }
        } );
    }

    /// <summary>
    /// Applies no player updates. The callback argument order is (online, total), the reverse of
    /// the order in which they are read, and a missing value becomes 0.
    /// </summary>
    public void RequestUserCounts( Action<int,int> onComplete = null )
    {
        ConnectionLog.Msg( "RequestUserCounts" );

        new GameSparks.Api.Requests.LogEventRequest_GetOnlineCount()
            .SetMaxResponseTimeInMillis( s_DefaultMaxResponseTimeMS )
        .Send( ( response ) =>
        {
            // The label passed here is "RequestUserCount", without the trailing s, and it is what
            // gets logged and reported.
            if( CheckError( response, "RequestUserCount" ) )
            {
                return;
            }

            int usersTotal  = response.ScriptData.GetInt( "total" ).GetValueOrDefault( 0 );
            int usersOnline = response.ScriptData.GetInt( "online" ).GetValueOrDefault( 0 );

            if( onComplete != null )
            {
                onComplete( usersOnline, usersTotal );
            }
        } );
    }

    /// <summary>
    /// No timeout is set. The callback receives the subject, message and URL strings exactly as the
    /// server returned them, after any player updates have been applied.
    /// </summary>
    public void RequestFriendInviteURL( Action<string, string, string> onComplete = null )
    {          
        ConnectionLog.Msg( "RequestFriendInviteURL" );

        new GameSparks.Api.Requests.LogEventRequest_GenerateFriendInviteURL()
        .Send( ( response ) =>
        {
            if( CheckError( response, "RequestFriendInviteURL" ) )
            {
                return;
            }

            HandlePlayerUpdates( response.ScriptData );

            string subject = response.ScriptData.GetString( "inviteSubject" );
            string message = response.ScriptData.GetString( "inviteMessage" );
            string url     = response.ScriptData.GetString( "inviteUrl" );

            if( onComplete != null )
            {
                onComplete( subject, message, url );
            }
        } );
    }

    public void RequestFriendsStatus( Action<List<FriendDetails>> onComplete = null )
    {
        ConnectionLog.Msg( "RequestFriendsStatus" );

        new GameSparks.Api.Requests.LogEventRequest_GetFriendsStatus()
        .Send( ( response ) =>
        {
            // The label "RequestFriendStatus" is the error-report name used for this request.
            if( CheckError( response, "RequestFriendStatus" ) )
            {
                return;
            }

            HandlePlayerUpdates( response.ScriptData );

            // The list is built only when a callback exists. friendsStatus is a map from player id
            // to a per-friend object, and the list follows the map's enumeration order.
            if( onComplete != null )
            {
                List<FriendDetails> friendStatusList = new List<FriendDetails>();

                GameSparks.Core.GSData friendStatusData = response.ScriptData.GetGSData( "friendsStatus" );

                foreach( KeyValuePair<string, object> kvp in friendStatusData.BaseData )
                {
                    string playerId = kvp.Key;
                    GameSparks.Core.GSData friendData = kvp.Value as GameSparks.Core.GSData;

                    // Entries whose value is not an object are skipped rather than failing the
                    // whole list.
                    if( friendData == null )
                    {
                        continue;
                    }

                    string displayName  = friendData.GetString( "name" );
                    // A missing icon falls back to avatar 7000, the same default
                    // AcceptFriendRequest uses. A missing stat becomes 0, which is Offline.
                    int avatarId        = friendData.GetInt( "icon" ).GetValueOrDefault( 7000 );
                    int status          = friendData.GetInt( "stat" ).GetValueOrDefault( 0 );
                    int versionHash     = friendData.GetInt( "ver" ).GetValueOrDefault( 0 );

                    friendStatusList.Add
                    (
                        new FriendDetails()
                        {
                            m_PlayerId      = playerId,
                            m_DisplayName   = displayName,
                            m_AvatarId      = avatarId,
                            m_Status        = (FriendDetails.Status) status,
                            m_VersionHash   = versionHash
                        }
                    );
                }

                onComplete( friendStatusList );
            }
        } );
    }

    /// <summary>
    /// Error code 8001 is reported back as (false, server message) without the Connection Lost
    /// popup. Any other error goes through CheckError, and success calls back with (true, empty
    /// string).
    /// </summary>
    public void AcceptFriendRequest( string requestId, Action<bool, string> onComplete = null )
    {          
        ConnectionLog.Msg( "AcceptFriendRequest" );

        new GameSparks.Api.Requests.LogEventRequest_AcceptFriendRequest()
            .Set_FriendRequestId( requestId )
        .Send( ( response ) =>
        {
            if( response.HasErrors )
            {
                int error = response.Errors.GetInt( "code" ).GetValueOrDefault( 0 );
                string message = response.Errors.GetString( "message" );
                if( error == 8001 )
                {
                    if( onComplete != null )
                    {
                        onComplete( false, message );
                    }
                    return;
                }
            }

            // Reaching here with HasErrors set means the code was not 8001, so the generic popup
            // path applies.
            if( CheckError( response, "AcceptFriendRequest" ) )
            {
                return;
            }

            // When the server returns the new friend's name and avatar, a toast is shown before
            // updates are applied. A missing avatarId falls back to 7000.
            GameSparks.Core.GSData acceptFriendResult = response.ScriptData.GetGSData( "acceptFriendResult" );
            if( acceptFriendResult != null )
            {
                string displayName  = acceptFriendResult.GetString( "name" );
                int avatarId        = acceptFriendResult.GetInt( "avatarId" ).GetValueOrDefault( 7000 );
                AvatarAssetLinks.Avatar avatar = GlobalConfig.Instance.GetAvatarAssets( avatarId );
                ToastManager.Instance.AddToast( "Accepted friend request from " + displayName, avatar.m_smallImage );
            }

            HandlePlayerUpdates( response.ScriptData );

            if( onComplete != null )
            {
                onComplete( true, string.Empty );
            }
        } );
    }

    /// <summary>
    /// Removes the friend by player id. The changed friends data arrives through
    /// HandlePlayerUpdates before the callback runs.
    /// </summary>
    public void RemoveFriend( string friendPlayerId, Action onComplete = null )
    {          
        ConnectionLog.Msg( "RemoveFriend" );

        new GameSparks.Api.Requests.LogEventRequest_RemoveFriend()
            .Set_PlayerId( friendPlayerId )
        .Send( ( response ) =>
        {
            if( CheckError( response, "RemoveFriend" ) )
            {
                return;
            }

            HandlePlayerUpdates( response.ScriptData );

            if( onComplete != null )
            {
                onComplete();
            }
        } );
    }

    /// <summary>
    /// Applies no player updates. The aiPersona data is passed to the caller as is, with no null
    /// check.
    /// </summary>
    public void GetAIPersona( int forSkillRating, Action<GameSparks.Core.GSData> onComplete )
    {
        ConnectionLog.Msg( "GetAIPersona" );

        new GameSparks.Api.Requests.LogEventRequest_GetAIPersona()
            .Set_SkillRating( forSkillRating )
        .Send( ( response ) =>
        {
            if( CheckError( response, "GetAIPersona" ) )
            {
                return;
            }

            GameSparks.Core.GSData aiPersona = response.ScriptData.GetGSData( "aiPersona" );

            if( onComplete != null )
            {
                onComplete( aiPersona );
            }
        } );
    }

    /// <summary>
    /// The grid's Z coordinate is sent as the request's Y coordinate. A newMap response ends with
    /// (NewMap, null) and skips all dig handling; otherwise the digResult section decides success
    /// or failure.
    /// </summary>
    public void Dig( int cellX, int cellZ, Action<DigResult, PlayerRewardUpdate> onComplete )
    {
        ConnectionLog.Msg( "Digging..." );

        new GameSparks.Api.Requests.LogEventRequest_Dig()
            .Set_XCoordinate( cellX )
            .Set_YCoordinate( cellZ )
        .Send( ( response ) =>
        {
            if( CheckError( response, "Dig" ) )
            {
                return;
            }

            HandlePlayerUpdates( response.ScriptData );

            bool newMap = response.ScriptData.GetBoolean( "newMap" ).GetValueOrDefault( false );
            if( newMap )
            {
                if( onComplete != null )
                {
                    onComplete( DigResult.NewMap, null );
                }
            }
            else
            {
                GameSparks.Core.GSData digResult = response.ScriptData.GetGSData( "digResult" );
                // A missing digResult is only logged. There is no popup and no callback, so the
                // caller never hears back.
                if( digResult == null )
                {
                    UnityEngine.Debug.LogError( "No result from dig operation" );
                    return;
                }

                bool success        = digResult.GetBoolean( "success" ).GetValueOrDefault( false );

                // On success the local user marks the cell as mined right away. This runs after
                // HandlePlayerUpdates has already applied any mining map or state sent in the same
                // response.
                if( success )
                {
                    BrickWarsUser localUser = BrickWarsUser.GetLocalUser();
                    localUser.OnMinedCell( cellX, cellZ );
                }

                string reason       = digResult.GetString( "reason" );

                GameSparks.Core.GSData playerRewardData = response.ScriptData.GetGSData( "playerReward" );

                // Unlike the chest methods, a missing or unparsable reward is allowed here and is
                // passed on as null. Each currency in a parsed reward produces its own earn_mining
                // analytics event.
                PlayerRewardUpdate playerRewardUpdate = playerRewardData == null ? null : PlayerRewardUpdate.FromGameSparks( playerRewardData );
                if( playerRewardUpdate != null )
                {
                    foreach( var curr in playerRewardUpdate.m_Currencies )
                    {
                        var analtyics = new BrickWars.Analytics.Events.earn_mining( curr.Code, curr.Quantity );
                        analtyics.Submit();
                    }
                }

                // Submitted for both outcomes, carrying the server's reason string alongside the
                // cell coordinates.
                BrickWars.Analytics.Events.block_mined.Submit( success, reason, cellX, cellZ );

                if( onComplete != null )
                {
                    onComplete( ( success ? DigResult.DigSuccess : DigResult.DigFailed ), playerRewardUpdate );
                }
            }
        } );
    }

    /// <summary>
    /// Resolves a short code to a download URL. A failure is logged with the raw JSON and passed on
    /// as null, with no popup. The request is still sent when onComplete is null, but its result is
    /// ignored.
    /// </summary>
    public void GetDownloadableRequest( string shortCode, Action< string > onComplete )
    {
        new GameSparks.Api.Requests.GetDownloadableRequest()
            .SetShortCode( shortCode )
        .Send( ( response ) =>
        {
            if (onComplete != null)
            {
                if (response.HasErrors)
                {
                    ConnectionLog.Msg(string.Format("Failed to get Url for ShortCode {0}, response: {1}", shortCode, response.JSONString));
                    onComplete( null );
                }
                else
                { 
                    onComplete( response.Url );
                }
            }
        } );
    }

    /// <summary>
    /// The news content itself reaches listeners through the newsItems and newsState sections
    /// handled by HandlePlayerUpdates. The callback only signals that this has finished.
    /// </summary>
    public void GetNews( Action onComplete )
    {
        new GameSparks.Api.Requests.LogEventRequest_GetNews()
        .Send( (response) =>
        {
            if (CheckError(response, "GetNews"))
            {
                return;
            }

            HandlePlayerUpdates(response.ScriptData);

            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    /// <summary>
    /// The bools are sent as 1 or 0, and nothing is reported back. An error response is silently
    /// dropped, with no updates applied and no popup.
    /// </summary>
    public void UpdateNewsState( int newsId, bool isRead, bool isLiked )
    {
        new GameSparks.Api.Requests.LogEventRequest_UpdateNewsState()
            .Set_Id( newsId )
            .Set_HasRead( isRead ? 1 : 0 )
            .Set_HasLiked( isLiked ? 1 : 0 )
        .Send( (response) =>
        {
            if (response.HasErrors)
            {
                return;
            }

            HandlePlayerUpdates( response.ScriptData );
        } );
    }

    //-------------------------------------------------------------------------
    public void OnError( GameSparks.Core.GSTypedResponse response, string customRequestType = null )
    {
        // Every call records the failure to analytics, but the popup appears only if neither it
        // nor the update popup is already up. A null response logs the message and request class
        // as "unknown".
        ConnectionLog.Msg( "Showing connection lost message" );

        string errorMessage = "unknown";
        if( response != null )
        {
            ConnectionLog.Msg("Error: " + response.Errors.JSON, true);
            errorMessage = response.Errors.JSON;
        }

        // An explicit label wins. Otherwise the response's "@class" is used with its dots removed,
        // so "x.y" becomes "xy".
        string requestClass = "unknown";
        if( customRequestType != null )
        {
            requestClass = customRequestType;
        }
        else if( response != null && response.BaseData != null && response.BaseData.GetString( "@class" ) != null )
        {
            requestClass = response.BaseData.GetString( "@class" ).Replace( ".", string.Empty );
        }

        // Both reports run before the popup check, so every failure is counted even when no new
        // popup appears.
        Fabric.Answers.Answers.LogCustom( "BackendError_" + requestClass );
        Fabric.Crashlytics.Crashlytics.RecordCustomException( "Backend_" + requestClass, errorMessage, new StackTrace() );

        if( s_ShowingErrorPopup == true )
        {
            return;
        }

        MNPopup popup = new MNPopup( "Connection Lost", "Connection to server has been lost. Check your internet connection and try again." );
        // Both the button and dismissing the popup restart the app. That is the only place the
        // popup flag is cleared, so there is no way back to the current screen.
        popup.AddAction( "Try again", () => RestartApp() );
        popup.AddDismissListener( () => RestartApp() );
        popup.Show();

        s_ShowingErrorPopup = true;
    }

    /// <summary>
    /// Shares the flag with OnError. If a connection popup is already showing, this popup is
    /// skipped, and once this one is shown it blocks later error popups too.
    /// </summary>
    public void ShowNewVersionPopup( string storeUrl )
    {
        ConnectionLog.Msg( "Showing update required popup" );

        if( s_ShowingErrorPopup == true )
        {
            return;
        }

        MNPopup popup = new MNPopup( "Update Available", "Good news! A new version is available now!" );
        // The store is opened before the restart, so the player is sent to the update whether they
        // tap or dismiss.
        popup.AddAction( "Update", () => { GotoStore( storeUrl ); RestartApp( ); } );
        popup.AddDismissListener( () => { GotoStore( storeUrl ); RestartApp(); } );
        popup.Show();

        s_ShowingErrorPopup = true;
    }

    public void GotoStore( string storeUrl )
    {
        UnityEngine.Application.OpenURL( storeUrl );
    }

    /// <summary>
    /// Returns true when the response failed and has been handed to OnError, so callers should
    /// stop. When a label is given, only the label is logged, with no "success" or "failed" suffix.
    /// </summary>
    public bool CheckError( GameSparks.Core.GSTypedResponse response, string customRequestType )
    {
        if( !response.HasErrors || s_ForceError )
        {
            ConnectionLog.Msg( customRequestType == null ? response.BaseData.GetString( "@class" ) + " success" : customRequestType );
            return false;
        }
        else
        {
            ConnectionLog.Msg( customRequestType == null ? response.BaseData.GetString( "@class" ) + " failed" : customRequestType );
            OnError( response, customRequestType );
            return true;
        }
    }

    /// <summary>
    /// Static, so it is shared by every Backend instance. It is set by both popups and cleared only
    /// in RestartApp.
    /// </summary>
    private static bool s_ShowingErrorPopup = false; // to avoid displaying multiple popups, if multiple requests returns errors
    public void RestartApp()
    {
        // Cleared before the scene change so that failures during reloading can raise a fresh
        // popup.
        s_ShowingErrorPopup = false;

        ConnectionLog.Msg( "Restarting" );
        LoadingScreen.Instance.TransitionToScene( "FrontEnd/scn_FrontendLoader", false, () => { ConnectionLog.Msg( "Transition to front-end loader complete" ); } );
    }

    //-------------------------------------------------------------------------
    #region PlayerUpdates

    public static Action<GameSparks.Core.GSData> OnUserDetailsUpdated;
    /// <summary>
    /// These static events, together with OnUserDetailsUpdated, receive raw GSData sections.
    /// HandlePlayerUpdates raises each one only when its section is present in the response.
    /// </summary>
    public static Action<GameSparks.Core.GSData> OnUserBankUpdated;
    public static Action<GameSparks.Core.GSData> OnUserChestsUpdated;
    public static Action<GameSparks.Core.GSData> OnUserInventoryUpdated;
    public static Action<GameSparks.Core.GSData> OnUserDecksUpdated;
    public static Action<GameSparks.Core.GSData> OnUserMiningMapUpdated;
    public static Action<GameSparks.Core.GSData> OnUserMiningStateUpdated;

    /// <summary>
    /// Raised with parsed lists: the news items in server order, and the state entries whose keys
    /// parse as integer ids.
    /// </summary>
    public static Action<List<NewsStateData>> OnNewsStateUpdated;
    public static Action<List<NewsItemData>> OnNewsDataUpdated;

    public static Action<FriendDetails> OnFriendStatusChanged;
    public static Action<FriendDetails> OnFriendRemoved;
    public static Action<FriendDetails> OnFriendRequestAccepted;

    /// <summary>
    /// Runs in three phases. It first reads every known section, then raises the events for each
    /// section in a fixed order, and finally runs the local user's changed callbacks, so no changed
    /// callback fires until every section from the same response has been applied.
    /// </summary>
    public void HandlePlayerUpdates( GameSparks.Core.GSData rootData )
    {
        // A null root returns before anything else, including setting the logged-in flag.
        if( rootData == null )
        {
            return;
        }
       
        // A missing serverUTC reads as 0, which leaves the existing clock offset untouched.
        long serverUTC = rootData.GetLong( "serverUTC" ).GetValueOrDefault( 0 );
        
        GameSparks.Core.GSData playerDetailsData    = rootData.GetGSData( "playerDetails" );
        GameSparks.Core.GSData playerDecksData      = rootData.GetGSData( "playerDecks" );
        GameSparks.Core.GSData playerChestsData     = rootData.GetGSData( "playerChests" );
        GameSparks.Core.GSData playerInventoryData  = rootData.GetGSData( "playerInventory" );
        GameSparks.Core.GSData playerBankData       = rootData.GetGSData( "playerBank" );
        GameSparks.Core.GSData playerRewardData     = rootData.GetGSData( "playerReward" );
        GameSparks.Core.GSData configBundleData     = rootData.GetGSData( "configBundle" );
        GameSparks.Core.GSData playerMiningMap      = rootData.GetGSData( "playerMiningMap" );
        GameSparks.Core.GSData playerMiningState    = rootData.GetGSData( "playerMiningState" );

        List<GameSparks.Core.GSData> newsItemsData  = rootData.GetGSDataList( "newsItems" );
        GameSparks.Core.GSData newsStateData        = rootData.GetGSData( "newsState" );

        // Set by any non-null script data, so every successful request that reaches this method
        // counts as being logged in.
        GameSparksManager.Instance.m_IsLoggedIn = true;

        List<BrickWarsUser.InvokeChangedCallback> invokeList = new List<BrickWarsUser.InvokeChangedCallback>();

        BrickWarsUser local = BrickWarsUser.GetLocalUser();

        // time
        if( serverUTC != 0 )
        {
            DateTime serverTime = TimeUtil.FromUnixTimeSeconds( serverUTC );
            DateTime localTime = DateTime.UtcNow;
            // Dividing ticks truncates toward zero, so sub-second differences are dropped. For
            // example, a server at 12:00:30 against a local 12:00:00 gives an offset of 30, and a
            // 0.7 s lead gives 0.
            long timeDiff = (serverTime - localTime).Ticks / TimeSpan.TicksPerSecond;
            m_ServerTimeOffsetSeconds = timeDiff;
        }

        if( playerDetailsData != null && OnUserDetailsUpdated != null )
        {
            OnUserDetailsUpdated( playerDetailsData );
            // Only queued here; the user's details-changed callback runs at the end with the
            // others.
            invokeList.Add( local.InvokeDetailsChanged );

            // for chat and FAQ
            Helpshift.HelpshiftSdk instance = null;
            // The player id and display name are read after OnUserDetailsUpdated has run, so they
            // reflect whatever its handlers stored. The email is always sent empty.
            instance = HelpshiftSdk.getInstance();
            if( instance != null )
            {
                Dictionary < string, object > customFields = new Dictionary< string, object >();
                customFields.Add("Player Identifier", local.PlayerId);
                customFields.Add("Display Name", local.DisplayName);

                instance.setNameAndEmail( local.DisplayName, string.Empty );
                instance.updateMetaData( customFields );
            }
        }

        if (playerDecksData != null && OnUserDecksUpdated != null)
        {
            OnUserDecksUpdated( playerDecksData );
            // Deferred in the same way. The queued callbacks later run in the order they were
            // added: details, decks, chests, inventory, bank, mining map, then mining state.
            invokeList.Add( local.InvokeDeckChanged );
        }

        if( playerChestsData != null && OnUserChestsUpdated != null)
        {
            OnUserChestsUpdated( playerChestsData );
            invokeList.Add( local.InvokeChestsChanged );
        }

        if( playerInventoryData != null && OnUserInventoryUpdated != null)
        {
            OnUserInventoryUpdated( playerInventoryData );
            invokeList.Add( local.InvokeInventoryChanged );
        }

        if( playerBankData != null && OnUserBankUpdated != null)
        {
            OnUserBankUpdated( playerBankData );
            invokeList.Add( local.InvokeBankChanged );
        }

        if( playerRewardData != null )
        {
            // Unlike the sections above, the reward event fires immediately. It therefore runs
            // before the mining, news and config sections are applied and before the deferred
            // changed callbacks.
            PlayerRewardUpdate update = PlayerRewardUpdate.FromGameSparks( playerRewardData );
            update.InvokeUpdatedEvent();
        }

        if( playerMiningMap != null )
        {
            // Unlike the earlier sections, the mining map and state are raised whenever their data
            // is present, without first checking for a subscribed handler.
            OnUserMiningMapUpdated( playerMiningMap );
            invokeList.Add( local.InvokeMiningMapChanged );
        }

        if( playerMiningState != null )
        {
            OnUserMiningStateUpdated( playerMiningState );
            invokeList.Add( local.InvokeMiningStateChanged );
        }

        if( newsItemsData != null && OnNewsDataUpdated != null )
        {
            // Each element becomes a NewsItemData loaded from its own GSData, keeping the server's
            // order.
            List< NewsItemData > newsItems = new List< NewsItemData >();
            foreach( GameSparks.Core.GSData newsItemData in newsItemsData )
            {
                NewsItemData newsItem = new NewsItemData();
                newsItem.LoadFromGameSparks( newsItemData );
                newsItems.Add( newsItem );
            }

            OnNewsDataUpdated( newsItems );
        }

        if( newsStateData != null && OnNewsStateUpdated != null)
        {
            List< NewsStateData > newsState = new List< NewsStateData >();

            // state maps news-id strings to per-item data. If state is absent, OnNewsStateUpdated
            // is not raised at all, rather than being raised with an empty list.
            GameSparks.Core.GSData state = newsStateData.GetGSData( "state" );
            if( state != null )
            {
                var keys = state.BaseData.Keys;
                foreach( string newsIdStr in keys )
                {
                    GameSparks.Core.GSData newsData = state.GetGSData( newsIdStr );

                    int newsId = 0;
                    // Keys that do not parse as integers are skipped: "42" becomes id 42, while
                    // "abc" is ignored.
                    if( int.TryParse( newsIdStr, out newsId ) == false )
                    {
                        continue;
                    }

                    NewsStateData newsStateEntry = new NewsStateData();
                    newsStateEntry.LoadFromGameSparks( newsId, newsData );

                    newsState.Add( newsStateEntry );
                }

                OnNewsStateUpdated( newsState );
            }
        }

        if( configBundleData != null )
        {
            // The config bundle is applied last, after news but still before the queued user
            // callbacks run.
            ConfigBundleUpdate updatedConfig = ConfigBundleUpdate.FromGameSparks( configBundleData );
            updatedConfig.InvokeUpdatedEvent();
        }

        // Runs the queued callbacks only now, after every event for this response has fired.
        foreach( BrickWarsUser.InvokeChangedCallback invokeChanged in invokeList )
        {
            invokeChanged();
        }
    }

    #endregion PlayerUpdates
}
