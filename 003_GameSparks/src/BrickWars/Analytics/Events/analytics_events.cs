/*
 * Defines the analytics event payloads. Each event class is serializable and tagged with an
 * AnalyticEventType name and number, and exposes public fields that a constructor or Submit method
 * fills before passing the instance to Service.Submit; timed events use Service.SubmitTimed
 * instead. Enum arguments are stored as their member names through ToString, so the payload
 * carries strings such as "launch" rather than numbers. The ui_interact_* and ui_present_screen
 * classes are not events themselves: each turns an enum value into a fresh ui_interact or
 * ui_present with a fixed location string.
 */
using UnityEngine;
using Ixrero.Analytics;

namespace BrickWars.Analytics.Events {
	/// <summary>
	/// Snapshot of the local user's record, balances, items and chest slots. Submit reads every
	/// value it sends from BrickWarsUser.GetLocalUser at the moment of the call, not when the event
	/// was constructed.
	/// </summary>
	[System.Serializable]
	[AnalyticEventType("inventory", 1)]
	public class inventory: base_event {
		/// <summary>
		/// Submit stores only the member name, so push_notification is sent as the string
		/// "push_notification".
		/// </summary>
		public enum source_type {
			launch,
			resume,
			local_notification,
			push_notification,
			other,
		};

		public string source;
		public int wins;
		public int draws;
		public int losses;
		public int num_cards_discovered;
		public int coin_balance;
		public int gem_balance;
		public int arena_level;
		
		/// <summary>
		/// Submit sizes this array to the item ids the user reports, so an empty inventory produces
		/// an empty array rather than null.
		/// </summary>
		public InventoryItem[] inventory_items;
		[System.Serializable]
		public struct InventoryItem
		{
			public int item_id;
			public int quantity;
		}

		/// <summary>
		/// Submit fills one entry per chest slot, with slot_index matching the entry's position.
		/// </summary>
		public ChestState[] chest_states;
		[System.Serializable]
		public struct ChestState
		{
			public int slot_index;
			public string state;
		}

		public Cards[] cards;
		[System.Serializable]
		public struct Cards
		{
			public int card_id;
			public int card_level;
		}

		public int experience;
		public int elo;

		public inventory() {
		}

		/// <summary>
		/// Each call overwrites the fields it sets, so submitting the same instance twice sends two
		/// fresh snapshots of the user.
		/// </summary>
		public void Submit(source_type source) {
			this.source = source.ToString();

			var user = BrickWarsUser.GetLocalUser();

			this.wins = user.WinCount;
			this.draws = user.DrawCount;
			this.losses = user.LoseCount;
			this.num_cards_discovered = 1;
			this.coin_balance = user.CoinBalance;
			this.gem_balance = user.GemBalance;
			this.arena_level = user.CurrentLevel;
			this.experience = user.CurrentXP;
			this.elo = user.SkillRating;

			// GetAllInventoryItems returns ids only. Each id is looked up again through
			// GetInventoryItemById to read its stored id and count, so entry i matches items[i] in
			// order.
			int[] items = user.GetAllInventoryItems();
			this.inventory_items = new InventoryItem[items.Length];
			for (int i = 0; i < items.Length; ++i) {
				this.inventory_items[i] = new InventoryItem();
				var item = user.GetInventoryItemById(items[i]);
				this.inventory_items[i].item_id = item.m_ItemId;
				this.inventory_items[i].quantity = item.m_ItemCount;
			}
			
			// The const declaration compiles only if Constants.NumChestSlots is itself a
			// compile-time constant, so the slot count is fixed at build time rather than read
			// from the user.
			const int NUM_CHEST_SLOTS = Constants.NumChestSlots;
			this.chest_states = new ChestState[NUM_CHEST_SLOTS];
			for (int i = 0; i < NUM_CHEST_SLOTS; ++i) {
				this.chest_states[i] = new ChestState();
				this.chest_states[i].slot_index = i;
				// The slot state's enum name is passed through Utils.UpperCamelToUnderscores
				// before it is stored, so the payload holds the converted text rather than the raw
				// member name.
				this.chest_states[i].state =
					Utils.UpperCamelToUnderscores(user.GetChestSlotState(i).ToString());
			}

			// Submission happens last, after the arrays are built, so the payload never goes out
			// partly filled by this method.
			Service.Submit(this);
		}
	}

