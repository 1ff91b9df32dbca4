/*
 * Loads the game's tables and assets once, then calls the game's own classes in this process.
 * Update feeds JSON through HandlePlayerUpdates just as a backend answer would. The local user is
 * shared static state, so each Update builds on earlier ones. Tests that change the server clock
 * or add listeners restore them before they end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The rules the front end's jobs rest on, run on the game's own classes in this process with the host's
	/// assets and the backend stand-in's tables: chest states and gem costs, upgrade affordability, the deck
	/// editor's filter and sort, mining adjacency and stamina, and how HandlePlayerUpdates applies a response.
	/// </summary>
	public class FrontEndRuleTests
	{
		/// <summary>
		/// Taken once at class load, so every timestamp in these tests is relative to the same
		/// instant.
		/// </summary>
		static readonly long s_Now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		static FrontEndRuleTests()
		{
			// Registers the host's assets and loads every game table from the backend's data
			// folder into GlobalConfig. A GameSparksManager instance is also created before any
			// test calls Backend.
			Host.GameAssets.Register();
			string tables = Path.Combine(new GameSparksServer.Backend().DataFolder, "tables");
			Func<string, string> table = name => File.ReadAllText(Path.Combine(tables, name + ".json"));
			var config = GlobalConfig.Instance;
			config.m_ArenaTable.Load(table("Arena_Table"));
			config.m_CardTable.Load(table("Card_Table"));
			config.m_CardUpgradeTable.Load(table("Card_Upgrade_Table"));
			config.m_ItemTable.Load(table("Item_Table"));
			config.m_GameTable.Load(table("Game_Table"));
			config.m_ChestTable.Load(table("Chest_Table"));
			GameSparksManager.Instance = new GameObject("GameSparks").AddComponent<GameSparksManager>();
		}

		/// <summary>Applies script data as a backend answer would (JSON with ' for ").</summary>
		static void Update(string json)
		{
			Backend.Instance.HandlePlayerUpdates(GSData.Parse(json.Replace('\'', '"')));
		}

		static BrickWarsUser User { get { return BrickWarsUser.GetLocalUser(); } }

		[Fact]
		public void SlotChestStatesAndTheirOpenNowCost()
		{
			// Free chests open in 600 s and 60 s. Slot 0 is locked (opening_time 0), slot 1
			// finishes in an hour, slot 2 finished 5 s ago, and slot 3 has chest_id 0.
			Update($"{{'playerChests':{{'freeChests':{{'0':{{'chest_id':4000,'opening_time':{s_Now + 600}}},'1':{{'chest_id':4000,'opening_time':{s_Now + 60}}}}},"
				+ $"'slotChests':{{'0':{{'chest_id':4002,'opening_time':0,'total_opening_time':10800}},'1':{{'chest_id':4002,'opening_time':{s_Now + 3600},'total_opening_time':10800}},"
				+ $"'2':{{'chest_id':4002,'opening_time':{s_Now - 5},'total_opening_time':10800}},'3':{{'chest_id':0}}}}}}}}");

			Assert.Equal(BrickWarsUser.ChestSlotState.Locked, User.GetChestSlotState(0));
			Assert.Equal(18, User.GetChestSlotCostToOpenNow(0));
			Assert.Equal(BrickWarsUser.ChestSlotState.Unlocking, User.GetChestSlotState(1));
			// One remaining hour costs 6 gems, while a locked 3-hour chest costs 18. A slot that
			// is missing altogether, like 4, reads as Empty and costs nothing.
			Assert.Equal(6, User.GetChestSlotCostToOpenNow(1));
			Assert.Equal(BrickWarsUser.ChestSlotState.ReadyToOpen, User.GetChestSlotState(2));
			Assert.Equal(0, User.GetChestSlotCostToOpenNow(2));
			Assert.Equal(BrickWarsUser.ChestSlotState.Empty, User.GetChestSlotState(3));
			Assert.Equal(BrickWarsUser.ChestSlotState.Empty, User.GetChestSlotState(4));
			Assert.Equal(0, User.GetChestSlotCostToOpenNow(4));
			// The earliest of the two free chests is the one reported.
			Assert.Equal(TimeUtil.FromUnixTimeSeconds(s_Now + 60), User.NextFreeChestUnlockTime());

			// A section with only the free chests leaves the slot chests as they were.
			Update("{'playerChests':{'freeChests':{}}}");
			Assert.Null(User.NextFreeChestUnlockTime());
			Assert.Equal(BrickWarsUser.ChestSlotState.Locked, User.GetChestSlotState(0));

			// A locked chest that takes 25 hours to open costs all 25 of them.
			Update("{'playerChests':{'slotChests':{'0':{'chest_id':4002,'opening_time':0,'total_opening_time':90000}}}}");
			Assert.Equal(150, User.GetChestSlotCostToOpenNow(0));
		}

		[Fact]
		public void CardUpgradeNeedsTheNextLevelsCoinsAndItems()
		{
			Func<int, bool> affordable = id => User.CanAffordCardUpgrade(new Deck.Card(null, GlobalConfig.Instance.GetCardDetails(id), User.GetCardLevel(id)));
			// With 20 coins only card 1001 can be upgraded. Card 1003 is not owned, and 1002 and
			// 1501 lack what their next level needs.
			Update("{'playerBank':{'coins':20,'gems':0},'playerInventory':{'items':{'1001':1,'1002':2,'1501':3,'2000':10}}}");
			Assert.True(affordable(1001));
			Assert.False(affordable(1002));
			Assert.False(affordable(1003));
			Assert.False(affordable(1501));

			// 19 coins is one short of 1001's upgrade price, so the threshold is exactly 20.
			Update("{'playerBank':{'coins':19,'gems':0}}");
			Assert.False(affordable(1001));

			Update("{'playerBank':{'coins':50,'gems':0},'playerInventory':{'items':{'1002':2,'2000':20,'2100':1}}}");
			Assert.True(affordable(1002));
			// The items section replaces the whole inventory: dropping 2100 makes 1002
			// unaffordable again.
			Update("{'playerInventory':{'items':{'1002':2,'2000':20}}}");
			Assert.False(affordable(1002));
		}

		[Fact]
		public void DeckEditorFiltersByCategoryAndSortsUnownedCardsLast()
		{
			// Card 1003 is left out of the inventory, so it is the one unowned card.
			Update("{'playerInventory':{'items':{'1001':1,'1002':2,'1008':1,'1501':1,'1507':3}}}");
			var screen = new GameObject("Cards").AddComponent<CardSelectScreenManager>();
			Func<int[], CardSelectScreenManager.SortMode?, int, int[]> show = (ids, mode, category) =>
			{
				var cards = ids.Select(id => new Deck.Card(null, GlobalConfig.Instance.GetCardDetails(id), User.GetCardLevel(id))).ToList();
				if (mode.HasValue) cards = Call<List<Deck.Card>>(screen, "SortCardList", cards, mode.Value);
				return Call<List<Deck.Card>>(screen, "FilterCardList", cards, category).Select(c => c.CardId).ToArray();
			};
			int[] all = { 1003, 1507, 1002, 1501, 1001, 1008 };

			// Without a sort the input order is kept. Category 0 holds the 1000s and category 1
			// the 1500s.
			Assert.Equal(new[] { 1003, 1002, 1001, 1008 }, show(all, null, 0));
			Assert.Equal(new[] { 1507, 1501 }, show(all, null, 1));
			Assert.Equal(new[] { 1001, 1002, 1008, 1003 }, show(all, CardSelectScreenManager.SortMode.Cost, 0));
			// Level sort puts the level-1 cards 1001 and 1008 before 1002, which is at level 2.
			// Unowned 1003 goes last in every mode.
			Assert.Equal(new[] { 1001, 1008, 1002, 1003 }, show(all, CardSelectScreenManager.SortMode.Level, 0));
			Assert.Equal(new[] { 1501, 1507 }, show(all, CardSelectScreenManager.SortMode.Rarity, 1));
			Assert.Equal(new[] { 1001, 1002, 1008, 1003 }, show(all, CardSelectScreenManager.SortMode.Name, 0));
		}

		/// <summary>Calls a private method whose first parameter is a ref list; returns the list it leaves there.</summary>
		static T Call<T>(object target, string method, T list, object argument)
		{
			// Reflection writes the ref argument's final value back into args, so args[0] holds
			// the list the method left.
			var args = new[] { list, argument };
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
			return (T)args[0];
		}

		[Fact]
		public void MiningNeedsADugNeighbourAndEnoughStamina()
		{
			long nowMs = s_Now * 1000;
			// The map is 10 wide and 20 deep, and only cell index 5 has been mined. Index 5 is
			// cell x 5, z 0, because indexes run i % 10 across and i / 10 down.
			string mapJson = $"{{'serverUTC':{s_Now},'playerMiningMap':{{'width':10,'depth':20,'base_seed':1234,'expiry':{nowMs + 3600000},'mined_blocks':[5],"
				+ "'block_types':{'0':{'spawn_chance':70,'stamina_cost':1},'1':{'spawn_chance':18,'stamina_cost':2},'2':{'spawn_chance':4,'stamina_cost':3},'3':{'spawn_chance':8,'stamina_cost':4}}},"
				+ $"'playerMiningState':{{'stamina':3,'last_refresh':{nowMs - 3700000}}}}}";
			Update(mapJson);
			var map = new GameObject("Mine").AddComponent<MiningMap>();
			Messages.Invoke(map, "Awake", null, false);
			MiningMap.CellContentType content;
			Func<int, int, bool> mineable = (x, z) => map.CanMineCell(x, z, out content);

			// A mined cell cannot be mined again and reads as Ground. Its side neighbours can be
			// mined, but the diagonal 4,1 and the cell two below, 5,2, cannot.
			Assert.False(map.CanMineCell(5, 0, out content));
			Assert.Equal(MiningMap.CellContentType.Ground, content);
			Assert.True(mineable(5, 1) && mineable(4, 0) && mineable(6, 0));
			Assert.False(mineable(4, 1));
			Assert.False(mineable(5, 2));

			// All 200 cells are read. Re-applying the same map must reproduce exactly the same
			// contents, and four block types other than Ground must be present.
			var before = Enumerable.Range(0, 200).Select(i => map.GetCellContent(i % 10, i / 10)).ToList();
			Assert.Equal(4, before.Where(c => c != MiningMap.CellContentType.Ground).Distinct().Count());
			Update(mapJson);
			Assert.Equal(before, Enumerable.Range(0, 200).Select(i => map.GetCellContent(i % 10, i / 10)));

			// The costs follow the block_types stamina_cost values 1 to 4. Hidden cells cost
			// 10000.
			Assert.Equal(new[] { 1, 2, 3, 4, 10000 }, new[] { MiningMap.CellContentType.Dirt, MiningMap.CellContentType.Gold,
				MiningMap.CellContentType.Gems, MiningMap.CellContentType.Stone, MiningMap.CellContentType.NotVisible }.Select(map.GetRequiredStamina));
			// Stamina 3 last refreshed 3700 s ago reads as 5. Stamina 9 with the same age reads as
			// 10 rather than 11, so regeneration stops at 10.
			Assert.Equal(5, (int)User.GetMiningStamina());
			Update($"{{'playerMiningState':{{'stamina':9,'last_refresh':{nowMs - 3700000}}}}}");
			Assert.Equal(10f, User.GetMiningStamina());
		}

		[Fact]
		public void PlayerUpdatesApplyEverySectionBeforeTellingListeners()
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			string seen = null;
			bool rewardBeforeListeners = false;
			PlayerRewardUpdate reward = null;
			// Records what the details listener saw. The reward listener notes whether it ran
			// before that, while seen was still null.
			BrickWarsUser.UserDataChanged onDetails = u => seen = u.DisplayName + " " + u.CoinBalance + " " + u.GetItemCount(2000) + " " + u.GetCurrentDeckSlot();
			PlayerRewardUpdate.RewardUpdated onReward = r => { reward = r; rewardBeforeListeners = seen == null; };
			User.OnDetailsChanged += onDetails;
			PlayerRewardUpdate.OnRewardUpdated += onReward;
			try
			{
				Update($"{{'serverUTC':{now + 3600},'playerDetails':{{'display_name':'Tester','current_arena_xp':{{}},'current_level':2}},"
					+ "'playerBank':{'coins':77,'gems':1},'playerInventory':{'items':{'2000':9}},'playerDecks':{'selected_deck_index':3,'decks':{'3':[1001]}},"
					+ "'playerReward':{'chest_id':4000,'currencies':{'coins':5},'items':{'2000':1}}}");
			}
			finally
			{
				// The listeners are removed even if Update throws, so none stay attached to the
				// shared user for later tests.
				User.OnDetailsChanged -= onDetails;
				PlayerRewardUpdate.OnRewardUpdated -= onReward;
			}

			// The name, coins, item 2000, and deck slot 3 must all be applied before the details
			// listener fires. The reward must be delivered before it.
			Assert.Equal("Tester 77 9 3", seen);
			Assert.True(rewardBeforeListeners);
			Assert.Equal(new[] { 4000, 5, 1 }, new[] { reward.m_ChestId, reward.GetCurrencyCount("coins"), reward.GetItemCount(2000) });
			// serverUTC an hour ahead shifts ServerUTCSeconds by about 3600. The range allows for
			// rounding and elapsed time.
			Assert.InRange(Backend.ServerUTCSeconds - DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond, 3598, 3601);
			// The server clock is set back to now, so later tests do not see the one-hour shift.
			Update($"{{'serverUTC':{DateTimeOffset.UtcNow.ToUnixTimeSeconds()}}}");
		}
	}
}
