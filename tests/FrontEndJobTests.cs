/*
 * Drives the front end through the host with scripted taps, swipes and waits, then checks what the
 * host printed, the backend's saved player document, how many backend requests were logged and
 * which analytics events arrived. Tests override m_Backend.EventAnswers before Run to shape login
 * and event answers; Answer merges extra keys over the stock answer file. Each script starts with
 * Opened so that the front-end scene is loaded. Each ends with Upload, the same pause, resume and
 * wait the analytics job tests use before reading what the collector received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using AnalyticsServer;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The front end's jobs run as a user runs them: the host's pages, touches on their buttons, the backend
	/// stand-in's answers and the events that reach the analytics collector (all in this process but the host).
	/// </summary>
	public class FrontEndJobTests : JobTest
	{
		const string Opened = "wait-scene FrontEnd/scn_FrontEnd; skip 1";
		const string Upload = "pause; resume; wait 2";

		/// <summary>
		/// The space after the key keeps one event key from also counting a longer key that starts
		/// with it.
		/// </summary>
		int Requests(string eventKey) { return Count(BackendLog, ".LogEventRequest " + eventKey + " "); }

		List<string> Interactions(string location)
		{
			return Events("ui_interact").Where(e => (string)e["location"] == location).Select(e => (string)e["element"]).ToList();
		}

		/// <summary>The saved document of the one player the backend has.</summary>
		JsonNode Document()
		{
			// The backend's state holds a single player, so the first entry is the one this run
			// changed.
			return JsonNode.Parse(File.ReadAllText(Path.Combine(m_Backend.StateFolder, "players.json")))[0]["document"];
		}

		/// <summary>An event's answer from the data files, with more keys.</summary>
		JsonObject Answer(string eventKey, string more)
		{
			string file = Path.Combine(m_Backend.DataFolder, "events", eventKey + ".json");
			var answer = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
			// Quotes are written as ' in the callers and turned into " here. Each value is cloned
			// before it is attached, because a JsonNode can have only one parent.
			foreach (var kv in JsonNode.Parse(more.Replace('\'', '"')).AsObject().ToList()) answer[kv.Key] = kv.Value.DeepClone();
			return answer;
		}

		[Fact]
		public void ShelfAndSwipesMoveBetweenPagesUnderTheTopPanel()
		{
			string output = Run(Opened, "tap Shelf/CardsButton", "skip 1.5", "press 700 900", "drag 300 900", "release", "skip 1.5",
				"press 300 900", "drag 800 900", "release", "skip 1.5", "tap XPButton", Upload);

			// The battle page is shown first and CardsButton opens the cards page. The 700→300
			// swipe returns to battle, and the 300→800 swipe goes back to cards, so the four
			// indexes must rise in that order.
			int battle = Index(output, "[page] Content_2 [scn_Battle]");
			int cards = Index(output, "[page] Content_1 [scn_Cards]");
			int back = output.IndexOf("[page] Content_2 [scn_Battle]", cards);
			Assert.True(battle < cards && cards < back && back < output.LastIndexOf("[page] Content_1 [scn_Cards]"), output);
			Assert.Contains("[screen] MainFrame/TopPanel/XPButton/XP: 0/25", output);
			Assert.Contains("[screen] MainFrame/TopPanel/XPButton/Level: 1", output);
			Assert.Contains("[screen] MainFrame/TopPanel/CoinsButton/Coins: 100", output);
			Assert.Contains("[screen] MainFrame/TopPanel/GemsButton/Gems: 20", output);
			// The new player (100 coins, 15 bricks) can take nine level-1 cards to level 2 (20 coins, 10 bricks); card 1002 is at level 2.
			Assert.Contains("[screen] MainFrame/Shelf/CardsButton/Badge: 9", output);
			// Only the deck button and the XP button count as interactions; the swipes are not
			// reported.
			Assert.Equal(new[] { "deck" }, Interactions("shelf"));
			Assert.Equal(new[] { "xp" }, Interactions("top_bar"));
		}

		[Fact]
		public void DeckEditsAreSavedAndShownOnTheNextStart()
		{
			string output = Run(Opened, "tap Shelf/CardsButton", "skip 1.5", "tap DeckSlot2", "wait 0.5", "tap BlocksTab", "tap SortButton", "tap TroopsTab",
				"tap CardSlot_0/Card(Clone)", "tap Extras/UseButton", "wait 0.5", "press SelectedCardSlot/Card(Clone)", "drag DeckArea/CardSlot(Clone)#3", "release", "wait 1", Upload);

			// Replacing a deck card lowers the shown average cost from 3.5 to 3.3. DeckSlot2 is
			// deck index 1, which the saved document must record as selected.
			Assert.True(Index(output, "Body/AverageCost: 3.5") < Index(output, "Body/AverageCost: 3.3"), output);
			Assert.Contains("Body/SortButton/SortMode: Level", output);
			Assert.Equal(1, (int)Document()["playerDecks"]["selected_deck_index"]);
			Assert.Equal(new[] { 1001, 1002, 1003, 1007, 1008, 1011, 1501, 1502, 1507 }, Document()["playerDecks"]["decks"]["1"].AsArray().Select(n => (int)n));
			Assert.Equal(new[] { "select", "save" }, Events("deck_management").Select(e => (string)e["result"]));
			Assert.Equal(new[] { "deck_slot_2", "sort_cards", "card_use", "drop_to_use" }, Interactions("deck_screen").Where(e => !e.StartsWith("tab_")));

			// A second Run starts the host again against the same backend state, and the "player"
			// command must print deck 1 as saved.
			Assert.Contains("deck 1: Card 1001 [1001], Card 1002 [1002], Card 1003 [1003], Card 1007 [1007]", Run("wait-scene FrontEnd/scn_FrontEnd", "player"));
		}

		[Fact]
		public void CardInfoShowsItsStatsAndUpgradesOrShowsTheShortfall()
		{
			// The "store" map tells the backend to copy the request's CardId into sent.upgraded in
			// the player document, which is checked below.
			m_Backend.EventAnswers["UpgradeCard"] = Answer("UpgradeCard", "{'store':{'CardId':'sent.upgraded'}}");
			// A tapped card's slot moves to the end of the deck area, so the first slot then holds the second card.
			string output = Run(Opened, "tap Shelf/CardsButton", "skip 1.5", "tap DeckArea/CardSlot(Clone)/Card(Clone)", "tap Extras/InfoButton", "wait 0.5",
				"tap CardInfoPopup/Body/UpgradeButton", "wait 1", "tap CardUpgradedPopup/Body/OKButton", "wait 0.5",
				"tap DeckArea/CardSlot(Clone)/Card(Clone)", "tap Extras/InfoButton", "wait 0.5", "tap CardInfoPopup/Body/UpgradeButton", "wait 0.5", Upload);

			// Card 1001 costs 20 coins to upgrade and succeeds. Card 1002 fails with 15 of 20 of
			// its first ingredient and 0 of 1 of its second, so only one UpgradeCard request is
			// sent.
			Assert.Contains("CardInfoPopup/Body/Title: Card 1001", output);
			Assert.Contains("CardInfoPopup/Body/Stats/Attack/Value: 40", output);
			Assert.Contains("CardInfoPopup/Body/Stats/Attack/Upgrade: +4", output);
			Assert.Contains("CardInfoPopup/Body/Stats/MoveSpeed/Value: Medium", output);
			Assert.DoesNotContain("Stats/Radius", output);
			Assert.Contains("CardInfoPopup/Body/UpgradeButton/Cost: 20", output);
			Assert.Contains("CardUpgradedPopup/Body/CardVisuals(Clone)/Level: Level 1", output);
			Assert.Contains("CardInfoPopup/Body/Title: Card 1002", output);
			Assert.Contains("CardUpgradeFailedPopup/Body/Missing/Ingredient1/Count: 15/20", output);
			Assert.Contains("CardUpgradeFailedPopup/Body/Missing/Ingredient2/Count: 0/1", output);
			Assert.Equal(1001, (int)Document()["sent"]["upgraded"]);
			Assert.Equal(1, Requests("UpgradeCard"));
			Assert.Equal(new[] { "view_info", "upgrade", "view_info" }, Events("card_management").Select(e => (string)e["type"]));
		}

		[Fact]
		public void ChestsOpenAndSlotChestsUnlockForGems()
		{
			var login = JsonNode.Parse(File.ReadAllText(Path.Combine(m_Backend.DataFolder, "newPlayer.json")));
			// Ten of item 2999 are added to the login inventory, and the reward chest must show
			// 10/10. The free chest opened ten seconds before login. Slot chests 0 and 1 are
			// locked, needing 3 h and 10 h to open.
			login["playerInventory"]["items"]["2999"] = 10;
			m_Backend.EventAnswers["PlayerLogin"] = new JsonObject
			{
				["playerInventory"] = login["playerInventory"].DeepClone(),
				["playerChests"] = JsonNode.Parse("{'freeChests':{'0':{'chest_id':4000,'opening_time':'$now-10'}},'slotChests':{'0':{'chest_id':4002,'opening_time':0,'total_opening_time':10800},'1':{'chest_id':4002,'opening_time':0,'total_opening_time':36000}}}".Replace('\'', '"')),
			};
			// After the free chest opens, the top panel must show the answer's 115 coins.
			m_Backend.EventAnswers["OpenFreeChest"] = Answer("OpenFreeChest", "{'playerBank':{'coins':115,'gems':21}}");
			string output = Run(Opened, "tap RewardChest", "wait 0.5", "skip 2", "tap DoneButton", "wait 0.5", "tap FreeChest", "wait 0.5", "skip 2", "tap DoneButton", "wait 0.5",
				"tap ChestSlot1", "wait 0.5", "tap ChestPopup/Body/Locked/UnlockButton", "skip 1.5", "tap ChestPopup/Body/CloseButton", "wait 0.5",
				"tap ChestSlot2", "wait 0.5", "tap CannotUnlock/UnlockNowButton", "wait 0.5", "tap NotEnoughGemsPopup/Body/OKButton", "wait 0.5",
				"tap ChestSlot1", "wait 0.5", "tap Unlocking/UnlockNowButton", "wait 0.5", "skip 2", "tap DoneButton", "wait 0.5", "player", Upload);

			Assert.Contains("RewardChest/Progress: 10/10", output);
			Assert.True(Index(output, "ChestRewardPopup/Body/ChestName: Chest 4001") < Index(output, "ChestRewardPopup/Body/Coins: 10"), output);
			Assert.True(Index(output, "ChestRewardPopup/Body/ChestName: Chest 4000") < Index(output, "[screen] MainFrame/TopPanel/CoinsButton/Coins: 115"), output);
			// A 3-hour lock costs 18 gems to skip and a 10-hour one costs 60, about 6 gems per
			// hour. With 60 the player lacks the gems, so the NotEnoughGems popup appears.
			Assert.Contains("ChestPopup/Body/Locked/UnlockTime: 3H 00min", output);
			Assert.Contains("ChestPopup/Body/Unlocking/UnlockNowButton/Cost: 18", output);
			Assert.Contains("ChestPopup/Body/CannotUnlock/UnlockNowButton/Cost: 60", output);
			Assert.Contains("NotEnoughGemsPopup/Body/Message: Not enough gems", output);
			Assert.True(Index(output, "ChestRewardPopup/Body/ChestName: Chest 4002") < Index(output, "ChestRewardPopup/Body/Coins: 30"), output);
			// Three chests are opened (reward, free, slot), and each one broadcasts
			// AnimCallback_OnDone once.
			Assert.Equal(3, output.Split("Broadcast 'AnimCallback_OnDone'").Length - 1);
			// ChestSlot1 is slot 0. After it is paid open, that slot is empty, while slot 1 still
			// holds the locked 4002.
			Assert.DoesNotContain("chest slot 0:", output);
			Assert.Contains("chest slot 1: Chest 4002 [4002] Locked", output);
			Assert.Equal(1, Requests("OpenSlotChest"));
			Assert.Equal(new[] { "reward_chest", "free_chest", "slot_chest" }, Events("open_chest").Select(e => (string)e["type"]));
			var spend = Events("spend_speed_up").Single();
			// The speed-up event records the 18 gems paid for chest 4002.
			Assert.Equal(new object[] { "gems", 18, 4002 }, new object[] { (string)spend["currency_type"], (int)spend["quantity"], (int)spend["chest_id"] });
			Assert.Equal(5, Events("earn_gacha").Count);
		}

		[Fact]
		public void ForgePageShowsTheInventoryAndForgesOrShowsTheShortfall()
		{
			var login = JsonNode.Parse(File.ReadAllText(Path.Combine(m_Backend.DataFolder, "newPlayer.json")));
			// Two of item 2100 are added so that the forge has something to offer. The Forge badge
			// must then show 1.
			login["playerInventory"]["items"]["2100"] = 2;
			m_Backend.EventAnswers["PlayerLogin"] = new JsonObject { ["playerInventory"] = login["playerInventory"].DeepClone() };
			m_Backend.EventAnswers["ForgeItem"] = Answer("ForgeItem", "{'store':{'RecipeId':'sent.recipe','RecipeQuantity':'sent.quantity'}}");
			string output = Run(Opened, "tap Shelf/ForgeButton", "skip 1.5", "tap InventorySlot(Clone)#2", "tap OpenForgeButton", "wait 0.5",
				"tap ForgePopup/Body/ForgeButton", "wait 1", "tap ForgeSuccessPopup/Body/OKButton", "wait 0.5", "tap NextRecipeButton", "tap ForgePopup/Body/ForgeButton", "wait 0.5", Upload);

			Assert.Contains("[screen] MainFrame/Shelf/ForgeButton/Badge: 1", output);
			Assert.True(Index(output, "Body/Details/Name: Brick") < Index(output, "Body/Details/Name: Iron Ingot"), output);
			Assert.Contains("Body/Details/Rarity: Rare", output);
			Assert.Contains("ForgePopup/Body/RecipeName: Iron Ingot (Rare)", output);
			Assert.Contains("ForgeSuccessPopup/Body/ItemName: Iron Ingot", output);
			Assert.Contains("ForgePopup/Body/RecipeName: Mana Crystal (Epic)", output);
			Assert.Contains("ForgeFailedPopup/Body/Missing/Ingredient1/Count: 1/2", output);
			// The backend stores the recipe and quantity that were sent. Only the successful forge
			// reaches the backend; the failed Mana Crystal attempt sends no request.
			Assert.Equal(new[] { 3000, 1 }, new[] { (int)Document()["sent"]["recipe"], (int)Document()["sent"]["quantity"] });
			Assert.Equal(1, Requests("ForgeItem"));
			Assert.Equal(new[] { "success 3000", "fail 3001" }, Events("forge").Select(e => (string)e["type"] + " " + (int)e["recipe_id"]));
			Assert.Equal(new[] { "select_item", "forge" }, Interactions("loot_screen"));
		}

		[Fact]
		public void MineDigsNextToDugCellsWhileStaminaLasts()
		{
			// The Dig answer drops stamina to 0 and stores the sent coordinates, so any later dig
			// must fail for lack of stamina.
			m_Backend.EventAnswers["Dig"] = Answer("Dig", "{'store':{'XCoordinate':'sent.x','YCoordinate':'sent.y'},'playerMiningState':{'stamina':0,'last_refresh':'$nowms'}}");
			string output = Run(Opened, "tap MineButton", "wait 1", "tap Shelf/CardsButton", "mine", "touch map 5 1", "wait 2", "mine", "touch map 0 5", "wait 0.5",
				"touch map 4 0", "wait 0.5", "tap MinePopup/Body/CloseButton", "wait 1", "tap Shelf/CardsButton", Upload);

			Assert.Contains("[scene] FrontEnd/scn_Mining loaded", output);
			Assert.Contains("MinePopup/Body/Stamina/Value: 10/10", output);
			Assert.Contains("MinePopup/Body/ResetTime: 23H 5", output);
			Assert.Contains("! nothing on screen at Shelf/CardsButton", output);
			// Printed map rows show cell 5,1 dug after the touch, and the coordinates move from
			// 5,0 to 5,1.
			Assert.True(Index(output, "mine z  0: # # # # S . D # # #") < Index(output, "mine z  1: # # # # D . D # # #"), output);
			Assert.True(Index(output, "MinePopup/Body/Coordinates: 5,0") < Index(output, "MinePopup/Body/Coordinates: 5,1"), output);
			int reward = Index(output, "Reward(Clone)/Count: +10");
			int cannot = Index(output, "Reward(Clone)/Count: Cannot dig here");
			// The first dig pays +10. Cell 0,5 touches no dug cell and cannot be dug. Cell 4,0 is
			// adjacent but finds stamina at 0.
			Assert.True(reward < cannot && cannot < Index(output, "Reward(Clone)/Count: Out of Stamina"), output);
			Assert.Contains("MinePopup/Body/Stamina/Value: 0/10", output);
			Assert.Equal(new[] { 5, 1 }, new[] { (int)Document()["sent"]["x"], (int)Document()["sent"]["y"] });
			Assert.Equal(1, Requests("Dig"));
			// Of the CardsButton taps, only the one after the mine popup closes finds the button.
			// The taps made while the mine is open hit nothing.
			Assert.Equal(1, output.Split("> tap Shelf/CardsButton").Length - 1 - (output.Split("! nothing on screen at Shelf/CardsButton").Length - 1));
			Assert.Equal(new[] { "coins 10" }, Events("earn_mining").Select(e => (string)e["currency_type"] + " " + (int)e["quantity"]));
			Assert.Equal(new[] { "mine" }, Interactions("main_screen"));
		}
	}
}