	/// <summary>
	/// Per-match event. The constructor captures both players' stats and decks, AddCardUsed and
	/// AddCardWin update card counters during play, SetResult records the outcome, and Submit sends
	/// it. Submit does not call SetResult itself.
	/// </summary>
	[System.Serializable]
	[AnalyticEventType("match", 1)]
	public class match: base_event {

		public enum type {
			oneVsOne
		};

		/// <summary>
		/// Nullable so it stays null until the constructor assigns it.
		/// </summary>
		[AnalyticRequired]
		public bool? vs_ai;

		/// <summary>
		/// Initialised at declaration because the constructor calls Setup on it directly and would
		/// otherwise dereference null.
		/// </summary>
		public PlayerStats player = new PlayerStats();

		public PlayerStats opponent = new PlayerStats();

		[AnalyticRequired]
		public string result;

		/// <summary>
		/// These nullable counts are never assigned in this class, so they stay null unless other
		/// code sets them before Submit.
		/// </summary>
		[AnalyticRequired]
		public int? normal_bricks_earn;

		[AnalyticRequired]
		public int? mana_bricks_earn;

		[AnalyticRequired]
		public int? arena_xp_earn;

		public Card[] player_cards;
		public Card[] opponent_cards;

		public match(
				GameManager.PlayerDetails playerDetails,
				GameManager.PlayerDetails opponentDetails)
		{

			// An opponent with a null or empty player id is treated as the AI, so vs_ai is true in
			// that case and false for any non-empty id.
			this.vs_ai = string.IsNullOrEmpty(opponentDetails.m_PlayerId);

			this.player.Setup(playerDetails);
			// One Card per deck entry, in deck order, carrying only the id. level, used_count and
			// win_count start at 0 until the Add methods change them.
			this.player_cards = new Card[playerDetails.m_Deck.Count];
			for (int i = 0; i < playerDetails.m_Deck.Count; ++i) {
				this.player_cards[i] = new Card();
				this.player_cards[i].id = 
					playerDetails.m_Deck[i].m_Id;
			}

			this.opponent.Setup(opponentDetails);
			this.opponent_cards = new Card[opponentDetails.m_Deck.Count];
			for (int i = 0; i < opponentDetails.m_Deck.Count; ++i) {
				this.opponent_cards[i] = new Card();
				this.opponent_cards[i].id =
					opponentDetails.m_Deck[i].m_Id;
			}
		}

		/// <summary>
		/// Per-player stats copied from the player's details when the match event is built.
		/// </summary>
		[System.Serializable]
		public class PlayerStats {
			public int wins;
			public int losses;
			public int draws;
			public int elo;
			public int block_combo_count;

			public void Setup(GameManager.PlayerDetails playerDetails) {

				this.wins = playerDetails.m_Stats.m_WinCount;
				this.losses = playerDetails.m_Stats.m_LoseCount;
				this.draws = playerDetails.m_Stats.m_DrawCount;
				this.elo = playerDetails.m_Stats.m_EloScore;
				// block_combo_count is reset to 0 on every Setup rather than read from the
				// details.
				this.block_combo_count = 0;
			}
		}

		[System.Serializable]
		public class Card {
			public int id;
			public int level;
			public int used_count;
			public int win_count;
		};

		/// <summary>
		/// Picks the local player's or the opponent's card array, then updates every card whose id
		/// matches. The loop does not stop at the first match, so a deck holding the same id twice
		/// gets both entries counted. An id not in the deck changes nothing. The level is
		/// overwritten with cardLevel on each win.
		/// </summary>
		public void AddCardWin(bool localPlayer, int cardId, int cardLevel) {
			Card[] player_deck = localPlayer ? this.player_cards : this.opponent_cards;
			foreach (var card in player_deck) {
				if (card.id == cardId) {
					card.win_count += 1;
					card.level = cardLevel;
				}
			}
		}

