/*
 * Defines the serializable payloads for analytics events. Each class fills its public fields from
 * the arguments of Submit or of its constructor, then passes itself to Service.Submit, which hands
 * it to the analytics service. Attributes name each event and its version, mark fields as required
 * and give their allowed ranges. Enum arguments are stored as their names. The two deck events
 * read the local user's deck and card levels at the moment they are submitted.
 */
using BrickWars.Analytics;

namespace BrickWars.Analytics.Events
{
    [System.Serializable]
    public class base_event
    {

    }

    /// <summary>
    /// Records one action on a single card, chosen from event_type.
    /// </summary>
    [System.Serializable][Ixrero.Analytics.AnalyticEventType("card_management", 1)]
    public class card_management : base_event
    {
        public enum event_type
        {
            upgrade,
            view_info,
            click_to_use,
            drag_to_use,
        }

        [Ixrero.Analytics.AnalyticRequired]
        public string type;

        /// <summary>
        /// Card ids sent with this event are declared to fall between 1000 and 1999.
        /// </summary>
        [Ixrero.Analytics.AnalyticRequired][Ixrero.Analytics.AnalyticRange(1000, 1999)]
        public int? card_id;

        /// <summary>
        /// Fills both required fields and then emits the event. For example,
        /// Submit(event_type.drag_to_use, 1004) sends type "drag_to_use" and card_id 1004.
        /// </summary>
        public void Submit(event_type type, int card_id)
        {
            this.type = type.ToString();
            this.card_id = card_id;
            Service.Submit(this);
        }
    }

    [System.Serializable][Ixrero.Analytics.AnalyticEventType("deck_change", 1)]
    public class deck_change : base_event
    {
        /// <summary>
        /// Holds one entry of the deck snapshot, pairing a card id with that card's level.
        /// </summary>
        [System.Serializable]
        public struct card_info
        {
            [Ixrero.Analytics.AnalyticRequired][Ixrero.Analytics.AnalyticRange(1000, 1999)]
            public int? id;

            [Ixrero.Analytics.AnalyticRequired][Ixrero.Analytics.AnalyticRange(0, 100)]
            public int? level;
        };

        public enum result_type
        {
            save,
            select, 
        }

        /// <summary>
        /// Deck slots are declared to fall between 0 and 6.
        /// </summary>
        [Ixrero.Analytics.AnalyticRequired][Ixrero.Analytics.AnalyticRange(0, 6)]
        public int deck_index;

        [Ixrero.Analytics.AnalyticRequired]
        public string result;

        [Ixrero.Analytics.AnalyticRequired]
        public card_info[] cards;

        /// <summary>
        /// Builds a snapshot of the deck in deckSlot from the local user and then submits it, so
        /// the cards sent are the deck's contents at call time.
        /// </summary>
        public void Submit(result_type type, int deckSlot)
        {
            result = type.ToString();

            deck_index = deckSlot;

            BrickWarsUser user = BrickWarsUser.GetLocalUser();

            int[] deck = user.GetDeckCards(deckSlot);
            // The array is sized to the deck. A deck of [1001, 1007] gives two entries, each
            // holding that id and the level returned by GetCardLevel.
            cards = new card_info[deck.Length];
            for(int i = 0; i < cards.Length; i++)
            {
                // card_info is a struct, so cards[i].id writes straight into the array element
                // rather than into a copy.
                cards[i].id = deck[i];
                cards[i].level = user.GetCardLevel(deck[i]);
            }

            Service.Submit(this);
        }
    }

    /// <summary>
    /// Carries the same data as deck_change under its own event name, with a nullable deck_slot in
    /// place of deck_index.
    /// </summary>
    [System.Serializable][Ixrero.Analytics.AnalyticEventType("deck_management", 1)]
    public class deck_management : base_event
    {
        [System.Serializable]
        public struct Card
        {
            [Ixrero.Analytics.AnalyticRequired][Ixrero.Analytics.AnalyticRange(1000, 1999)]
            public int? id;

            [Ixrero.Analytics.AnalyticRequired][Ixrero.Analytics.AnalyticRange(0, 100)]
            public int? level;
        };

        public enum result_type
        {
            save,
            select,
        }

        [Ixrero.Analytics.AnalyticRequired][Ixrero.Analytics.AnalyticRange(0, 6)]
        public int? deck_slot;

        [Ixrero.Analytics.AnalyticRequired]
        public string result;

        [Ixrero.Analytics.AnalyticRequired]
        public Card[] cards;

