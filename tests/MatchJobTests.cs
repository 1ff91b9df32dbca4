/*
 * Drives the game through scripted text commands (tap, touch cell, skip, board, hand, console…)
 * and checks the printed screen, board, hand and audio lines, the backend log and the analytics
 * events. Run sends a whole command list at once. Tests whose next step depends on what was just
 * printed keep a HostProcess open and send commands one at a time through Do. s_IntoAIMatch brings
 * a test from the front end into the gameplay scene against the AI. Console commands then switch
 * the AI's units or blocks off, force cards or end the match, so results can be predicted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using AnalyticsServer;
using Xunit;

namespace Tests
{
	/// <summary>A match against the AI, from the arena screen to the results, run as a user plays it against the backend and collector stand-ins.</summary>
	public class MatchJobTests : JobTest
	{
		/// <summary>
		/// The list ends at wait-scene Gameplay, so callers carry on inside the match; a second
		/// match entered from the front end drops its first two entries.
		/// </summary>
		static readonly string[] s_IntoAIMatch = { FrontEnd, "wait 1", "tap BattleButton", "wait 1", "tap EnterArenaButton", "wait 1", "tap PlayAIButton", "wait-scene Gameplay" };

		/// <summary>The dock's unit buttons as the hand command shows them: button, card id, cost, affordable.</summary>
		List<(string Button, int Card, int Cost, bool Affordable)> Hand(HostProcess host)
		{
			// Only UnitButton lines match, so the block button is left out. Group 4 is present
			// only when "(not enough mana)" follows, so Affordable is its absence. Example:
			// "[hand] UnitButton2: Card 1001 [1001] cost 2 (not enough mana)" gives
			// ("UnitButton2", 1001, 2, false).
			return Regex.Matches(Do(host, "hand"), @"\[hand\] (UnitButton\d): Card \d+ \[(\d+)\] cost (\d+)( \(not enough mana\))?")
				.Select(m => (m.Groups[1].Value, int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value), !m.Groups[4].Success)).ToList();
		}

		/// <summary>The fireball and row laser cards.</summary>
		static bool Magic(int card) { return card == 1008 || card == 1011; }

		[Fact]
		public void EnteringAnArenaAloneStartsAMatchAgainstTheAI()
		{
			// A one-second matchmaking timeout, so entering alone ends in the "(alone)" match
			// message and an AI opponent within the scene wait.
			m_Backend.MatchTimeout = TimeSpan.FromSeconds(1);
			string output = Run(FrontEnd, "wait 1", "tap BattleButton", "wait 1", "tap EnterArenaButton", "wait-scene Gameplay 20", "wait 4", "hand", "pause", "resume", "wait 2");

			Assert.Contains("[Arena 1]/Title: Arena 1", output);
			Assert.Contains("FindingOpponent/Body/Status: Finding an Opponent that matches your skill level...", output);
			Assert.Contains(".MatchFoundMessage (alone)", BackendLog);
			Assert.Contains("[scene] Gameplay loaded", output);
			Assert.Contains("AI now using persona: Steady", output);
			Assert.Contains("Readying AI player", output);
			// Exactly four hand lines carry cards from this set.
			Assert.Equal(4, Regex.Matches(output, @"\[hand\] \w+: Card (1001|1002|1005|1007|1008|1011) ").Count);
			Assert.Contains(".LogEventRequest GameBegin", BackendLog);
			// Analytics events can arrive after the game output, so wait up to 10 s for three
			// matchmaking events before checking their order.
			HostProcess.WaitFor(() => Events("matchmaking").Count >= 3, 10);
			Assert.Equal(new[] { "start", "found_opponent", "game_start" }, Events("matchmaking").Select(e => e["type"].GetValue<string>()));
			Assert.Single(Events("spend_arena_entry"));
		}

		[Fact]
		public void AnArenaTheCoinsDoNotCoverShowsTheNotEnoughCoinsPopup()
		{
			var details = JsonNode.Parse(File.ReadAllText(Path.Combine(m_Backend.DataFolder, "newPlayer.json")))["playerDetails"].AsObject();
			details["completed_arenas"] = new JsonArray(5000);
			m_Backend.EventAnswers["PlayerLogin"] = new JsonObject { ["playerDetails"] = details.DeepClone(), ["playerBank"] = new JsonObject { ["coins"] = 5, ["gems"] = 0 } };
			// The press and drags swipe the arena selector to another arena; its entry cost of 20
			// exceeds the bank's 5 coins.
			string output = Run(FrontEnd, "wait 1", "tap BattleButton", "wait 1", "press 900 1000", "drag 600 1000", "drag 300 1000", "release", "wait 1", "tap EnterArenaButton", "wait 1");

			Assert.Contains("ArenaSelect/Body/EnterArenaButton/Cost: 20", output);
			Assert.Contains("[screen] MainFrame/NotEnoughCoins/Body/Message: Not enough coins!", output);
			Assert.DoesNotContain("FindingOpponent", output);
			// When the coins fall short, no matchmaking request is sent at all.
			Assert.DoesNotContain("MatchmakingRequest", BackendLog);
		}

		[Fact]
		public void UnitsBlocksAndMagicArePlayedOnTheBoardAndRefusedWhereTheRulesSaySo()
		{
			// Kept open so each step can choose its next command from what the previous one
			// printed.
			using (var host = new HostProcess(m_Data, Env(), "--"))
			{
				foreach (string command in s_IntoAIMatch) Do(host, command);
				Assert.Contains("AI Units Disabled", Do(host, "console ai_units"));
				Do(host, "wait 3");

				// A unit: tap its card, tap a cell; its cost leaves the mana bar and it marches up its lane.
				// The hand is shuffled: mana is waited for until a unit card (a hand always holds one) is affordable.
				var unit = Hand(host).Where(c => c.Affordable && !Magic(c.Card)).OrderBy(c => -c.Cost).FirstOrDefault();
				// Hand is shuffled, so this picks the costliest affordable non-magic card.
				// FirstOrDefault gives a default tuple whose Button is null when no card
				// qualifies. The loop then waits up to ten single frames for mana.
				for (int i = 0; i < 10 && unit.Button == null; i++)
				{
					Do(host, "skip 1");
					unit = Hand(host).Where(c => c.Affordable && !Magic(c.Card)).OrderBy(c => -c.Cost).FirstOrDefault();
				}
				// The last mana value printed so far, read just before the card is played.
				int mana = int.Parse(Regex.Matches(host.Output, @"Mana/Value: (\d+)").Last().Groups[1].Value);
				Do(host, "tap " + unit.Button);
				string placed = Do(host, "touch cell 4 1");
				Assert.Contains("SpendMana(Clone)/Name: Card " + unit.Card, placed);
				// The bound allows one point of mana regained between the reading and the
				// placement. Example: mana 7 and cost 4 allow 0 to 4.
				Assert.InRange(int.Parse(Regex.Match(placed, @"Mana/Value: (\d+)").Groups[1].Value), 0, mana - unit.Cost + 1);
				// Spends the costliest card on cells 5 and 3 of row 1 in turn until some card is
				// unaffordable (at most eight plays), so the First below finds one.
				for (int i = 0; i < 8 && Hand(host).All(c => c.Affordable); i++)
				{
					Do(host, "tap " + Hand(host).OrderBy(c => -c.Cost).First().Button);
					Do(host, "touch cell " + (i % 2 == 0 ? 5 : 3) + " 1");
				}
				Do(host, "tap " + Hand(host).First(c => !c.Affordable).Button);
				Assert.Contains("NotEnoughMana(Clone): Not enough mana!", Do(host, "touch cell 5 1"));
				Do(host, "skip 3");
				// After three frames the unit is either still marching or already attacking a
				// block in lane 4.
				Assert.Matches(@"\[board\] your Card " + unit.Card + @" lane 4 row \d+ health \d+/\d+ (March|AttackBlock)", Do(host, "board"));

				// A block formation: it lands in the player's rows, the formation timer runs and a new one is drawn.
				Do(host, "tap BlockButton");
				Do(host, "touch cell 6 2");
				// The timer shows as "(ready in N s)"; tapping again before it runs out is refused
				// with TooSoonToPlace.
				Assert.Matches(@"\[hand\] BlockButton: [.#A-Z/]+ \(ready in \d s\)", Do(host, "hand"));
				Do(host, "tap BlockButton");
				Assert.Contains("TooSoonToPlace(Clone): Not ready yet!", Do(host, "touch cell 6 2"));
				Do(host, "skip 7");
				// Seven frames let the formation land; the pattern looks for a '#' cell in rows 0
				// to 4.
				Assert.Matches(@"\[board\] +[0-4] [^\n]*#", Do(host, "board"));
				Do(host, "press BlockButton");
				Do(host, "drag 540 600");
				Do(host, "drag cell 6 2");
				// A new formation dropped by drag onto cell 6 2, where the first one was placed,
				// is refused.
				Assert.Contains("CannotPlaceHere(Clone): Can't place here!", Do(host, "release"));

				// A magic card dragged onto the opponent's blocks burns them.
				Do(host, "skip 10");
				// With AI blocks off, no new AI blocks are laid; the blocks already on the board
				// stay as targets.
				Assert.Contains("AI Blocks Disabled", Do(host, "console ai_blocks"));
				// Until a magic card is drawn, wait six frames for mana and spend the cheapest
				// card on cell 0 1 to draw another, at most eight times.
				for (int i = 0; i < 8 && !Hand(host).Any(c => Magic(c.Card)); i++)
				{
					Do(host, "skip 6");
					Do(host, "tap " + Hand(host).OrderBy(c => c.Cost).First().Button);
					Do(host, "touch cell 0 1");
				}
				var magic = Hand(host).First(c => Magic(c.Card));
				// Finds the first board row holding a '=' cell. Group 2 holds the cells before it
				// as "x " pairs, so half its length is the lane. Example: "[board]  9 . . =" gives
				// ". . ", length 4, lane 2.
				var target = Regex.Match(Do(host, "board"), @"\[board\] +(\d+) ((?:\S )*?)=").Groups;
				int row = int.Parse(target[1].Value), lane = target[2].Value.Length / 2;
				Do(host, "skip 3");
				Do(host, "press " + magic.Button);
				Do(host, "drag 540 600");
				Do(host, "drag cell " + lane + " " + row);
				Assert.Contains("SpendMana(Clone)/Name: Card " + magic.Card, Do(host, "release"));
				Do(host, "skip 4");
				// Takes the text of that row after its number; below, its cell at the target lane
				// must no longer be '='.
				string after = Regex.Match(Do(host, "board"), @"\[board\] +" + row + " (.*)").Groups[1].Value;
				Assert.NotEqual('=', after.Split(' ')[lane][0]);
				host.Finish();
			}
		}

		[Fact]
		public void TheMatchEndsOnTheClockShowsTheRewardAndTheSameCommandsGiveTheSameResult()
		{
			// Both AI sides are off, every card is 1001 and the end game is on. Two units are
			// played, set_time 40 brings on the 30-second warning, the skips run out the clock,
			// and "player" prints the bank and chest slots.
			string[] match = s_IntoAIMatch.Concat(new[] { "console ai_units", "console ai_blocks", "console force_player_card 1001", "console toggle_end_game", "wait 3",
				"tap UnitButton0", "touch cell 4 1", "skip 1", "tap UnitButton1", "touch cell 6 1", "skip 15", "console set_time 40", "skip 15", "skip 30", "wait 1",
				"tap ContinueButton", FrontEnd, "wait 3", "player", "pause", "resume", "wait 2" }).ToArray();
			// A second match in the same game: only the card picked last shows as selected.
			string first = Run(match.Concat(s_IntoAIMatch.Skip(2)).Concat(new[] { "wait 3", "tap UnitButton0", "tap BlockButton", "look Bottom" }).ToArray());
			// The same commands run again, so the two results can be compared.
			string second = Run(match);

			Assert.Contains("AI Units Disabled", first);
			Assert.Contains("Disabled end-game", first);
			Assert.Contains("End game is enabled", first);
			Assert.Contains("OpponentScore/Text: 8", first);
			Assert.Contains("[screen] HUD/Top/Rush: Rush! Mana charges faster", first);
			Assert.Contains("[screen] HUD/Top/TimeWarning: 30 seconds left!", first);
			Assert.Contains("[screen] Screens/VsResults/Result: Victory!", first);
			Assert.Contains("[screen] Screens/VsResults/Reward/Name: Chest 4002", first);
			Assert.Contains("[screen] Screens/VsResults/Coins: +10", first);
			Assert.Equal(2, Directory.GetFiles(Path.Combine(m_Data, "persistent"), "Replay_*.replay").Length);
			Assert.Contains("coins 110 gems 20", first);
			Assert.Contains("chest slot 1: Chest 4002 [4002] Locked", first);
			// After "look Bottom", only BlockButton prints a Selected line, though UnitButton0 was
			// tapped before it.
			Assert.Equal(new[] { "BlockButton" }, Regex.Matches(first.Substring(Index(first, "> look Bottom")), @"(\w+)/Selected: ").Select(m => m.Groups[1].Value));
			// Keeps only the lines before "> player" that show a score or a results-screen entry
			// other than a name.
			Func<string, string[]> result = o => o.Remove(Index(o, "> player")).Split('\n').Where(l => l.Contains("Score/Text") || l.Contains("VsResults/") && !l.Contains("/Name:")).ToArray();
			Assert.Equal(result(first), result(second));
			// Waits up to 10 s until both runs' match events have arrived.
			HostProcess.WaitFor(() => Events("match").Count >= 2, 10);
			Assert.All(Events("match"), e => Assert.Equal("win", e["result"].GetValue<string>()));
		}

		[Fact]
		public void TheMatchScreensShowHeartsLeadBoostCostFormationTimerCountdownArenaAndResult()
		{
			// Every card is 1001 (cost 2, one wall hit point), with the clock, mana and formation timer running as in a match.
			string output = Run(s_IntoAIMatch.Concat(new[] { "console ai_units", "console ai_blocks", "console force_player_card 1001", "console toggle_end_game",
				"console instant_units", "console instant_blocks", "wait 3", "hand", "look HUD/Top", "look BlockButton",
				"tap UnitButton0", "touch cell 4 1", "tap UnitButton1", "touch cell 6 4", "press UnitButton2", "drag 540 600", "drag cell 5 1", "release",
				"console test_block ManaBlock", "tap BlockButton", "touch cell 2 2", "look BlockButton", "press BlockButton", "drag 540 600", "drag cell 7 3", "release",
				"skip 7", "tap BlockButton", "touch cell 7 3", "skip 1", "look HUD/Top/OpponentHearts",
				"console set_time 6", "skip 1", "skip 1", "skip 1", "console lose", "look HUD", "skip 2", "look VsResults" }).ToArray());
			// What the Nth run of a command printed, up to the next command.
			Func<string, int, string> seen = (command, n) =>
			{
				// Each pass searches from just after the previous hit, so n = 2 finds the second
				// "> look BlockButton". The slice ends at the next prompt line, or at the end of
				// the output.
				int at = -1;
				for (int i = 0; i < n; i++) at = Index(output, "> " + command + Environment.NewLine, at + 1);
				int end = output.IndexOf(Environment.NewLine + "> ", at + 1, StringComparison.Ordinal);
				return output.Substring(at, (end < 0 ? output.Length : end) - at);
			};
			// Counts the heart images of one kind in a look's output.
			Func<string, string, int> hearts = (look, kind) => Count(look, "Heart(Clone): image " + kind);

			Assert.Contains("[screen] Screens/VsIntro/Arena/Name: Arena 1", output);
			// At the start, 10 full hearts show, that is 20 wall points.
			Assert.Equal(10, hearts(seen("look HUD/Top", 1), "HeartFull"));
			string formation = Regex.Match(output, @"\[hand\] BlockButton: ([.#A-Z/]+)").Groups[1].Value;
			// Every formation character other than '.' and '/' must show as one layout cell on the
			// block button.
			Assert.Equal(formation.Count(c => c != '.' && c != '/'), Count(seen("look BlockButton", 1), "/Layout/Cell_"));
			Assert.Matches(@"\[screen\] GameInput/UnitPlacementIndicator/Cost: [01]/2", output);
			// After "test_block ManaBlock" and a placement, the button shows one cell, Cell_2_2.
			Assert.Equal(new[] { "Cell_2_2: image Block" }, Regex.Matches(seen("look BlockButton", 2), @"Cell_\d_\d: [^\r\n]*").Select(m => m.Value));
			Assert.Matches(@"\[screen\] GameInput/BlockPlacementIndicator/Timer: [56]sec", output);
			Assert.Contains("[screen] HUD/Bottom/Mana/Boost: +5%", output);
			// A heart per two wall hit points, an odd point a half heart: as many as the score the units left.
			string hit = seen("look HUD/Top/OpponentHearts", 1);
			// Takes the opponent score last printed before that look. Example: 7 points should
			// show 3 full hearts and 1 half.
			int points = int.Parse(Regex.Matches(output.Substring(0, output.IndexOf(hit, StringComparison.Ordinal)), @"OpponentScore/Text: (\d+)").Last().Groups[1].Value);
			Assert.True(points < 10 && hearts(hit, "HeartFull") == points / 2 && hearts(hit, "HeartHalf") == points % 2, points + hit);
			Assert.True(Index(output, "[screen] HUD/Top/Status/PlayerLeads: You lead!") < Index(output, "[screen] HUD/Top/Status/OpponentLeads: Opponent leads!"), output);
			// From set_time 6, the countdown shows 5 to 2; the backreference requires each Second
			// digit to print its own number.
			Assert.Equal(new[] { "5", "4", "3", "2" }, Regex.Matches(output, @"\[screen\] HUD/Countdown/Second(\d): \1").Select(m => m.Groups[1].Value));
			Assert.Equal(4, Count(output, "[audio] Tick plays"));
			string lost = seen("look HUD", 1);
			Assert.Contains("HUD/HurtFlash: image HurtFlash", lost);
			// After console lose, the player's side shows five empty hearts.
			Assert.Equal(5, Count(lost, "PlayerHearts/Heart(Clone): image HeartEmpty"));
			Assert.Contains("Screens/VsResults/ResultPicture: image Loser", seen("look VsResults", 1));
		}

		[Fact]
		public void TheAIDeploysPlacesBlocksAndTauntsAndTheConsoleEndsItInADraw()
		{
			var persona = JsonNode.Parse(File.ReadAllText(Path.Combine(m_Backend.DataFolder, "events", "GetAIPersona.json"))).AsObject();
			// Both taunt chances are set to 100, so each chance to taunt is taken.
			persona["aiPersona"]["hurt_taunt_chance"] = 100;
			persona["aiPersona"]["score_taunt_chance"] = 100;
			m_Backend.EventAnswers["GetAIPersona"] = persona;
			using (var host = new HostProcess(m_Data, Env(), "--"))
			{
				foreach (string command in s_IntoAIMatch.Append("wait 3")) Do(host, command);
				Do(host, "tap TauntButton");
				Assert.Contains("[screen] HUD/Top/Taunts/PlayerTaunt/Bubble/Text: Taunt 2", Do(host, "tap Taunt2"));

				// The AI deploys and builds; when one of its units reaches the player's wall, it taunts.
				for (int i = 0; i < 15 && !host.Output.Contains("OpponentTaunt/Bubble"); i++) Do(host, "skip 4");
				Assert.Matches(@"\[screen\] HUD/Top/Taunts/OpponentTaunt/Bubble/Text: Taunt [34]", host.Output);
				Assert.Matches(@"\[screen\] HUD/Top/PlayerScore/Text: [0-9]\r?\n", host.Output);
				string board = Do(host, "board");
				// A board row holds an 'x' or '=' cell, so the AI has built.
				Assert.Matches(@"\[board\] +\d+ [^\n]*[x=]", board);
				// The AI unit line may already be in the output or only appear after three more
				// frames.
				Assert.Matches(@"\[board\] enemy Card 10\d\d lane \d row \d+", host.Output + Do(host, "skip 3") + Do(host, "board"));

				// console draw ends the match at once on the results screen.
				string end = Do(host, "console draw");
				Assert.Contains("[screen] Screens/VsResults/Result: Draw!", end);
				Assert.Contains("[screen] Screens/VsResults/Opponent/Score: 0", end);
				host.Finish();
			}
		}
	}
}