		/// <summary>
		/// Same lookup as AddCardWin: all matching entries in the chosen deck have used_count
		/// raised by one, and unknown ids are ignored. Only used_count changes here; the card's
		/// level is left as it is.
		/// </summary>
		public void AddCardUsed(bool localPlayer, int cardId, int cardLevel) {
			Card[] player_deck = localPlayer ? this.player_cards : this.opponent_cards;
			foreach (var card in player_deck) {
				if (card.id == cardId) {
					card.used_count += 1;
				}
			}
		}

		/// <summary>
		/// Stores the enum member name in lower case. For example, a member named Draw would be
		/// sent as "draw".
		/// </summary>
		public void SetResult(Constants.Result res) {
			this.result = res.ToString().ToLower();
		}

		/// <summary>
		/// Sends whatever state has been gathered so far. result stays null if SetResult was never
		/// called.
		/// </summary>
		public void Submit() {
			Service.Submit(this);
		}
	}

	/// <summary>
	/// Matchmaking step event. Its type, arena and network state are set only when Submit is
	/// called.
	/// </summary>
	[System.Serializable]
	[AnalyticEventType("matchmaking", 1)]
	public class matchmaking: base_event {

		public enum event_type {
			start,
			cancel,
			found_opponent,
			wait_opponent,
			game_start,
			not_found,
		};

		[AnalyticRequired]
		public string type;

		/// <summary>
		/// The 5000-5999 range is declared through the attribute. Submit itself copies arena_id
		/// without checking it.
		/// </summary>
		[AnalyticRequired]
		[AnalyticRange(5000, 5999)]
		public int? arena_id;

		[AnalyticRequired]
		public string network_connection;

		public matchmaking() {
		}

		public void Submit(event_type type, int arena_id) {

			this.type = type.ToString();
			this.arena_id = arena_id;
			// Connectivity is sampled when Submit runs, so it reflects the network at that step
			// rather than at construction.
			this.network_connection = Utils.GetNetworkConnectivity();

			Service.Submit(this);
		}
	}

	[System.Serializable]
	[AnalyticEventType("block_mined", 1)]
	public class block_mined: base_event {
		public bool success;
		public string failure_reason;
		public int x;
		public int y;
		public int block_type;

		/// <summary>
		/// Static helper that builds a new instance on every call, so separate mining attempts
		/// never share state.
		/// </summary>
		public static void Submit(bool success, string failure_reason, int x, int y) {
			block_mined mined_event = new block_mined();
			mined_event.success = success;
			mined_event.failure_reason = failure_reason;
			mined_event.x = x;
			mined_event.y = y;
			Service.Submit(mined_event);
		}
	}
		

	[System.Serializable]
	[AnalyticEventType("network_error", 1)]
	public class network_error: base_event {
		public enum error_type {
			client_error,
			desync,
		};

		public string type;
		public int code;

		public network_error() {
		}
		
		/// <summary>
		/// The enum name and the numeric code are stored as given, with no mapping between them.
		/// </summary>
		public void Submit(error_type type, int code) {

			this.type = type.ToString();
			this.code = code;

			Service.Submit(this);
		}
	}

	/// <summary>
	/// Chest-opening event. chest_id carries the 4000-4999 range attribute, and chest_slot the 0-4
	/// range.
	/// </summary>
	[System.Serializable]
	[AnalyticEventType("open_chest", 1)]
	public class open_chest: base_event {
		public enum chest_type{
			free_chest, 
			reward_chest,
			slot_chest,
		};
	
		[AnalyticRequired]
		public string type;

		[AnalyticRequired]
		public int[] reward_item_ids;

		[AnalyticRange(0, 2147483647)]
		public int time_remaining;

		[AnalyticRange(0, 4)]
		public int chest_slot;

		[AnalyticRequired]
		[AnalyticRange(4000, 4999)]
		public int chest_id;
		
		public open_chest() {
		}

