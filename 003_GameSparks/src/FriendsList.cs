/*
 * Keeps a local map of friends keyed by player id, mirrors it from the backend and announces
 * changes to the UI through two static events. Refresh and RemoveFriend ask the backend and update
 * the map in their callbacks. Pushed backend events for status change, removal and accepted
 * request are subscribed in Awake and released in OnDestroy. Per-friend updates raise
 * OnFriendStatusChanged, and membership changes raise OnFriendsListChanged. Removals and
 * acceptances also show a toast.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendsList : MonoBehaviour
{
    public Dictionary<string, Backend.FriendDetails> m_Friends = new Dictionary<string, Backend.FriendDetails>();
    public static Action<Backend.FriendDetails> OnFriendStatusChanged;
    public static Action OnFriendsListChanged;
    private static MonoBehaviourSingleton<FriendsList> s_Instance = new MonoBehaviourSingleton<FriendsList>();

    public static FriendsList Instance
    {
        get
        {
            return s_Instance.GetSingletonInstance();
        }
    }

    private void Awake()
    {
        Backend.OnFriendStatusChanged += OnFriendsStatusChanged;
        Backend.OnFriendRemoved += OnFriendRemoved;
        Backend.OnFriendRequestAccepted += OnFriendRequestAccepted;
    }

    private void OnDestroy()
    {
        Backend.OnFriendStatusChanged -= OnFriendsStatusChanged;
        Backend.OnFriendRemoved -= OnFriendRemoved;
        Backend.OnFriendRequestAccepted -= OnFriendRequestAccepted;
    }

    public void Refresh()
    {
        ConnectionLog.Msg("Refreshing Friends list...", false);
        Backend.Instance.RequestFriendsStatus((List<Backend.FriendDetails> details) =>
        {
            ConnectionLog.Msg(string.Format(" got details for {0} friends", details.Count), false);
            // The map is rebuilt from the reply, so friends missing from it drop out. Each friend
            // raises its own status event before the single list-changed event fires.
            m_Friends.Clear();
            foreach (Backend.FriendDetails friend in details)
            {
                ConnectionLog.Msg(string.Format("  {0}:{1}", friend.m_DisplayName, friend.m_Status), false);
                m_Friends[friend.m_PlayerId] = friend;
                if (OnFriendStatusChanged != null) OnFriendStatusChanged(friend);
            }
            if (OnFriendsListChanged != null) OnFriendsListChanged();
        });
    }

    public void RemoveFriend(string friendPlayerId)
    {
        ConnectionLog.Msg("Request to remove friend " + friendPlayerId, false);
        Backend.Instance.RemoveFriend(friendPlayerId, () =>
        {
            // Only the local entry is removed, and only after the backend confirms. Removing an id
            // that is not present does nothing.
            m_Friends.Remove(friendPlayerId);
            if (OnFriendsListChanged != null) OnFriendsListChanged();
        });
    }

    public bool PlayerIdIsFriend(string playerId)
    {
        return m_Friends.ContainsKey(playerId);
    }

    public Sprite GetFriendIcon(string playerId)
    {
        // Fallback avatar id, used when the id is null or is not a known friend. The null check is
        // needed because the dictionary throws on a null key.
        int avatarId = 7000;
        if (playerId != null && m_Friends.ContainsKey(playerId))
        {
            avatarId = m_Friends[playerId].m_AvatarId;
        }
        return GlobalConfig.Instance.GetAvatarAssets(avatarId).m_Image;
    }

    private void OnFriendsStatusChanged(Backend.FriendDetails friend)
    {
        ConnectionLog.Msg(string.Format("friend status changed: {0} is now {1}", friend.m_DisplayName, friend.m_Status), false);
        // Adds the friend when unknown or replaces the existing entry, so a status push for a new
        // friend also puts that friend in the map.
        m_Friends[friend.m_PlayerId] = friend;
        if (OnFriendStatusChanged != null) OnFriendStatusChanged(friend);
    }

    private void OnFriendRemoved(Backend.FriendDetails friend)
    {
        ConnectionLog.Msg("Friend removed: " + friend.m_DisplayName, false);
        m_Friends.Remove(friend.m_PlayerId);
        if (OnFriendsListChanged != null) {
            OnFriendsListChanged();
        }

        Sprite icon = GlobalConfig.Instance.GetAvatarAssets(friend.m_AvatarId).m_Image;
        ToastManager.Instance.AddToast(friend.m_DisplayName + " is no longer your friend", icon);
    }

    private void OnFriendRequestAccepted(Backend.FriendDetails friend)
    {
        ConnectionLog.Msg(string.Format("{0} accepted friend request", friend.m_DisplayName), false);
        Sprite icon = GlobalConfig.Instance.GetAvatarAssets(friend.m_AvatarId).m_Image;
        ToastManager.Instance.AddToast(friend.m_DisplayName + " has accepted your friend request", icon);
        // The entry is stored before its status is set to Available. Only the list-changed event
        // fires here, not the per-friend status event.
        m_Friends[friend.m_PlayerId] = friend;
        friend.m_Status = Backend.FriendDetails.Status.Available;
        if (OnFriendsListChanged != null) OnFriendsListChanged();
    }
}
