using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The match's special blocks, unit abilities and magic cards, played by a developer account: the
	/// debug menu's "Place enemy blocks" and "Place enemy units" let a card dragged onto the opponent's
	/// side be the AI's, and its AI is switched off until a test hands it a card (console force_ai_card).
	/// </summary>
	public class MatchCardsJobTests : JobTest
	{
		static readonly string[] s_Into = { FrontEnd, "skip 1", "gui Debug", "gui Place enemy blocks", "gui Place enemy units", "gui AI Play Units", "gui AI Play Blocks",
			"key Tab", "tap BattleButton", "skip 1", "tap EnterArenaButton", "skip 1", "tap PlayAIButton", "wait-scene Gameplay", "wait 0.5", "skip 10" };

		public MatchCardsJobTests()
		{
			var details = JsonNode.Parse(File.ReadAllText(Path.Combine(m_Backend.DataFolder, "newPlayer.json")))["playerDetails"].AsObject();
			details["is_developer"] = true;
			m_Backend.EventAnswers["PlayerLogin"] = new JsonObject { ["playerDetails"] = details.DeepClone() };
		}

		/// <summary>Forces every card in hand to the card; the dock shows them once the card on UnitButton0 is played on the cell.</summary>
		static string[] Force(int card, string throwAwayCell)
		{
			return new[] { "console force_player_card " + card, "tap UnitButton0", "touch cell " + throwAwayCell };
		}

		/// <summary>A formation (the single block test_block set) dragged onto a cell: on the opponent's side it is the AI's block.</summary>
		static string[] Drop(string button, int lane, int row)
		{
			return new[] { "press " + button, "drag cell " + lane + " " + row, "release" };
		}

		/// <summary>Each board the output shows: its rows by number (cells by lane), and the text that came with it.</summary>
		static List<(Dictionary<int, string[]> Rows, string Text)> Boards(string output)
		{
			return output.Split("> board").Skip(1).Select(text => (Regex.Matches(text, @"\[board\] +(\d+) ((?:\S ){9}\S)").ToDictionary(m => int.Parse(m.Groups[1].Value), m => m.Groups[2].Value.Split(' ')), text)).ToList();
		}

		/// <summary>The health a unit line of the boards shows, lowest first (that lane's unit of that card and side).</summary>
		static List<int> Healths(string output, string side, int card, int lane)
		{
			return Regex.Matches(output, @"\[board\] " + side + " Card " + card + " lane " + lane + @" row \d+ health (\d+)/").Select(m => int.Parse(m.Groups[1].Value)).OrderBy(h => h).ToList();
		}

		[Fact]
		public void EachSpecialBlockLeavesWhatItsComponentsMakeWhereItIsDestroyed()
		{
			// The AI's fire, poison, confuse, trap and bomb blocks on row 10, the player's mana block; a unit (fire
			// resistance 25 %) runs up each of those lanes and the console destroys every block in its way.
			var commands = new List<string>(s_Into) { "console force_player_card 1003", "console test_block FireBlock", "tap BlockButton", "touch cell 4 2" };
			foreach (var (next, lane) in new[] { ("PoisonBlock", 1), ("ConfuseBlock", 3), ("TrapBlock", 5), ("BombBlock", 7), ("ManaBlock", 9) })
			{
				commands.Add("console test_block " + next);
				commands.AddRange(Drop("BlockButton", lane, 10));
			}
			commands.AddRange(new[] { "tap BlockButton", "touch cell 8 2", "skip 2", "board", "tap UnitButton0", "touch cell 0 0" });
			foreach (int lane in new[] { 1, 3, 5, 7, 9 }) commands.AddRange(new[] { "tap UnitButton0", "touch cell " + lane + " 5" });
			commands.AddRange(new[] { "skip 3", "console clear_blocks" });
			for (int i = 0; i < 5; i++) commands.AddRange(new[] { "skip 1", "board" });
			commands.AddRange(new[] { "console toggle_end_game", "console win", "wait 2" });
			string output = Run(commands.ToArray());

			var boards = Boards(output);
			Assert.Equal(". f . p . c . t . b", string.Join(" ", boards[0].Rows[10]));
			Assert.Equal("M", boards[0].Rows[2][8]);
			Assert.Contains("[screen] HUD/Bottom/Mana/Boost: +5%", output);
			string after = output.Substring(Index(output, "> console clear_blocks"));
			Assert.True(Healths(after, "your", 1003, 1).First() < 110, "burnt: " + after);
			Assert.True(Healths(after, "your", 1003, 3).First() < 110, "poisoned: " + after);
			Assert.Matches(@"your Card 1003 lane 3 row \d+ health \d+/110 March speed 0\.\d", after);
			Assert.Contains("enemy Card 1003 lane 5 row", after);
			// The trap turns the eight cells around it into upgraded blocks, and no cell further out.
			Assert.Contains(boards.Skip(1), b => string.Concat(b.Rows[11].Skip(5).Take(5)).Trim('.').Length == 3 && b.Rows[11].Skip(6).Take(3).All(c => "sfpcb".Contains(c))
				&& "sfpcb".Contains(b.Rows[10][6]) && "sfpcb".Contains(b.Rows[10][8]) && b.Rows[12].Skip(6).Take(3).All(c => c == "."));
			Assert.Equal(90, Healths(after, "your", 1003, 9).First());
			Assert.Contains("[screen] Screens/VsResults/ManaBricks: +1", output);
		}

		[Fact]
		public void UnitsJumpDodgeLayEggsSweepThreeLanesAndRepair()
		{
			// The AI's wood blocks on row 9 in lanes 2 and 4 to 7 and on row 10 in lane 2, the player's on lane 8 row 3, all hurt by 5.
			var commands = new List<string>(s_Into) { "console force_player_card 1004", "console test_block WoodBlock", "tap BlockButton", "touch cell 1 1" };
			foreach (int lane in new[] { 2, 4, 5, 6, 7 }) commands.AddRange(Drop("BlockButton", lane, 9));
			commands.AddRange(Drop("BlockButton", 2, 10));
			commands.AddRange(new[] { "tap BlockButton", "touch cell 8 3", "skip 2", "console damage_blocks", "skip 1", "board" });
			commands.AddRange(Force(1004, "0 6").Skip(1).Concat(new[] { "tap UnitButton0", "touch cell 2 4" }));
			commands.AddRange(Force(1006, "9 1").Concat(new[] { "tap UnitButton0", "touch cell 4 4" }));
			commands.AddRange(Force(1009, "0 4").Concat(new[] { "tap UnitButton0", "touch cell 6 4" }));
			commands.AddRange(Force(1010, "9 4").Concat(new[] { "tap UnitButton0", "touch cell 8 1" }));
			for (int i = 0; i < 8; i++) commands.AddRange(new[] { "skip 1", "board" });
			string output = Run(commands.ToArray());

			var boards = Boards(output);
			Assert.Equal(". . = . = = = = . .", string.Join(" ", boards[0].Rows[9]));
			// The jumper cannot land on the second block: it breaks the first, then clears the second.
			Assert.Contains(boards, b => Regex.IsMatch(b.Text, @"your Card 1004 lane 2 row 1[1-3] ") && b.Rows[10][2] == "=" && b.Rows[9][2] == ".");
			Assert.Contains(boards, b => Regex.IsMatch(b.Text, @"your Card 1006 lane [35] row") && b.Rows[9][4] == "=");
			Assert.Contains(boards, b => b.Rows[6][6] == "E" || b.Rows[7][6] == "E");
			// The egg-layer's one swing takes the three blocks ahead of it at once.
			var sweeps = boards.Zip(boards.Skip(1), (was, now) => string.Concat(was.Rows[9].Skip(5).Take(3)) + ">" + string.Concat(now.Rows[9].Skip(5).Take(3)));
			Assert.Contains("===>...", sweeps);
			Assert.Contains("your WoodBlock lane 8 row 3 health 35/40", boards[0].Text);
			Assert.DoesNotContain("WoodBlock lane 8 row 3", boards.Last().Text);
			Assert.Matches(@"your \w+Block lane 1 row 1 health", boards.Last().Text);
		}

		[Fact]
		public void MagicCardsFreezeUpgradeRollAndCloseCellsForThePlayerAndTheAI()
		{
			// An AI persona that thinks again every 0.1-0.2 s, so it tries its cards often while one fits.
			var persona = JsonNode.Parse(File.ReadAllText(Path.Combine(m_Backend.DataFolder, "events", "GetAIPersona.json"))).AsObject();
			foreach (string snooze in new[] { "move_snooze", "unit_snooze" }) persona["aiPersona"][snooze] = new JsonObject { ["min"] = 0.1, ["max"] = 0.2 };
			m_Backend.EventAnswers["GetAIPersona"] = persona;
			using (var host = Start())
			{
				string Play(params IEnumerable<string>[] parts) { return Do(host, parts.SelectMany(p => p).ToArray()); }
				string Until(Func<string, bool> done) { string board = ""; for (int i = 0; i < 20 && !done(board); i++) board = Do(host, "skip 1", "board"); return board; }

				foreach (string command in s_Into) Do(host, command);
				// An AI unit coming down lane 8 is frozen where the frost lies.
				Play(Force(1001, "9 1"), new[] { "console test_block WoodBlock", "tap BlockButton", "touch cell 1 1" }, Drop("UnitButton0", 8, 12));
				Play(Force(1015, "9 2"), new[] { "tap UnitButton0", "touch cell 8 7" });
				Assert.Matches(@"enemy Card 1001 lane 8 row [5-8] health \d+/\d+ Frozen speed 0\.0", Until(b => b.Contains(" Frozen ")));

				// The upgrade card: refused on a cell without a block, it turns the player's wood block into another kind.
				Play(new[] { "tap BlockButton", "touch cell 4 3" }, Drop("BlockButton", 6, 10));
				Play(Drop("BlockButton", 5, 11));
				Play(Force(1012, "9 3"));
				Assert.Contains("CannotPlaceHere(Clone): Can't place here!", Play(Drop("UnitButton0", 7, 2)));
				Play(Drop("UnitButton0", 4, 3), new[] { "skip 2" });
				Assert.Contains(Boards(Do(host, "board")).Single().Rows[3][4], new[] { "S", "F", "P", "C", "B" });

				// The boulder rolls up lane 6 through the AI's wood block.
				Play(Force(1013, "4 3"), new[] { "tap UnitButton0", "touch cell 6 4" });
				string rolled = Until(b => b.Contains("[board] 10 . . . = . . . . . .") || b.Contains("[board] 10 . . . . . . . . . ."));
				Assert.Matches(@"your Card 1013 lane 6 row \d+", rolled);

				// The no-cast card closes the 3x3 cells around its cell: nothing is cast there (a formation would
				// be refused too, but the debug option that places enemy blocks lets blocks go anywhere).
				Play(Force(1014, "9 5"), new[] { "tap UnitButton0", "touch cell 2 4", "skip 2" });
				Assert.Equal(9, Count(Do(host, "board"), "NoCastCell at"));
				Assert.DoesNotContain("SpendMana", Do(host, "tap UnitButton0", "touch cell 2 4", "skip 1"));

				// The AI casts them through its card scripts where they fit: the upgrade on its wood block in front of
				// the player's unit, the boulder at that unit, the no-cast zone ahead of its own unit near the player's wall.
				Assert.Contains("SpendMana(Clone)/Name: Card 1014", Play(Force(1010, "9 0"), new[] { "tap UnitButton0", "touch cell 5 1", "console ai_units", "console force_ai_card 1012" }));
				Assert.Matches(@"\[board\] 11 (\. ){5}[sfpcb] ", Until(b => Regex.IsMatch(b, @"\[board\] 11 (\. ){5}[sfpcb] ")));
				Do(host, "console force_ai_card 1013");
				Assert.Contains("enemy Card 1013", Until(b => b.Contains("enemy Card 1013")));
				Play(Drop("UnitButton0", 7, 8), new[] { "console force_ai_card 1014" });
				Assert.Equal(3, Count(Until(b => Count(b, "NoCastZone at") == 3), "NoCastZone at"));
			}
		}
	}
}