		public void Submit(chest_type chest_type, int chest_id, int[] reward_item_ids, int time_remaining) {

			this.type = chest_type.ToString();
			this.chest_id = chest_id;
			// The array reference is stored, not copied, so changes the caller makes to it before
			// the payload is serialized would show up in the event.
			this.reward_item_ids = reward_item_ids;
			// Negative remaining times are clamped to zero to fit the declared 0 lower bound: -30
			// becomes 0, while 120 stays 120.
			this.time_remaining = System.Math.Max(0, time_remaining);
			Service.Submit(this);
		}
		
	}

	[System.Serializable]
	[AnalyticEventType("player_details_changed", 1)]
	public class player_details_changed: base_event {
		public enum event_type {
			name,
			avatar_id,
		};

		[AnalyticRequired]
		public string type;

		public player_details_changed() {
		}

		/// <summary>
		/// Only the kind of detail that changed is sent, as the enum name "name" or "avatar_id",
		/// not the new value itself.
		/// </summary>
		public void Submit(event_type type) {
			this.type = type.ToString();
			Service.Submit(this);
		}
	}

	[System.Serializable]
	[AnalyticEventType("replay", 1)]
	public class replay: base_event {

		public enum event_type {
			start,
			quit,
			finish,
			speed_adjust,
		};

		[AnalyticRequired]
		public string type;

		[AnalyticRequired]
		[AnalyticRange(5000, 5999)]
		public int? arena_id;
		
		[AnalyticRequired]
		public string replay_id;
		
		[AnalyticRequired]
		[AnalyticRange(0, 2147483647)]
		public int? seconds_played;

		[AnalyticRequired]
		[AnalyticRange(0, 2147483647)]
		public int? speed_factor;

		public replay() {
		}

		/// <summary>
		/// Assigning the int parameters fills the nullable fields, so after Submit arena_id,
		/// seconds_played and speed_factor are never null.
		/// </summary>
		public void Submit(event_type type, int arena_id, string replay_id, int seconds_played, int speed_factor) {
			this.type = type.ToString();
			this.arena_id = arena_id;
			this.replay_id = replay_id;
			this.seconds_played = seconds_played;
			this.speed_factor = speed_factor;
			Service.Submit(this);
		}	
	}

	[System.Serializable]
	[AnalyticEventType("settings", 1)]
	public class settings: base_event {
		public enum setting_type {
			music,
			sound,
		};
		public enum value_type {
			off,
			on,
		};

		[AnalyticRequired]
		public new string name;

		[AnalyticRequired]
		public string value;

		public settings() {
		}

		/// <summary>
		/// Both the setting and its state go out as enum names, for example music with off gives
		/// name "music" and value "off".
		/// </summary>
		public void Submit(setting_type setting, value_type value) {
			this.name = setting.ToString();
			this.value = value.ToString();
			Service.Submit(this);
		}
	}

	[System.Serializable]
	[AnalyticEventType("friend_request", 1)]
	public class friend_request: base_event {
		public enum source_location {
			social_screen,
			results_screen,
		}

		[AnalyticRequired]
		public string location;

		public friend_request() {
		}

		/// <summary>
		/// Marked required, unlike friend_accept's location. Submit fills it from the enum name.
		/// </summary>
		public void Submit(source_location eventSource) {
			this.location = eventSource.ToString();
			Service.Submit(this);
		}
	}

	[System.Serializable]
	[AnalyticEventType("friend_accept", 1)]
	public class friend_accept: base_event {
		public enum source_location {
			open_url,
			social_screen,
		}

		public string location;

		public friend_accept() {
		}

		public void Submit(source_location location) {
			this.location = location.ToString();
			Service.Submit(this);
		}
	}

	/// <summary>
	/// The friend_challenge_* events carry no fields of their own. The event type name is the whole
	/// payload.
	/// </summary>
	[System.Serializable]
	[AnalyticEventType("friend_challenge_issued", 1)]
	public class friend_challenge_issued: base_event {
		public friend_challenge_issued() {
		}

		public void Submit() {
			Service.Submit(this);
		}
	}

	[System.Serializable]
	[AnalyticEventType("friend_challenge_cancelled", 1)]
	public class friend_challenge_cancelled: base_event {

		public friend_challenge_cancelled() {
		}

		public void Submit() {
			Service.Submit(this);
		}
	}

