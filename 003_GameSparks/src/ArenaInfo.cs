/*
 * Shows one arena as a page. Populate stores the ArenaDetails, rebuilds the row of unlock cards,
 * and calls UpdateState to pick a State from the local user's progress and switch the matching
 * overlay objects. It then fills the XP, cost, reward, title and preview fields. While enabled,
 * the component listens to the local user's OnDetailsChanged and reruns Populate with the stored
 * details. TriggerUnlockAnimation and TriggerCompleteAnimation play the unlock and completion
 * visuals, and a later Populate hides the unlock sequence object again.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ArenaInfo : MonoBehaviour
{
    public enum State
    {
        Locked, Incomplete, Complete, ComingSoon
    }

    public GameObject m_CardPrefab;

    public TextMeshProUGUI m_TitleText;
    public TextMeshProUGUI m_CardsAreaTitleText;
    public TextMeshProUGUI m_UnlockProgressText;
    public Image m_UnloadPercentBar;

    public GameObject m_UnlockItemsRoot;
    public GameObject m_IsCompletedGameObject;
    public GameObject m_IsIncompleteGameObject;

    public TextMeshProUGUI m_EntryCostText;
    public TextMeshProUGUI m_RewardAmountText;

    public Image m_PreviewImage;
    public GameObject m_LockedGameObject;
    public GameObject m_ArenaCompleteStampSequenceObject;
    public GameObject m_UnlockSequenceGameObject;
    public GameObject m_ComingSoonGameObject;
    public GameObject m_ArenaProgressObject;

    public TextMeshProUGUI m_WinArenaXPText;
    public TextMeshProUGUI m_LoseArenaXPText;

    /// <summary>
    /// Stays Incomplete until the first Populate runs UpdateState, and is exposed through
    /// CurrentState.
    /// </summary>
    private State m_State = State.Incomplete;

    /// <summary>
    /// Null until Populate assigns it, which is how OnUserDetailsChanged skips refreshing a page
    /// that was never populated.
    /// </summary>
    public ArenaDetails m_ArenaDetails;

    public State CurrentState { get { return m_State; } }

    private void Awake()
    {

    }

    /// <summary>
    /// Paired with OnDisable, so an inactive page keeps no handler on the user and does not refresh
    /// while hidden.
    /// </summary>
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
        if (m_ArenaDetails != null)
        {
            Populate(m_ArenaDetails);
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays the same during the loop
    /// and every child index is visited once.
    /// </summary>
    void RemoveAllChildren(Transform t)
    {
        for (int i = 0; i < t.childCount; ++i)
        {
            Destroy(t.GetChild(i).gameObject);
        }
    }

    public void Populate(ArenaDetails arenaDetails)
    {
        BrickWarsUser user = BrickWarsUser.GetLocalUser();

        m_ArenaDetails = arenaDetails;

        // Clears the previous card objects so that repeated Populate calls from user updates do
        // not stack duplicate cards.
        RemoveAllChildren(m_UnlockItemsRoot.transform);

        int[] unlockCardIds = m_ArenaDetails.UnlockCardIds;
        for (int i = 0; i < unlockCardIds.Length; ++i)
        {
            GameObject card = Instantiate(m_CardPrefab, m_UnlockItemsRoot.transform);
            card.transform.localScale = Vector3.one;
            // If the prefab has no CardVisuals, that card is left as an unfilled instance.
            CardVisuals cardVisuals = card.GetComponentInChildren<CardVisuals>();
            if (cardVisuals != null)
            {
                CardDetails cardDetails = GlobalConfig.Instance.GetCardDetails(unlockCardIds[i]);
                Deck.Card deckCard = new Deck.Card(user, cardDetails, 1);
                cardVisuals.Populate(deckCard, false);
            }
        }

        // UpdateState reads m_ArenaDetails, so the assignment above must come before this call.
        UpdateState();

        if (m_UnlockProgressText != null)
        {
            m_UnlockProgressText.text = string.Format("{0}/{1}", user.GetArenaXP(m_ArenaDetails.ArenaId), arenaDetails.RequiredArenaXPToComplete);
        }

        // A zero requirement marks a ComingSoon arena and would divide by zero, so the bar is left
        // untouched. Example: 150 XP of 300 scales the bar to 0.5 in x.
        if (m_UnloadPercentBar != null && arenaDetails.RequiredArenaXPToComplete != 0)
        {
            float progress = (float)user.GetArenaXP(m_ArenaDetails.ArenaId) / (float)arenaDetails.RequiredArenaXPToComplete;
            m_UnloadPercentBar.transform.localScale = new Vector2(progress, 1f);
        }

        if (m_WinArenaXPText != null)
        {
            // Shows a range only when the bounds differ: min 10 and max 20 give "10-20", while min
            // and max of 15 give "15". The loss text below follows the same rule.
            if (m_ArenaDetails.ArenaXPGainForWinMin != m_ArenaDetails.ArenaXPGainForWinMax)
            {
                m_WinArenaXPText.text = string.Format("{0}-{1}", m_ArenaDetails.ArenaXPGainForWinMin, m_ArenaDetails.ArenaXPGainForWinMax);
            }
            else
            {
                m_WinArenaXPText.text = string.Format("{0}", m_ArenaDetails.ArenaXPGainForWinMin);
            }
        }

        if (m_LoseArenaXPText != null)
        {
            if (m_ArenaDetails.ArenaXPLoseForLossMax != m_ArenaDetails.ArenaXPLoseForLossMin)
            {
                m_LoseArenaXPText.text = string.Format("{0}-{1}", m_ArenaDetails.ArenaXPLoseForLossMin, m_ArenaDetails.ArenaXPLoseForLossMax);
            }
            else
            {
                m_LoseArenaXPText.text = string.Format("{0}", m_ArenaDetails.ArenaXPLoseForLossMin);
            }
        }

        if (m_EntryCostText != null)
        {
            m_EntryCostText.text = arenaDetails.CostOfEntry.ToString();
        }

        if (m_PreviewImage != null)
        {
            m_PreviewImage.sprite = arenaDetails.PreviewImage;
        }

        if (m_TitleText != null)
        {
            m_TitleText.text = arenaDetails.Name;
        }

        if (m_RewardAmountText != null)
        {
            m_RewardAmountText.text = arenaDetails.RewardForWin.ToString();
        }

    }

    public void TriggerUnlockAnimation()
    {
        Debug.Log("Trigger unlock anim on " + name);

        StartCoroutine(UnlockSequence());
    }

    public void TriggerCompleteAnimation()
    {
        m_ArenaCompleteStampSequenceObject.SetActive(true);
    }

    /// <summary>
    /// Shows the lock overlay for one second, then swaps it for the unlock sequence object.
    /// Deactivating the GameObject during the wait stops the coroutine and leaves the lock shown.
    /// </summary>
    IEnumerator UnlockSequence()
    {
        if (m_LockedGameObject)
        {
            m_LockedGameObject.SetActive(true);
        }

        yield return new WaitForSeconds(1f);

        if (m_LockedGameObject)
        {
            m_LockedGameObject.SetActive(false);
        }

        if (m_UnlockSequenceGameObject)
        {
            m_UnlockSequenceGameObject.SetActive(true);
        }
    }

    void UpdateState()
    {
        BrickWarsUser user = BrickWarsUser.GetLocalUser();

        // Completed takes priority over unlocked, and unlocked takes priority over locked.
        bool isComplete = user.HasCompletedArena(m_ArenaDetails.ArenaId);

        if (isComplete)
        {
            m_State = State.Complete;
        }
        else if (user.HasUnlockedArena(m_ArenaDetails.ArenaId))
        {
            m_State = State.Incomplete;
        }
        else
        {
            m_State = State.Locked;
        }

        // Applied last, so an arena with no XP requirement shows as ComingSoon whatever the user's
        // progress.
        if (m_ArenaDetails.RequiredArenaXPToComplete == 0)
        {
            m_State = State.ComingSoon;
        }

        if (m_CardsAreaTitleText)
        {
            if (m_State == State.Complete)
            {
                m_CardsAreaTitleText.text = "You unlocked:";
            }
            else
            {
                m_CardsAreaTitleText.text = "Complete arena to unlock:";
            }
        }

        // Each of these overlays is tied to a single state, so at most one of completed, locked,
        // coming-soon and progress is active.
        if (m_IsCompletedGameObject)
        {
            m_IsCompletedGameObject.SetActive(m_State == State.Complete);
        }

        if (m_IsIncompleteGameObject)
        {
            m_IsIncompleteGameObject.SetActive(true);
        }

        if (m_LockedGameObject)
        {
            m_LockedGameObject.SetActive(m_State == State.Locked);
        }

        if (m_ComingSoonGameObject)
        {
            m_ComingSoonGameObject.SetActive(m_State == State.ComingSoon);
        }

        if (m_ArenaProgressObject)
        {
            m_ArenaProgressObject.SetActive(m_State == State.Incomplete);
        }

        // Reset here so that a refresh after an unlock animation returns the page to its static
        // look.
        if (m_UnlockSequenceGameObject)
        {
            m_UnlockSequenceGameObject.SetActive(false);
        }


    }
}
