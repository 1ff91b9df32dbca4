/*
 * Builds the arena carousel and its enter button. Start creates one ArenaInfo page for each
 * non-hidden arena in the Swipie and restores the last viewed page from PlayerPrefs. A page change
 * sets m_SelectedArena, saves the index, and refreshes the cost labels and which enter button is
 * shown; user detail changes refresh the same way. Entering compares the coin balance with the
 * arena's cost before handing the arena to VsMatch. An unlock request is stored and played on the
 * next Update as a two-step carousel animation.
 */
using System.Collections.Generic;
using BrickWars.Analytics;
using Events = BrickWars.Analytics.Events;
using System.Collections;
using TMPro;
using UnityEngine;

public class ArenaSelectController : MonoBehaviour
{
    public GameObject m_ArenaInfoPrefab;
    public GameObject m_AreaInfoSwipieRoot;
    public TextMeshProUGUI m_EntryCostString;
    public TextMeshProUGUI m_DisabledEntryCostString;
    public Swipie m_Swipie;
    public PopupBase m_FindingOpponentPopup;
    public GameObject m_EnterArenaButton;
    public GameObject m_DisabledEnterArenaButton;
    public PopupBase m_BasePopup;

    /// <summary>
    /// Null until the Swipie reports an active page, and until then both entry and RefreshUI do
    /// nothing.
    /// </summary>
    ArenaInfo m_SelectedArena;

    /// <summary>
    /// Zero means no unlock animation is pending; Update consumes the value and clears it.
    /// </summary>
    private int m_PendingArenaUnlockId = 0;

    private void OnEnable()
    {
        BrickWarsUser user = BrickWarsUser.GetLocalUser();
        user.OnDetailsChanged += OnUserDetailsChanged;
    }

    private void OnDisable()
    {
        BrickWarsUser user = BrickWarsUser.GetLocalUser();
        user.OnDetailsChanged -= OnUserDetailsChanged;
    }

    void OnUserDetailsChanged(BrickWarsUser user)
    {
        RefreshUI();
    }

    public void UI_EnterSelectedArena()
    {
        if (m_SelectedArena == null)
        {
            return;
        }

        // Sent before the user and balance checks, so it fires on every press that has a
        // selection, including ones that then fail.
        Events.ui_interact_arena_select.Submit(Events.ui_interact_arena_select.location.battle);

        BrickWarsUser user = BrickWarsUser.GetLocalUser();
        if (user == null)
        {
            return;
        }

        int costOfEntry = m_SelectedArena.m_ArenaDetails.CostOfEntry;
        int coinBalance = user.CoinBalance;

        // An equal balance is enough: a cost of 100 with 100 coins enters. No coins are deducted
        // in this method.
        if (coinBalance >= costOfEntry)
        {

            // Takes the first PopupBase on this object or its children and dismisses it before the
            // matchmaking popup opens.
            PopupBase basePopup = GetComponentInChildren<PopupBase>();

            if (basePopup)
            {
                basePopup.OnDismiss();
            }

            m_FindingOpponentPopup.ShowPopup();

            VsMatch.Instance.OnEnteringArena(m_SelectedArena.m_ArenaDetails);
        }
        else
        {
            MainFrameController mainFrame = MainFrameController.Instance;
            if (mainFrame != null)
            {
                mainFrame.ShowNotEnoughCoins();
            }
        }
    }

    public void UI_TriggerUnlockAnimation(int arenaId)
    {
        // Only stored; a second call before the next Update replaces the first id.
        m_PendingArenaUnlockId = arenaId;
    }

    public void UI_Cancel()
    {
        Events.ui_interact_arena_select.Submit(Events.ui_interact_arena_select.location.cancel);
        m_BasePopup.OnDismiss();        
    }