	[System.Serializable]
	[AnalyticEventType("friend_challenge_accepted", 1)]
	public class friend_challenge_accepted: base_event {

		public friend_challenge_accepted() {
		}

		public void Submit() {
			Service.Submit(this);
		}
	}

	[System.Serializable]
	[AnalyticEventType("friend_challenge_rejected", 1)]
	public class friend_challenge_rejected: base_event {

		public friend_challenge_rejected() {
		}

		public void Submit() {
			Service.Submit(this);
		}
	}

	[System.Serializable]
	[AnalyticEventType("friend_challenge_received", 1)]
	public class friend_challenge_received: base_event {

		public friend_challenge_received() {
		}

		public void Submit() {
			Service.Submit(this);
		}
	}

	/// <summary>
	/// Base spend event. The constructor fixes the currency and quantity, and subclasses add the
	/// item that was paid for.
	/// </summary>
	[System.Serializable]
	[AnalyticEventType("spend", 1)]
	public class spend: base_event {

		public enum currency {
			coins,
			gems,
		}

		[AnalyticRequired]
		public string currency_type;

		[AnalyticRequired]
		[AnalyticRange(0, 2147483647)]
		public int? quantity;

		public spend(currency type, int quantity) {
			currency_type = type.ToString();
			this.quantity = quantity;
		}

		/// <summary>
		/// Virtual so each subclass's override passes itself, typed as the subclass, to
		/// Service.Submit.
		/// </summary>
		public virtual void Submit() {
			Service.Submit(this);
		}
	}

	[System.Serializable]
	[AnalyticEventType("spend_arena_entry", 1)]
	public class spend_arena_entry: spend {

		/// <summary>
		/// A plain int, so it always has a value: 0 if a caller passes it, which lies outside the
		/// declared 5000-5999 range.
		/// </summary>
		[AnalyticRequired]
		[AnalyticRange(5000, 5999)]
		public int arena_id;

		public spend_arena_entry(currency type, int quantity, int arena_id) : base(type, quantity) {
			this.arena_id = arena_id;
		}

		public override void Submit() {
			Service.Submit(this);
		}
	}

	[System.Serializable]
	[AnalyticEventType("spend_speed_up", 1)]
	public class spend_speed_up: spend {

		[AnalyticRequired]
		[AnalyticRange(4000, 4999)]
		public int chest_id;

		public spend_speed_up(currency type, int quantity, int chest_id) : base(type, quantity) {
			this.chest_id = chest_id;
		}

		public override void Submit() {
			Service.Submit(this);
		}
	}

	[System.Serializable]
	[AnalyticEventType("spend_card_upgrade", 1)]
	public class spend_card_upgrade: spend {

		/// <summary>
		/// Card ids are declared in 1000-1999 and levels in 0-100. The constructor stores them
		/// without checking either range.
		/// </summary>
		[AnalyticRequired]
		[AnalyticRange(1000, 1999)]
		public int card_id;

		[AnalyticRequired]
		[AnalyticRange(0, 100)]
		public int card_level_after;

		public spend_card_upgrade(currency type, int quantity, int card_id, int card_level_after) : base(type, quantity) {
			this.card_id = card_id;
			this.card_level_after = card_level_after;
		}

		public override void Submit() {
			Service.Submit(this);
		}
	}

	/// <summary>
	/// Common base for the timed events below. Its subclasses submit through Service.SubmitTimed
	/// rather than Service.Submit.
	/// </summary>
	[System.Serializable]
	[AnalyticEventType("timed_event", 1)]
	public class timed_event : TimedEvent {
		public timed_event() {

		}
	}

	[System.Serializable]
	[AnalyticEventType("timed_event_load_game", 1)]
	public class timed_event_load_game: timed_event {
		public enum load_type {
			first_time,
			second_plus,
		}

		[AnalyticRequired]
		public string network;

		[AnalyticRequired]
		public string type;

		public timed_event_load_game() {
		}

		/// <summary>
		/// The network state is read at submit time, at the end of the timed span rather than its
		/// start.
		/// </summary>
		public void Submit(load_type type) {
			this.network = Utils.GetNetworkConnectivity();
			this.type = type.ToString();
			Service.SubmitTimed(this);
		}
	}

