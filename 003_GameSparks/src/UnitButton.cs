using UnityEngine;
using DG.Tweening;
using TMPro;

/// <summary>
/// This is an instance of a button that the player can use to deploy a troop on the board.
/// </summary>
[RequireComponent(typeof(NextCardAnimator))]
public class UnitButton : BaseDeployButton
{
    [Header("GameObject Links")]
    [Tooltip("This text object will be populated with the amount of mana required to use this card.")]
    public TextMeshProUGUI m_CostDisplay;
    [Tooltip("This text object will be populated with the amount of wall damage this unit can cause")]
    public TextMeshProUGUI m_WallDamageDisplay;
    [Tooltip("This Object will be disabled when this card cannot cause wall damage")]
    public GameObject m_WallDamageRoot;
    [Tooltip("Which slot this button represents")]
    public int m_CardSlot;
    [Tooltip("Setter for the card border colour")]
    public ColourSetter m_BorderColourSetter;

    [HideInInspector]
    public Deck.Card m_DeckCard;

    UnitPlaceIndictor m_UnitPlacementIndicator;

    protected override void ShowPlacementIndicator()
    {        
        if (m_UnitPlacementIndicator == null)
        {
            // The placement indicator is shared; this button keeps a reference only while it owns
            // it, and hiding cancels it and gives it up.
            UnitPlaceIndictor.s_Instance.Init(this);
            m_UnitPlacementIndicator = UnitPlaceIndictor.s_Instance;
        }
    }

    protected override void HidePlacementIndicator()
    {        
        if (m_UnitPlacementIndicator != null)
        {
            UnitPlaceIndictor.s_Instance.Cancel();
            m_UnitPlacementIndicator = null;
        }
    }
    
    protected override bool WantCallToAction()
    {
        if (m_DisableInput)
            return false;

        Player player = Player.GetLocalPlayer();
        if (player == null)
            return false;

        GameManager gameManager = GameManager.s_Instance;
        if (gameManager == null)
            return false;

        // The prompt appears only when mana is at the maximum.
        return player.Mana >= gameManager.MaxMana;
    }

    protected override float GetReadyFraction()
    {
        if (m_DisableInput)
        {
            return 0;
        }

        if (m_DeckCard == null)
            return 0;

        Player player = Player.GetLocalPlayer();
        if (player == null)
            return 0;

        // The fraction still missing; with 3 mana and a cost of 4 it returns 1 - 0.75 = 0.25, and
        // it clamps to 0 once mana reaches the cost.
        float manaFraction = (float)player.Mana / m_DeckCard.Details.ManaCost;
        return Mathf.Clamp01(1.0f - manaFraction);
    }

    protected override void OnSelectCard()
    {
        // show the mana this card will cost
        ManaCastIndicator.s_Instance.ShowCost(m_DeckCard.Details.ManaCost);

        // Show the area that is valid for placement
        GameInputManager.Instance.ShowPlacementAreaUI(m_DeckCard.Details.PlacementOptions.m_CanPlaceOnOwnSide, m_DeckCard.Details.PlacementOptions.m_CanPlaceOnEnemySide);
    }

    protected override void OnDeselectCard()
    {
        ManaCastIndicator.s_Instance.HideCost();

        // Hide the placement area
        GameInputManager.Instance.HidePlacementAreaUI();
    }

    protected override bool CanAffordToCast()
    {
        if (m_DisableInput)
        {
            return false;
        }

        if (m_DeckCard == null)
            return false;

        // Do any client side checks we can before we go any further
        // Makes sure we have enough mana to cast this
        Player player = Player.GetLocalPlayer();
        // Uses the integer mana, so a partly filled point does not count toward the cost.
        return player && !(player.ManaInt < m_DeckCard.Details.ManaCost);
    }

    public void Configure(Deck.Card deckCard)
    {
        if (deckCard == null)
            return;

        m_DeckCard = deckCard;

        if(m_CostDisplay != null)
            m_CostDisplay.text = m_DeckCard.Details.ManaCost.ToString();

        if (m_WallDamageDisplay != null)
            m_WallDamageDisplay.text = m_DeckCard.Details.WallDamage.ToString();

        // The wall damage section is shown only when the card's WallDamage value is nonzero.
        if (m_WallDamageRoot != null)
            m_WallDamageRoot.SetActive(m_DeckCard.Details.WallDamage != 0);
        
        if (m_UnitImage)
            m_UnitImage.overrideSprite = m_DeckCard.Details.Card;

        if (m_BorderColourSetter != null)
            m_BorderColourSetter.SetColour( GlobalConfig.Instance.GetRaritySettings( deckCard.Details.Rarity ).m_ColourName );

        OnButtonConfigChanged();
    }

    public override void OnUsed()
    {
        OnDeselectCard();

        ReturnToDock();
        // Animate the used card moving to the slot it sits in
        Deck.Card nextCard = GameManager.s_Instance.m_NextUnit.m_DeckCard;
        NextCardAnimator dockToSlot = GetComponent<NextCardAnimator>();
        dockToSlot.BeginAnimation(nextCard);
        
        // Deal a new card in to the next spot
        Player player = Player.GetLocalPlayer();
        // Drawing refills this slot from the hand, then both this button and the next-card preview
        // are set up again from the new hand.
        player.CurrentHand.DrawUnitCard(m_CardSlot);
        Configure(player.CurrentHand.GetUnitCard(m_CardSlot));
        GameManager.s_Instance.m_NextUnit.Configure(player.CurrentHand.GetNextUnitCard());        
        base.OnUsed();
    }
}
