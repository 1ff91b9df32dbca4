using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Three unit slots plus one "next" card are drawn in turn from the source deck. Block cards never
/// enter the unit slots and are instead picked at random by DrawBlockCard.
/// </summary>
public class Hand
{
    List<Deck.Card> m_BlockCards = new List<Deck.Card>();

    Deck  m_SourceDeck;
    
    private Deck.Card[] m_UnitCards = new Deck.Card[Constants.HandSize];
    private Deck.Card   m_NextUnitCard;
    private int         m_UnitDeckIndex;
    
    public Hand(Deck fromDeck)
    {
        m_SourceDeck = fromDeck;

        // draw 3 cards and 1 next card
        for (int i = 0; i < m_UnitCards.Length; ++i)
        {
            // Each draw skips cards already held, so the four starting cards differ whenever the
            // deck has enough unit cards.
            m_UnitCards[i] = DrawUnitCardFromDeck();
        }

        m_NextUnitCard = DrawUnitCardFromDeck();

        // store block cards:
        for( int i = 0; i < fromDeck.m_Cards.Count; ++i )
        {
            if( fromDeck.m_Cards[i].Details.CardType == CardDetails.CardTypeBlock  )
            {
                m_BlockCards.Add( fromDeck.m_Cards[i] );
            }
        }
    }

    public int NumUnitCards()
    {
        return m_UnitCards.Length;
    }

    public Deck.Card GetUnitCard(int inSlot)
    {
        return m_UnitCards[inSlot];
    }
    public Deck.Card GetNextUnitCard()
    {
        return m_NextUnitCard;
    }

    public int DrawBlockCard( ref fgRandom randomSource )
    {
        // Throws if the deck holds no block cards, since the list is empty.
        return m_BlockCards[randomSource.NextInt( 0, m_BlockCards.Count )].Details.Id;
    }

    public void DrawUnitCard(int slot)
    {
        m_UnitCards[slot] = DrawUnitCard();
    }

	
	// DEBUG
	public void ForceCardInSlot( int cardId, int cardLevel, int slot )
	{
		CardDetails details = GlobalConfig.Instance.GetCardDetails( cardId );
		
		if( details == null )
		{
			Debug.LogError( "Invalid card ID" );
			return;
		}
		
		Deck.Card card = new Deck.Card( BrickWarsUser.GetLocalUser(), details, cardLevel );
		
		// Slots 0 to 2 are the hand, and any higher slot replaces the next card.
		if(slot < Constants.HandSize)
        {
			m_UnitCards[slot] = card;
        }
		else
        {
			m_NextUnitCard = card;
        }
	}
    
    /// <summary>
    /// The card shown as "next" moves into the hand and a new next card is drawn, so the preview
    /// always matches the following draw.
    /// </summary>
    Deck.Card DrawUnitCard()
    {
        // handling for blocks that don't appear in the hand
        if (m_NextUnitCard == null)
        {
            m_NextUnitCard = DrawUnitCardFromDeck();
        }
        
        Deck.Card returnCard = m_NextUnitCard;
        m_NextUnitCard = DrawUnitCardFromDeck();

        return returnCard;
    }

    /// <summary>
    /// Scans the deck circularly starting from m_UnitDeckIndex. The index advances by one per
    /// successful draw, not to the position of the card found.
    /// </summary>
    Deck.Card DrawUnitCardFromDeck()
    {
        int deckCount = m_SourceDeck.m_Cards.Count;
        
        // Ending at start + deckCount means every deck position is tried exactly once.
        for (int i = m_UnitDeckIndex, count = m_UnitDeckIndex + deckCount; i < count; ++i)
        {
            int wrappedDeckIndex = i % deckCount;
            
            // don't show blocks in the hand
            if (Identifiers.IsBlockCardId( m_SourceDeck.m_Cards[wrappedDeckIndex].Details.Id )) continue;

            // don't show what's currently in hand in the next card slot
            if (IsUnitCardInHand( m_SourceDeck.m_Cards[wrappedDeckIndex].Details.Id) ) continue;

            // don't show what's currently next to be drawn in the hand
            if (IsNextUnitCard(m_SourceDeck.m_Cards[wrappedDeckIndex].Details.Id)) continue;

            m_UnitDeckIndex++;
            return m_SourceDeck.m_Cards[wrappedDeckIndex];
        }

        // hmm, if we got to here we were unable to draw a card that wasn't NextUnit or in hand.
        // this means the deck has less cards in it than the count of unit slots + next unit
        // just draw whatever

        for( int i = 0; i < m_SourceDeck.m_Cards.Count; ++i )
        {
            if (Identifiers.IsBlockCardId( m_SourceDeck.m_Cards[i].CardId)) continue;

            return m_SourceDeck.m_Cards[i];
        }
        
        // Reached only if the deck holds nothing but blocks, in which case a block is returned. An
        // empty deck throws on this line, or at the modulo above.
        return m_SourceDeck.m_Cards[0];
    }

    public bool IsNextUnitCard(int cardId)
    {
        return m_NextUnitCard != null && m_NextUnitCard.CardId == cardId;
    }

    /// <summary>
    /// This also checks the next card, so IsNextUnitCard on its own is redundant in the draw loop
    /// but harmless.
    /// </summary>
    public bool IsUnitCardInHand(int cardId)
    {
        foreach (Deck.Card cardInHand in m_UnitCards)
        {
            if (cardInHand == null) continue;

            if (cardInHand.Details.Id == cardId)
            {
                return true;
            }
        }

        if(m_NextUnitCard == null) return false;
        return m_NextUnitCard.Details.Id == cardId;
    }

	// DEBUG
	public void ForceUnitCard( int cardId, int withLevel )
	{
		m_SourceDeck.ForceCard( cardId, withLevel );

        for( int i = 0; i < m_UnitCards.Length; ++i )
        {
            m_UnitCards[i] = DrawUnitCardFromDeck();
        }

        m_NextUnitCard = DrawUnitCardFromDeck();
	}


    public void PopulateUI(ref UnitButton[] unitButtons, ref UnitButton nextUnitButton)
    {
        // Assumes there are at least three buttons, matching the fixed size of m_UnitCards.
        for(int i = 0; i < Constants.HandSize; ++i)
        {
            unitButtons[i].Configure(m_UnitCards[i]);
        }
        nextUnitButton.Configure(m_NextUnitCard);
    }
}