	[System.Serializable]
	[AnalyticEventType("timed_event_matchmaking", 1)]
	public class timed_event_matchmaking : timed_event {

		[AnalyticRequired]
		[AnalyticRange(5000,5999)]
		public int arena_id;

		[AnalyticRequired]
		public string network;

		public timed_event_matchmaking() {

		}

		/// <summary>
		/// The area_id parameter is stored into arena_id.
		/// </summary>
		public void Submit(int area_id) {
			this.network = Utils.GetNetworkConnectivity();
			this.arena_id = area_id;
			Service.SubmitTimed(this);
		}
	}

	[System.Serializable]
	[AnalyticEventType("tutorial_begin",1)]
	public class tutorial_begin : base_event {
		public string tutorial_name;

		public tutorial_begin() {
		}

		public static void Submit(string name) {
			tutorial_begin evt = new tutorial_begin();
			evt.tutorial_name = name;
			Service.Submit(evt);
		}
	}

	/// <summary>
	/// Declared with version 2 in AnalyticEventType, while every other event here uses 1.
	/// </summary>
	[System.Serializable]
	[AnalyticEventType("tutorial_progress", 2)]
	public class tutorial_progress : base_event {
		public string tutorial_name;
		public int stage;
		public string stage_name;

		public tutorial_progress() {
		}

		public static void Submit(string name, int stage, string stage_name) {
			tutorial_progress evt = new tutorial_progress();
			evt.tutorial_name = name;
			evt.stage = stage;
			evt.stage_name = stage_name;
			Service.Submit(evt);

		}
	}

	[System.Serializable]
	[AnalyticEventType("tutorial_complete",1)]
	public class tutorial_complete : base_event {
		public string tutorial_name;

		public tutorial_complete() {
		}

		public static void Submit(string name) {
			tutorial_complete evt = new tutorial_complete();
			evt.tutorial_name = name;
			Service.Submit(evt);
		}
	}

	[System.Serializable]
	[AnalyticEventType("tutorial_time",1)]
	public class tutorial_time : timed_event  {
		public string tutorial_name = null;

		public tutorial_time() {
		}

		/// <summary>
		/// Starts the timed span by getting the instance from AnalyticsService.BeginTimedEvent and
		/// naming it. The caller must keep the returned object and later pass it to Submit to close
		/// the span.
		/// </summary>
		public static tutorial_time Begin(string name) {
			tutorial_time evt = AnalyticsService.BeginTimedEvent<tutorial_time>();
			evt.tutorial_name = name;
			return evt;
		}

		public static void Submit(tutorial_time evt) {
			// A null event, for example when Begin was never called, is logged and dropped instead
			// of being passed to SubmitTimed.
			if (evt == null) {
				UnityEngine.Debug.Log("attempting to send null tutorial_time event, ignoring");
				return;
			}
			Service.SubmitTimed(evt);
		}
	}

	[System.Serializable]
	[AnalyticEventType("ui_interact", 1)]
	public class ui_interact : base_event {
		public string location;
		public string element;

		public ui_interact() {

		}

		public void Submit(string location, string element) {
			this.location = location;
			this.element = element;
			Service.Submit(this);
		}
			
	} // ui_interact

    /// <summary>
    /// Helper that maps a top-bar element to ui_interact. For example, Submit(location.coins) sends
    /// location "top_bar" and element "coins". Submit is static, so no instance is needed.
    /// </summary>
    public class ui_interact_topbar {
        public enum location {
            xp,
            coins,
            gems,
        }

        public ui_interact_topbar() {
        } // ui_interact_topbar

        public static void Submit(ui_interact_topbar.location loc ) {
            new ui_interact().Submit("top_bar", loc.ToString());
        }
    } // ui_interact_topbar

    /// <summary>
    /// The location string is always "settings_popup", and the element is the enum name, such as
    /// "connect_fb".
    /// </summary>
    public class ui_interact_settings_popup {
        public enum location {
            close,
            music,
            sound,
            credits,
            support,
            connect_fb,
            disconnect_fb,
        }

