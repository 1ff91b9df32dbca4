/*
 * Keeps the attached button's badge equal to the number of deck-allowed cards the local user can
 * afford to upgrade. The component's enabled flag acts as a dirty flag: bank and inventory events
 * set it, and the next Update recounts and clears it again. One recount therefore covers any
 * number of changes in a frame.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BasicButton))]
public class CardUpgradeNotificationSetter : MonoBehaviour 
{
    public BasicButton m_TargetButton;

    //---------------------------------------------------------------------------
    void Awake()
    {
        m_TargetButton = GetComponent<BasicButton>();

        BrickWarsUser localUser = BrickWarsUser.GetLocalUser();
        // Subscribing in Awake and unsubscribing in OnDestroy keeps these events arriving while
        // the component is disabled, which is what wakes it up.
        localUser.OnBankChanged += OnBankChanged;
        localUser.OnInventoryChanged += OnInventoryChanged;
    }

    //---------------------------------------------------------------------------
    void OnDestroy()
    {
        BrickWarsUser localUser = BrickWarsUser.GetLocalUser();
        localUser.OnBankChanged -= OnBankChanged;
        localUser.OnInventoryChanged -= OnInventoryChanged;
    }

    //---------------------------------------------------------------------------
    void OnBankChanged(BrickWarsUser user)
    {
        enabled = true; // do an update next frame
    }

    //---------------------------------------------------------------------------
    void OnInventoryChanged(BrickWarsUser user)
    {
        enabled = true; // do an update next frame
    }

    //---------------------------------------------------------------------------
    void Update()
    {
        BrickWarsUser user = BrickWarsUser.GetLocalUser();

        int numCanUpgarde = 0;
        Dictionary<int, CardDetails> allCards = GlobalConfig.Instance.GetCardDetails();
        foreach(var cardPair in allCards)
        {
            if(cardPair.Value.AllowedInDeck == false)
                continue;   // not using this card at all

            // Each card is tested at the user's current level for it. For example, three allowed
            // cards with two affordable upgrades give a badge of 2.
            var cardToTest = new Deck.Card(user, cardPair.Value, user.GetCardLevel(cardPair.Key));

            if(user.CanAffordCardUpgrade(cardToTest))
            {
                ++numCanUpgarde;
            }
        }

        m_TargetButton.NotificationCount = numCanUpgarde;

        enabled = false;
    }
}
