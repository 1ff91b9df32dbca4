/*
 * Builds the social list under m_SocialItemListRoot: a Challenges section of pending challenges
 * and a Friends section of friend entries. Each section is headed by a separator and gets an info
 * placeholder when empty. A change to the friend or challenge list rebuilds everything, while a
 * single friend's status change re-initialises only that friend's entry, found by scanning the
 * children. Subscriptions to the static FriendsList and ChallengeManager events are made in Start
 * and removed in OnDestroy, and nothing here builds the list before one of those events fires.
 */
using System.Collections.Generic;
using UnityEngine;

public class SocialItemListController : MonoBehaviour
{
    public FriendsListEntryItem m_FriendListItemPrefab;
    public PendingChallengeEntryItem m_PendingChallengeItemPrefab;
    public GameObject m_FriendsListInfoPrefab;
    public GameObject m_ChallengeListInfoPrefab;
    public SocialListSeperatorItem m_SeperatorPrefab;
    public GameObject m_SocialItemListRoot;

    void Start()
    {
        // The events are static, so these handlers stay registered until OnDestroy removes them.
        FriendsList.OnFriendStatusChanged += OnFriendStatusChanged;
        FriendsList.OnFriendsListChanged += OnFriendsListChanged;

        ChallengeManager.OnChallengeListChanged += OnChallengeListChanged;
    }

    private void OnDestroy()
    {
        // Unsubscribing here keeps the static events from calling handlers on a destroyed
        // controller.
        FriendsList.OnFriendStatusChanged -= OnFriendStatusChanged;
        FriendsList.OnFriendsListChanged -= OnFriendsListChanged;

        ChallengeManager.OnChallengeListChanged -= OnChallengeListChanged;
    }

    private void OnFriendStatusChanged(Backend.FriendDetails friend)
    {
        // A friend with no entry in the list is ignored here; it appears only after a rebuild.
        FriendsListEntryItem item = GetFriendItem(friend.m_PlayerId);
        if (item != null)
        {
            item.Init(friend);
        }
    }

    private void OnFriendsListChanged()
    {
        Rebuild();
    }

    private void OnChallengeListChanged()
    {
        Rebuild();
    }

    private void Rebuild()
    {
        // The old children are destroyed only at the end of the frame, so for the rest of this
        // frame they still sit under the root, ahead of the newly instantiated ones.
        ClearList();

        int challengeCount = ChallengeManager.Instance.PendingChallengeCount;
        AddSeperator("Challenges");
        // An empty section gets its info prefab after the separator in place of entries. For
        // example, zero challenges and three friends give: separator, info, separator, three
        // friend rows.
        if (challengeCount == 0)
        {
            Instantiate(m_ChallengeListInfoPrefab, m_SocialItemListRoot.transform);
        }

        // Entries follow ChallengeManager's index order, from 0 to count minus one.
        for (int i = 0; i < challengeCount; i++)
        {
            PendingChallengeEntryItem instance =
                Instantiate(m_PendingChallengeItemPrefab, m_SocialItemListRoot.transform);
            instance.Init(ChallengeManager.Instance.GetPendingChallenge(i));
        }

        int friendCount = FriendsList.Instance.m_Friends.Count;
        AddSeperator("Friends");
        if (friendCount == 0)
        {
            Instantiate(m_FriendsListInfoPrefab, m_SocialItemListRoot.transform);
        }
        // Friend entries follow the enumeration order of m_Friends.
        foreach (KeyValuePair<string, Backend.FriendDetails> kvp in FriendsList.Instance.m_Friends)
        {
            FriendsListEntryItem instance =
                Instantiate(m_FriendListItemPrefab, m_SocialItemListRoot.transform);
            instance.Init(kvp.Value);
        }
    }

    private void AddSeperator(string title)
    {
        SocialListSeperatorItem item = Instantiate(m_SeperatorPrefab, m_SocialItemListRoot.transform);
        item.SetTitle(title);
    }

    private void ClearList()
    {
        // n is read once, and every child present at the start is removed.
        for (int i = 0, n = m_SocialItemListRoot.transform.childCount; i < n; i++)
        {
            Destroy(m_SocialItemListRoot.transform.GetChild(i).gameObject);
        }
    }

    private FriendsListEntryItem GetFriendItem(string withPlayerId)
    {
        // Children without a FriendsListEntryItem, such as separators and info items, are skipped.
        // The first entry with a matching PlayerId is returned, or null if none matches.
        for (int i = 0, n = m_SocialItemListRoot.transform.childCount; i < n; i++)
        {
            FriendsListEntryItem item = m_SocialItemListRoot.transform.GetChild(i).GetComponent<FriendsListEntryItem>();
            if (item == null)
            {
                continue;
            }

            if (item.PlayerId == withPlayerId)
            {
                return item;
            }
        }

        return null;
    }

    private PendingChallengeEntryItem GetChallengeItem(string withChallengeId)
    {
        // Same scan as GetFriendItem, matching on m_ChallengeId instead.
        for (int i = 0, n = m_SocialItemListRoot.transform.childCount; i < n; i++)
        {
            PendingChallengeEntryItem item =
                m_SocialItemListRoot.transform.GetChild(i).GetComponent<PendingChallengeEntryItem>();
            if (item == null)
            {
                continue;
            }

            if (item.m_ChallengeId == withChallengeId)
            {
                return item;
            }
        }

        return null;
    }
}