        public ui_interact_settings_popup() {
        } // ui_interact_settings_popup

        public static void Submit(ui_interact_settings_popup.location loc ) {
            new ui_interact().Submit("settings_popup", loc.ToString());
        }
    } // ui_interact_settings_popup

    /// <summary>
    /// Sends location "replay_popup" with "close" or "watch" as the element.
    /// </summary>
    public class ui_interact_replay_popup {
        public enum location {
            close,
            watch,
        }

        public ui_interact_replay_popup() {
        } // ui_interact_replay_popup

        public static void Submit(ui_interact_replay_popup.location loc ) {
            new ui_interact().Submit("replay_popup", loc.ToString());
        }
    } // ui_interact_replay_popup

    /// <summary>
    /// Has a single member, so its only possible element is "close".
    /// </summary>
    public class ui_interact_leaderboard_popup {
        public enum location {
            close,
        }

        public ui_interact_leaderboard_popup() {
        } // ui_interact_leaderboard_popup

        public static void Submit(ui_interact_leaderboard_popup.location loc ) {
            new ui_interact().Submit("leaderboard_popup", loc.ToString());
        }
    } // ui_interact_leaderboard_popup

	/// <summary>
	/// Forwards news popup taps with location "news_popup".
	/// </summary>
	public class ui_interact_news_popup {
		public enum location {
			close,
			more,
		}

		public ui_interact_news_popup() {
		} // ui_interact_news_popup

		public static void Submit(ui_interact_news_popup.location loc ) {
			new ui_interact().Submit("news_popup", loc.ToString());
		}
	} // ui_interact_news_popup

	/// <summary>
	/// Forwards taps on the news details popup with location "news_details_popup".
	/// </summary>
	public class ui_interact_news_details_popup {
		public enum location {
			close,
			link_fb,
			link_reddit,
		}

		public ui_interact_news_details_popup() {
		} // ui_interact_news_details_popup

		public static void Submit(ui_interact_news_details_popup.location loc ) {
			new ui_interact().Submit("news_details_popup", loc.ToString());
		}
	} // ui_interact_news_details_popup
	
    /// <summary>
    /// Main-screen targets, including chest slots named chest_slot_1 to chest_slot_4. Each is
    /// forwarded under location "main_screen".
    /// </summary>
    public class ui_interact_main_screen {
        public enum location {
            chest_free,
            chest_slot_1,
            chest_slot_2,
            chest_slot_3,
            chest_slot_4,
            chest_reward,
            player_details,
            news,
            replays,
            settings,
            leaderboard,
            arena,
            feedback,
            mine,
        }

        public ui_interact_main_screen() {
        } // ui_interact_main_screen

        public static void Submit(ui_interact_main_screen.location loc ) {
            new ui_interact().Submit("main_screen", loc.ToString());
        }
    } // ui_interact_main_screen

    /// <summary>
    /// Chest popup actions go out under location "chest_popup".
    /// </summary>
    public class ui_interact_chest_popup {
        public enum location {
            close,
            unlock,
            open,
            open_spend,
        }

        public ui_interact_chest_popup() {
        } // ui_interact_chest_popup

        public static void Submit(ui_interact_chest_popup.location loc ) {
            new ui_interact().Submit("chest_popup", loc.ToString());
        }
    } // ui_interact_chest_popup

    /// <summary>
    /// Shelf tabs are forwarded under location "shelf".
    /// </summary>
    public class ui_interact_shelf {
        public enum location {
            store,
            deck,
            main,
            loot,
            guild,
        }

        public ui_interact_shelf() {
        } // ui_interact_shelf

        public static void Submit(ui_interact_shelf.location loc ) {
            new ui_interact().Submit("shelf", loc.ToString());
        }
    } // ui_interact_shelf

    /// <summary>
    /// Deck-screen tabs, deck slots 1-6 and the use gestures share location "deck_screen", and only
    /// the element differs.
    /// </summary>
    public class ui_interact_deck_screen {
        public enum location {
            tab_troops,
            tab_magic,
            tab_building,
            tab_blocks,
            sort_cards,
            card_info,
            card_use,
            deck_slot_1,
            deck_slot_2,
            deck_slot_3,
            deck_slot_4,
            deck_slot_5,
            deck_slot_6,
            drop_to_use,
            tap_to_use,
        }

