/*
 * Drives a deck-building screen: six deck slots and a pool of available-card slots are built once
 * in Start, each holding a reusable card object, and RefreshCardAreas reconfigures every slot from
 * the local user's current deck and the global card list whenever the data, the category or the
 * sort mode changes. Cards reach the deck either by being dropped on a slot or through replace
 * mode, where UI_EnterReplaceCardMode puts a draggable copy in the selected slot and OnCardDropped
 * saves the new deck ids and leaves the mode. After each refresh the grid layouts run briefly, and
 * then Update switches them off.
 */
using GameSparks.Core;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CardSelectScreenManager : MonoBehaviour
{
    [Header("GameObject Links")]
    public GridLayoutGroup m_DeckArea;
    public GridLayoutGroup m_AvailableCardsArea;
    public Transform m_DraggingCardParent;

    [Space]
    public TextMeshProUGUI m_CurrentDeckAverageCostText;
    public TextMeshProUGUI m_CurrentCardCollectionTotalText;
    public TextMeshProUGUI m_CurrentSortModeText;
    [Space]
    public GameObject m_AvailableCardsAreaRoot;
    public GameObject m_SelectedCardAreaRoot;
    public CardSlot m_SelectedCardSlot;
    [Space]
    public CardInfoPopup m_CardInfoPopup;
    public GameObject m_CardUpgradedPopup;

    [Header("Required Prefabs")]
    public GameObject m_CardSlotPrefab;
    public GameObject m_CardPrefab;
    [Header("Scroll Area")]
    public ScrollRect m_ScrollRect;
    public float m_AutoScrollSpeed;

    /// <summary>
    /// Deck slots are kept in slot-index order, 0 to 5. Available slots are kept in creation order,
    /// which matches their "CardSlot_N" names.
    /// </summary>
    List<CardSlot> m_CurrentDeckSlots = new List<CardSlot>();
    List<CardSlot> m_AvailableCardSlots = new List<CardSlot>();
    SortMode m_SortMode;

    /// <summary>
    /// A value of 0 shows card types 0 to 2 and 1 shows only type 3; FilterCardList treats any
    /// other value like 0.
    /// </summary>
    int m_ShowCardType;
    /// <summary>
    /// Counts the frames left before both grid layouts are disabled. Start's refresh sets it to 2
    /// through RefreshLayout before the first Update runs, so the initial 3 is replaced.
    /// </summary>
    int m_DisableGridLayoutsDelay = 3;
    /// <summary>
    /// The available card chosen for replace mode. It is non-null only between
    /// UI_EnterReplaceCardMode and the drop or cancel that leaves the mode.
    /// </summary>
    AvailableCard m_DraggingToDeckCard;

    static CardSelectScreenManager s_Instance;
    public static CardSelectScreenManager Instance
    {
        get
        {
            // Found on first access and then cached; it stays null if the scene holds no instance.
            if (s_Instance == null)
            {
                s_Instance = GameObject.FindObjectOfType<CardSelectScreenManager>();
            }

            return s_Instance;
        }
    }

    public enum SortMode
    {
        Name, Level, Rarity, Cost
    }
    public string GetSortModeName(SortMode sortMode)
    {
        switch(sortMode)
        {
            case SortMode.Name: return "Name";
            case SortMode.Level: return "Level";
            case SortMode.Rarity: return "Rarity";
            case SortMode.Cost: return "Cost";
        }
        // Reached only for a value outside the four enum members.
        return "Unknown";
    }
    void RemoveChildren(Transform t)
    {
        // Destroy is deferred to the end of the frame, so the child count read once stays valid
        // and every index still points to an existing child during the loop.
        for(int i = 0, c = t.childCount; i < c; i++)
        {
            Destroy(t.GetChild(i).gameObject);
        }
    }
    AvailableCard MakeAvailableCard(CardSlot parentSlot)
    {
        var cardObj = GameObject.Instantiate(m_CardPrefab);
        var card = cardObj.GetComponent<AvailableCard>();
        // New cards start with dragging, selection and use turned off; the refresh code turns on
        // what each slot needs.
        card.DraggingEnabled = false;
        card.SelectionEnabled = false;
        card.UseEnabled = false;
        card.m_ParentWhenDragging = m_DraggingCardParent;

        cardObj.transform.SetParent(parentSlot.transform);
        // SetParent keeps the world transform, so local scale and position are reset to put the
        // card at the slot's origin at unit size.
        cardObj.transform.localScale = Vector3.one;
        card.CurrentSlot = parentSlot;
        cardObj.transform.localPosition = Vector3.zero;
        // Slot and card point to each other, and PutCardInSlot keeps both links in step when it
        // swaps cards.
        parentSlot.CurrentCard = card;
        return card;
    }
    void Start()
    {
        m_CardInfoPopup.gameObject.SetActive(false);
        m_AvailableCardsAreaRoot.SetActive(true);
        m_SelectedCardAreaRoot.SetActive(false);
        m_CardUpgradedPopup.SetActive(false);


        RemoveChildren(m_DeckArea.transform);
        RemoveChildren(m_AvailableCardsArea.transform);

        // setup the ui
        int numCardSlots = 6;
        int deckSlotsUsed = 0;

        // Each of the six deck slots gets its index and a card object it keeps for good;
        // deckSlotsUsed equals i throughout.
        for(int i = 0; i < numCardSlots; i++)
        {
            var slotObj = GameObject.Instantiate(m_CardSlotPrefab, m_DeckArea.transform);
            var newSlot = slotObj.GetComponent<CardSlot>();
            newSlot.m_SlotIndex = deckSlotsUsed;
            m_CurrentDeckSlots.Add(newSlot);

            MakeAvailableCard(m_CurrentDeckSlots[deckSlotsUsed]);
            deckSlotsUsed++;
        }
        int cardsInDeck = 6;
        // One available slot is made per configured card, minus the six deck cards: 40 card
        // details give 34 slots, and six or fewer give none. Slots left over after filtering are
        // hidden, and cards beyond the slot count are not shown.
        int numAvailableCardSlots = GlobalConfig.Instance.GetCardDetails().Count - cardsInDeck;
        for(int i = 0, c = numAvailableCardSlots; i < c; i++)
        {
            var slotObj = GameObject.Instantiate(m_CardSlotPrefab, m_AvailableCardsArea.transform);
            // SortChildrenByName orders the slots by this numeric suffix after each refresh.
            slotObj.name = "CardSlot_" + i;
            var slot = slotObj.GetComponent<CardSlot>();
            // A value of -1 marks a slot outside the deck.
            slot.m_SlotIndex = -1;
            m_AvailableCardSlots.Add(slot);

            MakeAvailableCard(m_AvailableCardSlots[i]);
        }
        RefreshCardAreas();

        m_CurrentSortModeText.text = GetSortModeName(m_SortMode);
    }
    void PutCardInSlot(AvailableCard card, CardSlot destSlot)
    { 
        // Both cards must exist, because destSlot.CurrentCard is read without a check.
        var cardId = card.m_Card.CardId;
        var existingCardId = destSlot.CurrentCard.m_Card.CardId;

        var user = BrickWarsUser.GetLocalUser();
        int idx = user.GetCurrentDeckSlot();
        var deckIds = user.GetDeckCards(idx);
        // Only the first deck entry holding the replaced card's id changes. If no entry matches,
        // the ids are saved unchanged while the objects below are still swapped.
        for(int i = 0; i < deckIds.Length; i++)
        {
            if(deckIds[i] == existingCardId)
            {
                deckIds[i] = cardId;
                break;
            }
        }
        user.SetDeckCards(idx, deckIds);

        // The objects trade places: the moved card goes to the destination, and the displaced card
        // takes the moved card's old slot. RefreshCardAreas later reconfigures every slot from
        // saved data.
        var sourceSlot = card.CurrentSlot;
        var replacedCard = destSlot.CurrentCard;
        card.transform.SetParent(destSlot.transform);
        destSlot.CurrentCard = card;
        card.CurrentSlot = destSlot;
        if(replacedCard)
        {
            replacedCard.transform.SetParent(sourceSlot.transform);
            replacedCard.CurrentSlot = sourceSlot;
            sourceSlot.CurrentCard = replacedCard;
        }
    }

    public void OnCardDropped(AvailableCard card)
    {
        // The dragged card's position is tested as a screen point against each visible slot's
        // rectangle; hidden slots are skipped.
        var p = card.transform.position;
        CardSlot overSlot = null;

        foreach(var slot in m_CurrentDeckSlots)
        {
            if(slot.isActiveAndEnabled == false)
                continue;

            var slotRect = slot.GetComponent<RectTransform>();
            if(RectTransformUtility.RectangleContainsScreenPoint(slotRect, new Vector2(p.x, p.y)))
            {
                overSlot = slot;
                break;
            }
        }
        // These slots are checked after the deck slots, so a hit here replaces a deck-slot hit.
        foreach(var availableSlot in m_AvailableCardSlots)
        {
            if(availableSlot.isActiveAndEnabled == false)
                continue;

            var slotRect = availableSlot.GetComponent<RectTransform>();
            if(RectTransformUtility.RectangleContainsScreenPoint(slotRect, new Vector2(p.x, p.y)))
            {
                overSlot = availableSlot;
                break;
            }
        }

        // A drop away from every slot is left to the card to handle, and the current mode stays
        // on.
        if(overSlot == null)
        {
            card.OnDroppedOnEmptySpace();
        }
        else
        {
            // In replace mode the dropped object is only the temporary copy: the original
            // available card is placed, and then the copy is destroyed.
            if(m_DraggingToDeckCard != null)
            {
                PutCardInSlot(m_DraggingToDeckCard, overSlot);
                m_DraggingToDeckCard = null;
                Destroy(card.gameObject);
            }
            else
            {
                PutCardInSlot(card, overSlot);
            }

            BrickWars.Analytics.Events.ui_interact_deck_screen.Submit(BrickWars.Analytics.Events.ui_interact_deck_screen.location.drop_to_use);
            RefreshCardAreas();
            // Leaving the mode after each successful drop also pops the frame settings that were
            // pushed when the mode was entered.
            LeaveDragCardToDeckMode();
        }
    }
    void EnterDragCardToDeckMode()
    {
        m_SelectedCardAreaRoot.SetActive(true);
        m_AvailableCardsAreaRoot.SetActive(false);

        // Deck cards can't be selected while the mode is on; LeaveDragCardToDeckMode turns
        // selection back on.
        foreach(var cardSlot in m_CurrentDeckSlots)
        {
            cardSlot.CurrentCard.SelectionEnabled = false;
        }
    }
    void LeaveDragCardToDeckMode()
    {
        if(m_DraggingToDeckCard != null)
            m_DraggingToDeckCard = null;

        if(m_SelectedCardSlot != null)
        {
            if(m_SelectedCardSlot.CurrentCard != null)
            {
                // Destroys the draggable copy made in UI_EnterReplaceCardMode, so the next replace
                // starts with an empty selected slot.
                Destroy(m_SelectedCardSlot.CurrentCard.gameObject);
                m_SelectedCardSlot.CurrentCard = null;
            }
        }


        m_SelectedCardAreaRoot.SetActive(false);
        m_AvailableCardsAreaRoot.SetActive(true);
        // Turns scrolling back on after TransitionToUseCard turned it off.
        m_ScrollRect.enabled = true;


        // Runs over all six deck slots, including any hidden by the category filter.
        foreach(var cardSlot in m_CurrentDeckSlots)
        {
            cardSlot.CurrentCard.SelectionEnabled = true;
        }

        // HACK: sort of a hack because frame main settings are constantly toggling between invalidPopupsList and when they pop off the cards are reset to default state
        //    fundamentally...certain popups should just never close and we shouldn't allow other popups to substantially change state associated with those popups
        if(MainFrameController.Instance != null)
        {
            MainFrameController.Instance.PopSettings(MainFrameController.PopSettingsOptions.ApplyNow);
        }
    }
    void Update()
    {
        // Counts down once per frame. After RefreshLayout sets 2, the first Update leaves 1 and
        // the second reaches 0 and disables both grids.
        if(m_DisableGridLayoutsDelay > 0)
        {
            m_DisableGridLayoutsDelay--;
            if(m_DisableGridLayoutsDelay <= 0)
            {
                m_AvailableCardsArea.enabled = false;
                m_DeckArea.enabled = false;
            }
        }
    }

    void PopulatePlayerDeckArea(Deck deck)
    {
        List<Deck.Card> cards = new List<Deck.Card>();
        cards.AddRange(deck.m_Cards);
        // Slot order follows the filtered list. With category 1 and two type-3 cards in the deck,
        // slots 0 and 1 are shown and slots 2 to 5 are hidden.
        FilterCardList(ref cards, m_ShowCardType);

        for (int i = 0, c = m_CurrentDeckSlots.Count; i < c; i++)
        {
            if(i < cards.Count)
            {
                m_CurrentDeckSlots[i].gameObject.SetActive(true);
                m_CurrentDeckSlots[i].CurrentCard.Configure(cards[i]);

                // Deck cards can be selected but not dragged or used directly.
                m_CurrentDeckSlots[i].CurrentCard.SelectionEnabled = true;
                m_CurrentDeckSlots[i].CurrentCard.DraggingEnabled = false;
                m_CurrentDeckSlots[i].CurrentCard.UseEnabled = false;
            }
            else
            {
                m_CurrentDeckSlots[i].gameObject.SetActive(false);
            }
        }
    }

    List<Deck.Card> GetAvailableCards(Deck playerDeck, Dictionary<int, CardDetails> allCards)
    {
        var user = BrickWarsUser.GetLocalUser();
        var availableCards = new List<Deck.Card>();
        // Keeps each configured card that is not in the current deck and is allowed in decks,
        // paired with the user's level for it. The order follows the dictionary until SortCardList
        // sets it.
        foreach(var card in allCards)
        {
            var details = card.Value;
            if(playerDeck.IsInDeck(details.Id))
                continue;

            // this should filter out all the boss cards that user shouldn't pick
            if(!details.AllowedInDeck)
                continue;

            availableCards.Add(new Deck.Card(user, details, user.GetCardLevel(details.Id)));
        }

        return availableCards;
    }
    /// <summary>
    /// The final step moves unowned (level 0) cards to the end, keeping the order from the chosen
    /// mode within each group.
    /// </summary>
    void SortCardList(ref List<Deck.Card> list, SortMode sortMode)
    {
        // All comparisons are ascending. List.Sort is not stable, so cards that tie keep no fixed
        // order.
        switch(sortMode)
        {
            case SortMode.Name:
            list.Sort((Deck.Card a, Deck.Card b)=>
            {
                return a.Details.DisplayName.CompareTo(b.Details.DisplayName);
            });
            break;

            case SortMode.Cost:
            list.Sort((Deck.Card a, Deck.Card b)=>
            {
                return a.Details.ManaCost - b.Details.ManaCost;
            });
            break;

            case SortMode.Rarity:
            list.Sort((Deck.Card a, Deck.Card b)=>
            {
                return a.Details.Rarity - b.Details.Rarity;
            });
            break;

            case SortMode.Level:
            list.Sort((Deck.Card a, Deck.Card b)=>
            {
                return a.Level - b.Level;
            });
            break;
        }

        // FindAll keeps list order. Levels [2,0,1] sorted by Level become [0,1,2], and then owned
        // [1,2] plus unowned [0] give [1,2,0].
        var owned = list.FindAll((Deck.Card c) => c.Level != 0);
        owned.AddRange(list.FindAll((Deck.Card c) => c.Level == 0));
        list = owned;
    }
    void FilterCardList(ref List<Deck.Card> list, int showCardType)
    {
        var result = new List<Deck.Card>();
        int minType = 0, maxType = 2;
        if(showCardType == 1)
        {
            minType = 3;
            maxType = 3;
        }
        foreach(var card in list)
        {
            // ignore boss cards only show minions and spells
            if(card.Details.CardType >= minType && card.Details.CardType <= maxType)
            {
                result.Add(card);
            }
        }
        // Replaces the caller's list. Filtering keeps order, so sorting before filtering keeps the
        // sorted order.
        list = result;
    }
    void RefreshCardAreas()
    {
        var user = BrickWarsUser.GetLocalUser();
        // Everything is rebuilt from the user's saved deck rather than from the slot objects, so
        // the slots match saved data after each refresh.
        var deck = user.CreateCurrentDeck();
        var cards = GlobalConfig.Instance.GetCardDetails();

        PopulatePlayerDeckArea(deck);

        // available card collection
        List<Deck.Card> availableCards = GetAvailableCards(deck, cards);
        SortCardList(ref availableCards, m_SortMode);
        FilterCardList(ref availableCards, m_ShowCardType);

        for(int i = 0, c = m_AvailableCardSlots.Count; i < c; i++)
        {
            if(i < availableCards.Count)
            {
                // A card can be used only if the user holds at least one in inventory.
                bool cardUseable = user.GetInventoryItemCountById(availableCards[i].CardId) > 0;

                m_AvailableCardSlots[i].gameObject.SetActive(true);
                m_AvailableCardSlots[i].CurrentCard.Configure(availableCards[i]);

                m_AvailableCardSlots[i].CurrentCard.SelectionEnabled = true;
                m_AvailableCardSlots[i].CurrentCard.DraggingEnabled = false;
                m_AvailableCardSlots[i].CurrentCard.UseEnabled = cardUseable;
            }
            else
            {
                m_AvailableCardSlots[i].gameObject.SetActive(false);
            }
        }

        // Children are put back in name order ("CardSlot_N"). Shorter names come first, so
        // "CardSlot_2" comes before "CardSlot_10".
        SortChildrenByName(m_AvailableCardsArea.gameObject);

        // Highlights the radio button for the current deck slot.
        RadioButton.SelectButton("DeckSlot", user.GetCurrentDeckSlot());

        // card collection total
        int cardsInCollectionCount = 0;
        {
            // Counts over all deck-allowed cards whatever the category filter is; 12 owned out of
            // 40 shows "12/40".
            int cardTotal = 0;
            foreach(var kvp in cards)
            {
                var detail = kvp.Value;
                if (detail.AllowedInDeck)
                {
                    if (user.GetInventoryItemCountById(detail.Id) > 0)
                    {
                        cardsInCollectionCount++;
                    }

                    cardTotal++;
                }
            }

            m_CurrentCardCollectionTotalText.text = 
                string.Format("{0}/{1}", cardsInCollectionCount, cardTotal);
        }
        RefreshLayout();
        RefreshManaCost();
    }
    void SortChildrenByName(GameObject obj)
    {
        List<Transform> children = new List<Transform>();
        // Children are collected from the last index down, so detaching one doesn't shift the
        // indexes still to be read.
        for(int i = obj.transform.childCount - 1; i >= 0; i--)
        {
            var c = obj.transform.GetChild(i);
            children.Add(c);
            c.SetParent(null);
        }
        children.Sort(
            (Transform t1, Transform t2)=>
            {
                int byLength = t1.name.Length.CompareTo(t2.name.Length);
                return byLength != 0 ? byLength : t1.name.CompareTo(t2.name);
            });

        foreach(var c in children)
        {
            // Reattaching adds each child at the end, so the sibling order becomes the sorted
            // order.
            c.SetParent(obj.transform);
        }
    }
    void RefreshLayout()
    {
        // do the initial populate and layout for one frame
        // then disable the layout because i think the deck list is getting resized by it
        // and when we swipe, this keeps it from fighting with the swipe
        // NOTE: this makes it where a new card won't appear unless swipe left or right then back to it.
        m_AvailableCardsArea.enabled = true;
        m_DeckArea.enabled = true;

        // Update disables the grids again once this reaches 0.
        m_DisableGridLayoutsDelay = 2;
    }

    void RefreshManaCost()
    {
        var user = BrickWarsUser.GetLocalUser();
        var deck = user.CreateCurrentDeck();

        float totalCost = 0f;
        // Sums the full deck, not the filtered view, and always divides by six; costs totalling 21
        // show "3.5".
        foreach(var c in deck.m_Cards)
        {
            totalCost += c.Details.ManaCost;
        }

        var textValue = totalCost / 6f;
        m_CurrentDeckAverageCostText.text = textValue.ToString("N1");
    }

    public void UI_ShowCardDetailsPopup(Deck.Card card)
    {
        m_CardInfoPopup.Show(card);
    }

    public void UI_EnterReplaceCardMode(Deck.Card card)
    {
        // Only available slots are searched, and nothing happens if no slot's card matches.
        foreach(var c in m_AvailableCardSlots)
        {
            if(c.CurrentCard == null || c.CurrentCard.m_Card == null)
                continue;
            
            if(c.CurrentCard.m_Card == card)
            {
                UI_EnterReplaceCardMode(c.CurrentCard);
                return;
            }
        }
    }

    public void UI_EnterReplaceCardMode(AvailableCard availableCard)
    { 
        // Remembered so that OnCardDropped places this original card rather than the copy.
        m_DraggingToDeckCard = availableCard;

        // The user drags this copy in the selected slot, and it can't be selected.
        var draggingCard = MakeAvailableCard(m_SelectedCardSlot);
        draggingCard.Configure(availableCard.m_Card);
        draggingCard.DraggingEnabled = true;
        draggingCard.SelectionEnabled = false;

        // HACK: similar hack to close card info popup
        if(MainFrameController.Instance != null)
        {
            var settings = new MainFrameController.FrameMainSettings();
            settings.m_SwipieEnabled = false;
            settings.m_ShowBackgroundScene = true;
            // Swiping stays off while the mode is on, and LeaveDragCardToDeckMode pops these
            // settings.
            MainFrameController.Instance.PushSettings(settings);
        }
        StartCoroutine(TransitionToUseCard());
    }

    IEnumerator TransitionToUseCard()
    {
        // A normalized vertical position of 1 is the top of the scroll area.
        float targetPos = 1f;

        // initial state
        m_ScrollRect.verticalNormalizedPosition = targetPos;

        m_ScrollRect.enabled = false;

        // StartCoroutine runs up to the first yield at once, so the mode is entered within the
        // UI_EnterReplaceCardMode call; the coroutine then ends after one frame.
        EnterDragCardToDeckMode();
        yield return null;
    }
    /// <summary>
    /// Cancelling leaves the mode without touching deck data. The copy is destroyed and the
    /// original card stays where it is.
    /// </summary>
    public void UI_CancelSelectCardMode()
    {
        // reset
        LeaveDragCardToDeckMode();
    }
    public void UI_SelectDeckIndex(int index)
    {
        // The deck_slot_1 location value plus index relies on the deck locations being consecutive in
        // the enum.
        BrickWars.Analytics.Events.ui_interact_deck_screen.Submit(BrickWars.Analytics.Events.ui_interact_deck_screen.location.deck_slot_1 + index);
        var user = BrickWarsUser.GetLocalUser();
        // The chosen slot is saved first so that the refresh builds that deck.
        user.SetCurrentDeckSlot(index);

        RefreshCardAreas();
    }
    public void UI_SelectCardCategory(int category)
    {
        // The category number is cast straight to the analytics location, so the two sets of
        // values must match.
        BrickWars.Analytics.Events.ui_interact_deck_screen.Submit((BrickWars.Analytics.Events.ui_interact_deck_screen.location)category);
        m_ShowCardType = category;
        RefreshCardAreas();
    }
    public void UI_CycleCardSortMode()
    {
        BrickWars.Analytics.Events.ui_interact_deck_screen.Submit(BrickWars.Analytics.Events.ui_interact_deck_screen.location.sort_cards);

        // Cycles Name, Level, Rarity, Cost and back to Name.
        switch(m_SortMode)
        {
            case SortMode.Name: m_SortMode = SortMode.Level; break;
            case SortMode.Level: m_SortMode = SortMode.Rarity; break;
            case SortMode.Rarity: m_SortMode = SortMode.Cost; break;
            case SortMode.Cost: m_SortMode = SortMode.Name; break;
        }
        m_CurrentSortModeText.text = GetSortModeName(m_SortMode);
        RefreshCardAreas();
    }
}
