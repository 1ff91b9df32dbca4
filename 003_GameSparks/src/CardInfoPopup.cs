/*
 * Fills a popup with one card's details and handles its Use and Upgrade buttons. Show stores the
 * card in m_Card, calls RefreshUI to fill the header, card visual, stat table with next-level
 * deltas, crafting recipe and button states, then opens the PopupBase on the same GameObject.
 * UI_UseCard and UI_UpgradeCard act on that stored card. A successful server upgrade dismisses
 * this popup, opens the upgraded-card popup and submits one spend event per currency cost.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using BrickWars.Analytics.Events;

public class CardInfoPopup : MonoBehaviour
{
    // Card Header
    [Header("Card Header")]
    public TextMeshProUGUI m_Title;
    public TextMeshProUGUI m_CardTypeText;
    public TextMeshProUGUI m_CardRarityText;
    public TextMeshProUGUI m_Description;

    // Card
    public GameObject m_CardPrefab;
    public GameObject m_CardContainer;
    /// <summary>
    /// Created on the first RefreshUI from m_CardPrefab under m_CardContainer, then reused by later
    /// Show calls so card instances do not pile up.
    /// </summary>
    private CardVisuals m_CardVisuals;

    // Card Data Table
    [Header("Card Data Table")]
    public CardInfoPopupDataItem m_AttackData;
    public CardInfoPopupDataItem m_AttackSpeedData;
    public CardInfoPopupDataItem m_WallDamageData;
    public CardInfoPopupDataItem m_HitPointsData;
    public CardInfoPopupDataItem m_MoveSpeedData;
    public CardInfoPopupDataItem m_RadiusData;
    public CardInfoPopupDataItem m_DurationData1;
    public CardInfoPopupDataItem m_DurationData2;
    /// <summary>
    /// This row shows card.Level, plus "+1" when the card can still be upgraded.
    /// </summary>
    public CardInfoPopupDataItem m_brickLevelData;

    // Popups
    [Header("Card Popup Links")]
    public ColourSetter m_RarityColourSetter;

    // LayoutGroup
    public LayoutGroup m_LayoutGroup;

    // Crafting Recipe
    public CraftingRecipeDisplay m_CraftingRecipeDisplay;

    // Buttons
    public BasicButton m_UpgradeButton;
    public BasicButton m_UseButton;

    // Currency display
    public CardUpgradeFailedPopup m_UpgradeFailedPopup;
    /// <summary>
    /// Receives the coin cost of the next level, formatted with N0.
    /// </summary>
    public TextMeshProUGUI m_UpgradeCostText;

    // Ref to card
    private Deck.Card m_Card;

    /// <summary>
    /// Show Card Info
    /// </summary>
    public void Show(Deck.Card card)
    {
        // m_Card must be set before RefreshUI, because RefreshUI reads m_Card.CardId for the use
        // button while taking its other values from the card argument.
        m_Card = card;
        RefreshUI(m_Card);

        PopupBase popupBase = GetComponent<PopupBase>();
        popupBase.ShowPopup();

        new card_management().Submit(card_management.event_type.view_info, m_Card.CardId);
    }

    void OnDisable()
    {
        // Runs whenever this component is disabled, whatever the cause, so a close event can
        // follow a use or level_up event.
        ui_interact_card_info.Submit(ui_interact_card_info.location.close);
    }
    
    /// <summary>
    /// Get Speed As String
    /// </summary>
    private string GetSpeedAsString(float multiplier)
    {
        // The thresholds are exclusive upper bounds: 0.5 gives "Slow", 1.0 gives "Medium", 1.25
        // gives "Fast" and 1.5 gives "Very Fast".
        if(multiplier < 0.5) return "Very Slow";
        if(multiplier < 0.75) return "Slow";
        if(multiplier < 1.25) return "Medium";
        if(multiplier < 1.5) return "Fast";
        return "Very Fast";
    }

    /// <summary>
    /// Returns whether the player can afford to upgrade the given card
    /// Provided the given card can be upgraded
    /// </summary>
    private bool CanAffordUpgrade(Deck.Card card)
    {
        // The max-level check comes first, so the user is never asked about a level that has no
        // data.
        if(!CanUpgradeCard(card))
        {
            return false;
        }
        BrickWarsUser user = BrickWarsUser.GetLocalUser();
        return user.CanAffordCardUpgrade(card);
    }
    
    /// <summary>
    /// Returns whether the player can upgrade the given card (i.e. the card is not at max level)
    /// </summary>
    private bool CanUpgradeCard(Deck.Card card)
    {
        // The card is upgradeable only while the level table has an entry keyed Level+1; for
        // example, if no key 6 exists, a level 5 card reports false.
        return card.Details.m_LevelData.ContainsKey(card.Level + 1);
    }

    /// <summary>
    /// Use This Card
    /// </summary>
    public void UI_UseCard()
    {
        PopupBase popupBase = GetComponent<PopupBase>();
        // The popup is dismissed before replace mode starts, so the card select screen takes over
        // with this popup closed.
        popupBase.OnDismiss();

        // Invoke the card use process
        CardSelectScreenManager.Instance.UI_EnterReplaceCardMode(m_Card);

        ui_interact_card_info.Submit(ui_interact_card_info.location.use);
    }


    /// <summary>
    /// Upgrade This Card
    /// </summary>
    public void UI_UpgradeCard()
    {
        // The interaction is submitted before any check, so it is recorded even when m_Card is
        // null or the upgrade cannot be afforded.
        ui_interact_card_info.Submit(ui_interact_card_info.location.level_up);

        if(m_Card == null)
        {
            return;
        }

        // If we cannot afford to upgrade, display the failed to upgrade popup
        if(!CanAffordUpgrade(m_Card))
        {
            // When the card is at max level or unaffordable, the failed popup handles the feedback
            // and the button's input is left untouched.
            m_UpgradeFailedPopup.Display(m_Card);
            return;
        }

        // Disable the input just in case
        m_UpgradeButton.DisableInput();
        
        // Upgrade the card on the server
        Backend.Instance.UpgradeCard(m_Card.CardId,
            ()=>{
                // Dismiss the popup
                PopupBase popupBase = GetComponent<PopupBase>();
                // The code from here runs only in the success callback passed to
                // Backend.UpgradeCard.
                popupBase.OnDismiss();
                
                // Show card upgraded popup
                CardSelectScreenManager.Instance.m_CardUpgradedPopup.gameObject.SetActive(true);
                // The popup object is activated first because GetComponentInChildren without
                // includeInactive only finds components on active objects.
                CardUpradedPopup uiCardUpgradedPopup = CardSelectScreenManager.Instance.m_CardUpgradedPopup.GetComponentInChildren<CardUpradedPopup>();
                uiCardUpgradedPopup.Show(m_Card);

                // spend analytics
                CardUpgradeTable.Row.LevelData levelData = m_Card.Details.m_LevelData[m_Card.Level];
                // Costs come from the level entry keyed by m_Card.Level at callback time; one
                // spend event is sent per currency, each tagged with the card id and level.
                foreach (KeyValuePair<string,int> currencyCost in levelData.currency_cost)
                {
                    new spend_card_upgrade(CurrencyIdToAnalyticsCode(currencyCost.Key), currencyCost.Value, m_Card.CardId, m_Card.Level).Submit();
                }
            }
        );
    }

    private static spend.currency CurrencyIdToAnalyticsCode(string currencyId)
    {
        // Only the coin and gem ids are mapped; any other id logs an error and falls back to
        // coins, so the event is still sent.
        if (currencyId == Constants.CoinId) return spend.currency.coins;
        if (currencyId == Constants.GemsId) return spend.currency.gems;

        Debug.LogError("unknown currency code for analytics: " + currencyId);
        return spend.currency.coins;
    }

    /// <summary>
    /// Refresh the given UI with the given card
    ///      "rarity_colour" - [COLOUR_REPLACEMENT]
    ///      "rarity_name" - [RARITY_REPLACMENT]
    ///      "upgrade_alert" - [SHOW_IF_COULD_UPGRADE]
    ///      "card_title" - [CARD_NAME_REPLACEMENT]
    /// </summary>
    private void RefreshUI(Deck.Card card)
    {
        // nextLevel drives both the stat deltas and the level-data lookup for the recipe and coin
        // cost.
        int nextLevel = card.Level + 1;
        bool bCanUpgrade = CanUpgradeCard(card);
        // This is false at max level as well as when funds are short, because CanAffordUpgrade
        // checks CanUpgradeCard first.
        bool bCanAffordUpgrade = CanAffordUpgrade(card);

        // Enable all the enabled by card details objects
        EnableByCardDetails[] enabledByCardDetails = GetComponentsInChildren<EnableByCardDetails>();
        // GetComponentsInChildren without includeInactive returns only active objects, so only
        // those receive the card id.
        foreach (EnableByCardDetails enableByCardDetails in enabledByCardDetails)
        {
            enableByCardDetails.CardId = card.CardId;
        }
                
        // Create the card visuals
        if(m_CardVisuals == null)
        {
            GameObject cardVisuals = Instantiate(m_CardPrefab, m_CardContainer.transform);
            cardVisuals.transform.localPosition = Vector3.zero;
            // includeInactive is true, so the CardVisuals component is found even if its object
            // starts inactive.
            m_CardVisuals = cardVisuals.GetComponentInChildren<CardVisuals>(true);
        }
        m_CardVisuals.Populate(card, bCanAffordUpgrade);

        // Update the title
        m_Title.text = card.Details.DisplayName;

        // Update the description
        m_Description.text = string.Format("{0}", card.Details.DescriptionText);

        // Update card type
        if(m_CardTypeText != null)
        {
            m_CardTypeText.text = card.Details.CardTypeText;
        }

        // Update card rarity
        if(m_CardRarityText != null)
        {
            GlobalConfig.Rarity rarityConfig = GlobalConfig.Instance.GetRaritySettings(card.Details.Rarity);
            m_CardRarityText.text = rarityConfig.m_DisplayName;
        }

        // Each row's visibility depends only on whether its CardStat is in the card's
        // VisibleStats.
        bool showAttackData = ShowAttackData(card);
        bool showAttackSpeedData = ShowAttackSpeedData(card);
        bool showWallDamageData = ShowWallDamageData(card);
        bool showHitPointsData = ShowHitPointsData(card);
        bool showMoveSpeedData = ShowMoveSpeedData(card);
        bool showRadiusData = ShowRadiusData(card);
        bool showDurationData1 = ShowDuration1Data(card);
        bool showDurationData2 = ShowDuration2Data(card);
        bool showUpgradeBrickLevel = ShowUpgradeBrickLevel(card);
        
        // These stay null when the card cannot be upgraded, and are passed to Setup as null.
        string upgradeAtkString = null;
        string upgradeHpString = null;
        string upgradeDur1String = null;
        string upgradeDur2String = null;
        string upgradeBrickLvString = null;


        if(bCanUpgrade)
        {
            // Casting to int truncates fractions. For example, next attack 120.7 and current 100.2
            // become 120 and 100, giving "+20".
            int nextAttack = (int)card.Details.GetAttack(nextLevel);
            int nextHitPoints = (int)card.Details.GetHitPoints(nextLevel);
            float nextDuration1 = (float)card.Details.GetDuration_1(nextLevel);
            float nextDuration2 = (float)card.Details.GetDuration_2(nextLevel);


            // Current values come from the card itself and next values from its Details at
            // nextLevel; durations use N2, so a 0.5 gain shows "+0.50sec" under the current
            // culture.
            int currentAttack = (int)card.Attack;
            int currentHitpoints = (int)card.HitPoints;
            float currDuration_1 = (float)card.Duration_1;
            float currDuration_2 = (float)card.Duration_2;

            int upgradeAtk = nextAttack - currentAttack;
            int upgradeHp = nextHitPoints - currentHitpoints;
            float upgradeDur1 = nextDuration1 - currDuration_1;
            float upgradeDur2 = nextDuration2 - currDuration_2;

            upgradeAtkString = "+" + upgradeAtk.ToString();
            upgradeHpString = "+" + upgradeHp.ToString();
            upgradeDur1String = "+" + upgradeDur1.ToString("N2")+"sec";
            upgradeDur2String = "+" + upgradeDur2.ToString("N2")+"sec";
            // The brick level row always shows "+1" when an upgrade exists.
            upgradeBrickLvString = "+" + 1;
        }

        // Update the attack stats
        m_AttackData
            .Setup(showAttackData,
                   string.Format("{0}", (int)card.Attack),
                   upgradeAtkString);
        m_HitPointsData
            .Setup(showHitPointsData,
                   string.Format("{0}", (int)card.HitPoints),
                   upgradeHpString);
        m_DurationData1
            .Setup(showDurationData1,
                   ((float)card.Duration_1).ToString("N2"),
                   upgradeDur1String);
        m_DurationData2
            .Setup(showDurationData2,
                   ((float)card.Duration_2).ToString("N2"),
                   upgradeDur2String);
        // Attack speed shows the cooldown time in seconds and has no upgrade column.
        m_AttackSpeedData
            .Setup(showAttackSpeedData,
                ((float)card.Details.AttackCooldownTime).ToString("N2") + " seconds");
        m_WallDamageData
            .Setup(showWallDamageData,
                string.Format("{0}", card.Details.WallDamage));

        // Update the unit stats
        
        m_MoveSpeedData
            .Setup(showMoveSpeedData,
                string.Format("{0}", GetSpeedAsString((float)card.Details.MoveSpeedMultiplier)));
        // The radius row shows the fixed text "1.0", whatever the card is.
        m_RadiusData
            .Setup(showRadiusData,
                string.Format("{0}", "1.0"));
        m_brickLevelData
            .Setup(showUpgradeBrickLevel,
                card.Level.ToString(),
                upgradeBrickLvString);
                
        // Rows are toggled above, which changes sizes, so the layout is marked for rebuild.
        LayoutRebuilder.MarkLayoutForRebuild(m_LayoutGroup.transform as RectTransform);

        // Create a crafting recipe
        CraftingRecipe craftingRecipe = new CraftingRecipe();

        // Can upgrade the card
        if ((nextLevel > card.Details.m_LevelData.Count) || nextLevel == 1){
            // The button is hidden when nextLevel exceeds the entry count (five entries and Level
            // 5 give 6 > 5) or when the card is at Level 0. This test uses Count, not the key
            // lookup that CanUpgradeCard uses.
            m_UpgradeButton.gameObject.SetActive(false);
        }else{
            // Item cost keys are parsed as integer item ids, and Int32.Parse throws on a
            // non-numeric key. Indexing currency_cost by the coin id throws if that level has no
            // coin entry.
            m_UpgradeButton.gameObject.SetActive(true);
            // We need the number of this card we currently have
            CardUpgradeTable.Row.LevelData levelData = card.Details.m_LevelData[nextLevel];
            foreach (KeyValuePair<string,int> itemCost in levelData.item_cost)
            {
                craftingRecipe.m_Ingredients.Add(new CraftingRecipe.Ingredient(Int32.Parse(itemCost.Key), itemCost.Value));
            }
            // set up button label
            m_UpgradeCostText.text = levelData.currency_cost[Constants.CoinId].ToString("N0");
        }

        // m_UseButton is optional.
        if (m_UseButton != null)
        {
            BrickWarsUser localUser = BrickWarsUser.GetLocalUser();
            int[] deck = localUser.GetDeckCards(localUser.GetCurrentDeckSlot());
            // This uses m_Card rather than the card argument; they are the same object when
            // RefreshUI is called from Show.
            var cardNotInDeck = Array.IndexOf(deck, m_Card.CardId) == -1;
            var cardLevelAllowsUse = card.Level != 0;

            bool bUseButtonActive = cardNotInDeck && cardLevelAllowsUse;
            // Use is offered only for a card that is not in the current deck slot and is not at
            // Level 0.
            m_UseButton.gameObject.SetActive(bUseButtonActive);
        }
        // When the upgrade button is hidden, the recipe is populated with no ingredients.
        m_CraftingRecipeDisplay.Populate(craftingRecipe);

        
    }

    /// <summary>
    /// Each Show* method below tests one CardStat in the card's VisibleStats, and RefreshUI passes
    /// the result to the matching row.
    /// </summary>
    public bool ShowAttackData(Deck.Card card)
    {
        return card.Details.VisibleStats.Contains(CardStat.Attack);
    }

    public bool ShowAttackSpeedData(Deck.Card card)
    {
        return card.Details.VisibleStats.Contains(CardStat.AttackCooldown);
    }

    public bool ShowWallDamageData(Deck.Card card)
    {
        return card.Details.VisibleStats.Contains(CardStat.WallDamage);
    }

    public bool ShowHitPointsData(Deck.Card card)
    {
        return card.Details.VisibleStats.Contains(CardStat.HitPoints);
    }

    public bool ShowMoveSpeedData(Deck.Card card)
    {
        return card.Details.VisibleStats.Contains(CardStat.MoveSpeed);
    }

    public bool ShowRadiusData(Deck.Card card)
    {
        return card.Details.VisibleStats.Contains(CardStat.Radius);
    }
    
    public bool ShowDuration1Data(Deck.Card card)
    {
        return card.Details.VisibleStats.Contains(CardStat.Duration1);
    }

    public bool ShowDuration2Data(Deck.Card card)
    {
        return card.Details.VisibleStats.Contains(CardStat.Duration2);
    }

    public bool ShowUpgradeBrickLevel(Deck.Card card)
    {
        return card.Details.VisibleStats.Contains(CardStat.SpawnedBrickLevel);
    }
}