        /// <summary>
        /// Works like deck_change.Submit: it copies the deck in deckSlot with each card's level,
        /// then emits the event.
        /// </summary>
        public void Submit(result_type type, int deckSlot)
        {
            result = type.ToString();

            deck_slot = deckSlot;

            BrickWarsUser user = BrickWarsUser.GetLocalUser();

            int[] deck = user.GetDeckCards(deckSlot);
            cards = new Card[deck.Length];
            for (int i = 0; i < deck.Length; i++)
            {
                cards[i].id = deck[i];
                cards[i].level = user.GetCardLevel(deck[i]);
            }

            Service.Submit(this);
        }
    }

    [System.Serializable][Ixrero.Analytics.AnalyticEventType("earn", 1)] public class earn : base_event
    {
        [Ixrero.Analytics.AnalyticRequired]
        public string currency_type;

        [Ixrero.Analytics.AnalyticRequired][Ixrero.Analytics.AnalyticRange(0, int.MaxValue)]
        public int? quantity;

        /// <summary>
        /// Sets the fields in the constructor, so an earn event is built first and submitted later
        /// with Submit.
        /// </summary>
        public earn(string type, int quantity)
        {
            currency_type = type.ToString();
            this.quantity = quantity;
        }

        /// <summary>
        /// Inside this method `this` has the static type earn, so the generic Submit is called with
        /// T set to earn. Each subclass overrides Submit so that T becomes its own type.
        /// </summary>
        public virtual void Submit()
        {
            Service.Submit(this);
        }
    }

    [System.Serializable][Ixrero.Analytics.AnalyticEventType("earn_initial", 1)]
    public class earn_initial : earn
    {
        public earn_initial(string type, int quantity) : base(type, quantity) { }
        /// <summary>
        /// Overridden so that Service.Submit sees T as earn_initial rather than earn.
        /// </summary>
        public override void Submit()
        {
            Service.Submit(this);
        }
    }

    [System.Serializable][Ixrero.Analytics.AnalyticEventType("earn_gacha", 1)]
    public class earn_gacha : earn
    {
        /// <summary>
        /// Chest ids are declared to fall between 4000 and 4999.
        /// </summary>
        [Ixrero.Analytics.AnalyticRequired][Ixrero.Analytics.AnalyticRange(4000, 4999)] public int chest_id;

        public earn_gacha(string type, int quantity, int chest_id)
            : base(type, quantity)
        {
            this.chest_id = chest_id;
        }

        /// <summary>
        /// Overridden so that Service.Submit sees T as earn_gacha.
        /// </summary>
        public override void Submit()
        {
            Service.Submit(this);
        }
    }

    [System.Serializable][Ixrero.Analytics.AnalyticEventType("earn_arena", 1)]
    public class earn_arena : earn
    {
        /// <summary>
        /// Arena ids are declared to fall between 5000 and 5999.
        /// </summary>
        [Ixrero.Analytics.AnalyticRequired][Ixrero.Analytics.AnalyticRange(5000, 5999)] public int? arena_id;

        public earn_arena(string type, int quantity, int arena_id)
            : base(type, quantity)
        {
            this.arena_id = arena_id;
        }

        /// <summary>
        /// Overridden so that Service.Submit sees T as earn_arena.
        /// </summary>
        public override void Submit()
        {
            Service.Submit(this);
        }
    }

    /// <summary>
    /// Overrides Submit so the call is typed as earn_mining.
    /// </summary>
    [System.Serializable][Ixrero.Analytics.AnalyticEventType("earn_mining", 1)]
    public class earn_mining : earn
    {
        public earn_mining(string type, int quantity)
            : base(type, quantity)
        {
        }

        public override void Submit()
        {
            Service.Submit(this);
        }
    }

    /// <summary>
    /// Records the outcome of a forge attempt for one recipe.
    /// </summary>
    [System.Serializable][Ixrero.Analytics.AnalyticEventType("forge", 1)]
    public class forge : base_event
    {
        public enum event_type
        {
            success,
            fail,
        }

        [Ixrero.Analytics.AnalyticRequired]
        public string type;

        [Ixrero.Analytics.AnalyticRequired][Ixrero.Analytics.AnalyticRange(3000, 3999)]
        public int? recipe_id;

        [Ixrero.Analytics.AnalyticRequired][Ixrero.Analytics.AnalyticRange(0, int.MaxValue)]
        public int? recipe_quantity;

        /// <summary>
        /// Stores the outcome name, for example "success" or "fail", together with the recipe id
        /// and quantity, then emits the event.
        /// </summary>
        public void Submit(event_type type, int recipe_id, int recipe_quantity)
        {
            this.type = type.ToString();
            this.recipe_id = recipe_id;
            this.recipe_quantity = recipe_quantity;
            Service.Submit(this);
        }
    }
}