    void Start()
    {
        // Subscribed before any page is added or snapped to.
        m_Swipie.OnActivePageChanged += OnSelectedArenaChanged;

        List<ArenaDetails> allArenas = GlobalConfig.Instance.GetAllArenaDetails();
        foreach (ArenaDetails arenaDetails in allArenas)
        {
            if (arenaDetails.IsHidden)
            {
                continue;
            }

            GameObject arenaInfoGO = GameObject.Instantiate(m_ArenaInfoPrefab);
            arenaInfoGO.transform.localScale = Vector3.one;
            ArenaInfo arenaInfo = arenaInfoGO.GetComponent<ArenaInfo>();
            if (arenaInfo != null)
            {
                arenaInfo.Populate(arenaDetails);
                m_Swipie.AddPage(arenaInfoGO, arenaDetails.Name, false, false);
            }
        }

        // The saved index counts Swipie pages, which leave out hidden arenas, because
        // OnSelectedArenaChanged stores the page index.
        int lastArenaIndex = PlayerPrefs.GetInt("lastPlayedArenaIndex", 0);
        m_Swipie.SnapToPage(lastArenaIndex);

    }

    void Update()
    {
        if (m_PendingArenaUnlockId != 0)
        {
            // The page index is the arena id's offset from Identifiers.ArenaId_Begin.
            int arenaIndex = m_PendingArenaUnlockId - Identifiers.ArenaId_Begin;
            StartCoroutine(UnlockArenaSequence(arenaIndex));

            m_PendingArenaUnlockId = 0;
        }
    }

    IEnumerator UnlockArenaSequence(int arenaIndex)
    {
        // Clamped so that unlocking page 0 stamps and targets page 0 itself instead of index -1.
        int prevArena = Mathf.Max(0, arenaIndex - 1);

        ArenaInfo completedArenaInfo = m_Swipie.GetPage(prevArena).m_Content.GetComponent<ArenaInfo>();
        if (completedArenaInfo)
        {
            completedArenaInfo.TriggerCompleteAnimation();
        }

        m_Swipie.TargetPage = prevArena;

        // Gives the complete stamp two seconds on the previous page before the carousel moves on.
        yield return new WaitForSeconds(2f);

        m_Swipie.TargetPage = arenaIndex;

        Swipie.Page arenaPage = m_Swipie.GetPage(arenaIndex);
        ArenaInfo arenaInfo = arenaPage.m_Content.GetComponent<ArenaInfo>();

        arenaInfo.TriggerUnlockAnimation();
    }


    void OnSelectedArenaChanged(int prevArena, int newArena)
    {
        Swipie.Page page = m_Swipie.GetPage(newArena);
        if (page == null)
        {
            return;
        }

        ArenaInfo arenaInfo = page.m_Content.GetComponent<ArenaInfo>();
        if (arenaInfo == null)
        {
            return;
        }

        m_SelectedArena = arenaInfo;

        PlayerPrefs.SetInt("lastPlayedArenaIndex", newArena);

        RefreshUI();
    }

    void RefreshUI()
    {
        if (m_SelectedArena == null)
        {
            return;
        }

        BrickWarsUser user = BrickWarsUser.GetLocalUser();

        if (m_EntryCostString != null)
        {
            m_EntryCostString.text = m_SelectedArena.m_ArenaDetails.CostOfEntry.ToString();
        }

        if (m_DisabledEntryCostString != null)
        {
            m_DisabledEntryCostString.text = m_SelectedArena.m_ArenaDetails.CostOfEntry.ToString();
        }

        // Exactly one of the two enter buttons is active, chosen by whether the user has unlocked
        // the selected arena.
        bool isUnlocked = user.HasUnlockedArena(m_SelectedArena.m_ArenaDetails.ArenaId);

        if (m_EnterArenaButton != null)
        {
            m_EnterArenaButton.SetActive(isUnlocked);
        }

        if (m_DisabledEnterArenaButton != null)
        {
            m_DisabledEnterArenaButton.SetActive(!isUnlocked);
        }
    }


}
