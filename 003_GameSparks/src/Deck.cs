/*
 * A player's deck as a list of Card entries, each pairing fixed CardDetails with a level and
 * caching that level's attack, hit points and durations. Setting Level recomputes the cache, and a
 * card built with a user subscribes to that user's inventory changes, re-reads its level and
 * raises OnCardChanged. Deck offers lookups by id, an in-place shuffle and a debug routine that
 * fills the deck with copies of one card; Hand draws unit cards from the list in order.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using FixMath.NET;

public class Deck
{
	public class Card
	{
        public delegate void CardChanged(Card card);
        public event CardChanged OnCardChanged;

		private CardDetails m_Details;
		private int m_Level;

		public Card( BrickWarsUser user, CardDetails details, int level )
		{
			m_Details = details;
			// Assigned through the property so the cached stats are filled before the card is
			// used.
			Level = level;
            
            if( user == null )
			{
				return;
			}
			user.OnInventoryChanged += OnInventoryChanged;
		}

        public int Level
        {
            get
            { return m_Level; }
            set
            { m_Level = value;
                UpdateCachedValues();
            }
        }


        public int CardId
		{
			get { return m_Details.Id; }
		}

		public string CardDisplayName
		{
			get { return m_Details.DisplayName; }
		}
        
        public CardDetails Details
        {
            get { return m_Details; }
        }

        public Fix64 Attack;
        public Fix64 HitPoints;
        public Fix64 Duration_1;
        public Fix64 Duration_2;
        
		private void OnInventoryChanged( BrickWarsUser user )
		{
			Level = user.GetCardLevel( m_Details.Id  );

			if( OnCardChanged != null )
			{
				OnCardChanged( this );
			}
		}


        /// <summary>
        /// Returns the first arena whose unlock list contains the id, searching in the order
        /// GetAllArenaDetails returns, or null when none does.
        /// </summary>
        public static ArenaDetails GetArenaForCard(int cardId)
        {
            List<ArenaDetails> arenas = GlobalConfig.Instance.GetAllArenaDetails();

            foreach(ArenaDetails arena in arenas)
            {
                foreach(int arenaCardId in arena.UnlockCardIds)
                {
                    if(arenaCardId == cardId)
                    {
                        return arena;
                    }
                }
            }
            return null;
        }

        void UpdateCachedValues()
        {
            // Level 0 zeroes the stats without touching m_LevelData.
            if (m_Level == 0)
            {
                Attack = Fix64.Zero;
                HitPoints = Fix64.Zero;
                Duration_1 = Fix64.Zero;
                Duration_2 = Fix64.Zero;
                return;
            }

            Attack = m_Details.GetAttack(m_Level);
            HitPoints = m_Details.GetHitPoints(m_Level);
            Duration_1 = m_Details.GetDuration_1(m_Level);
            Duration_2 = m_Details.GetDuration_2(m_Level);
        }
    }

	public List<Card> m_Cards;

    public bool IsInDeck(int cardId)
    {
        foreach (Card card in m_Cards)
        {
            if (card.Details.Id == cardId)
            {
                return true;
            }
        }
        return false;
    }

    public void Shuffle()
    {
        Shuffle(m_Cards);
    }

	// DEBUG
    public void ForceCard(int cardId, int level)
    {
        BrickWarsUser user = BrickWarsUser.GetLocalUser();
        
        CardDetails details = GlobalConfig.Instance.GetCardDetails(cardId);
        if (details == null)
        {
            UnityEngine.Debug.Log("Invalid CardId: " + cardId);
            return;
        }

        // The deck keeps its size: a deck of 8 becomes 8 new copies of the forced card, each
        // subscribed to the local user's inventory.
        int count = m_Cards.Count;
        m_Cards.Clear();

        for (int i = 0; i < count; i++)
            m_Cards.Add(new Card(user, details, level));
    }

    /// <summary>
    /// Fisher–Yates shuffle: walking n down from the end, slot n swaps with a random index in 0..n,
    /// e.g. with 3 cards index 2 swaps with one of 0..2, then index 1 with 0 or 1.
    /// </summary>
    public static void Shuffle<T>(IList<T> list)
    {
        System.Random rng = new System.Random();
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }


	/// <summary>
	/// Returns the first card with the id, or null; later duplicates cannot be reached this way.
	/// </summary>
	public Card GetCardWithId( int id )
	{
		foreach( var card in m_Cards )
		{
			if( card.Details.Id == id )
			{
				return card;
			}
		}

		return null;
	}
}