        public ui_interact_deck_screen() {
        } // ui_interact_deck_screen

        public static void Submit(ui_interact_deck_screen.location loc ) {
            new ui_interact().Submit("deck_screen", loc.ToString());
        }
    } // ui_interact_deck_screen

    /// <summary>
    /// Loot screen actions are sent with location "loot_screen".
    /// </summary>
    public class ui_interact_loot_screen {
        public enum location {
            forge,
            select_item,
        }

        public ui_interact_loot_screen() {
        } // ui_interact_loot_screen

        public static void Submit(ui_interact_loot_screen.location loc ) {
            new ui_interact().Submit("loot_screen", loc.ToString());
        }
    } // ui_interact_loot_screen

    /// <summary>
    /// Player details actions go out under location "player_details".
    /// </summary>
    public class ui_interact_player_details {
        public enum location {
            close,
            save,
            name,
            avatar,
        }

        public ui_interact_player_details() {
        } // ui_interact_player_details

        public static void Submit(ui_interact_player_details.location loc ) {
            new ui_interact().Submit("player_details", loc.ToString());
        }
    } // ui_interact_player_details

    /// <summary>
    /// Card info actions are sent with location "card_info".
    /// </summary>
    public class ui_interact_card_info {
        public enum location {
            use,
            level_up,
            close,
        }

        public ui_interact_card_info() {
        } // ui_interact_card_info

        public static void Submit(ui_interact_card_info.location loc ) {
            new ui_interact().Submit("card_info", loc.ToString());
        }
    } // ui_interact_card_info

    /// <summary>
    /// Single-member enum, so the only element sent is "close".
    /// </summary>
    public class ui_interact_forge_success {
        public enum location {
            close,
        }

        public ui_interact_forge_success() {
        } // ui_interact_forge_success

        public static void Submit(ui_interact_forge_success.location loc ) {
            new ui_interact().Submit("forge_success", loc.ToString());
        }
    } // ui_interact_forge_success

    /// <summary>
    /// Sends "close" or "battle" under location "forge_failed".
    /// </summary>
    public class ui_interact_forge_failed {
        public enum location {
            close,
            battle,
        }

        public ui_interact_forge_failed() {
        } // ui_interact_forge_failed

        public static void Submit(ui_interact_forge_failed.location loc ) {
            new ui_interact().Submit("forge_failed", loc.ToString());
        }
    } // ui_interact_forge_failed

    /// <summary>
    /// Arena selection choices go out under location "arena_select".
    /// </summary>
    public class ui_interact_arena_select {
        public enum location {
            battle,
            cancel,
        }

        public ui_interact_arena_select() {
        } // ui_interact_arena_select

        public static void Submit(ui_interact_arena_select.location loc ) {
            new ui_interact().Submit("arena_select", loc.ToString());
        }
    } // ui_interact_arena_select

	/// <summary>
	/// Screen-shown event with one location string. It is filled only by Submit.
	/// </summary>
	[System.Serializable]
	[AnalyticEventType("ui_present", 1)]
	public class ui_present : base_event {
		public string location;

		public ui_present() {

		}

		public void Submit(string location) {
			this.location = location;
			Service.Submit(this);
		}			
	} // ui_present

    /// <summary>
    /// Maps screen names to ui_present events.
    /// </summary>
    public class ui_present_screen {
        public enum location {
            store,
            inventory,
            main,
            loot,
            guild,
            arena_select,
            card_info,
            forge,
        }

        public ui_present_screen() {
        } // ui_present_screen

        /// <summary>
        /// Unlike the ui_interact helpers, this Submit is an instance method, so callers need an
        /// object first. For example, new ui_present_screen().Submit(location.forge) sends location
        /// "forge".
        /// </summary>
        public void Submit(ui_present_screen.location loc ) {
            new ui_present().Submit(loc.ToString());
        }
    } // ui_present_screen

}//events
