/*
 * Tests that drive the game host with scripted input and then check its text output, its persisted
 * files and the analytics events the collector received. Each test passes a step script to Run and
 * then checks the output with InOrder, which needs the given parts in sequence, and with Played,
 * which lists the audio clips played. The tutorial test and the audio test each run twice on the
 * same data folder, so the second run sees what the first one left behind. The developer test
 * first starts a host only to read the player id, then sets a flag on the backend before the real
 * run.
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
	/// <summary>
	/// The tutorials, the sounds and the music, run as a user plays, through the host against the backend and
	/// collector stand-ins in this process.
	/// </summary>
	public class TutorialAudioJobTests : JobTest
	{
		const string Tap = "touch 540 960";
		const string Upload = "pause; resume; wait 2";

		/// <summary>Asserts that the parts appear in this order.</summary>
		static void InOrder(string output, params string[] parts)
		{
			int at = 0;
			// Each search starts just past the end of the previous match, so a part that only
			// appears before an earlier part does not count.
			foreach (var part in parts) at = Index(output, part, at) + part.Length;
		}

		/// <summary>
		/// Returns the names of clips starting with clipPrefix in the order they played; for
		/// "[audio] Slide_2 plays" and prefix "Slide_" it yields "Slide_2".
		/// </summary>
		static List<string> Played(string output, string clipPrefix)
		{
			return Regex.Matches(output, @"\[audio\] (" + clipPrefix + @"\w*) plays").Select(m => m.Groups[1].Value).ToList();
		}

		[Fact]
		public void ANewPlayerIsWalkedFromTheFreeChestThroughATrainingBattleAndNotAgain()
		{
			string output = Run(FrontEnd, "wait 2", Tap, "wait 0.5", "tap FreeChest", "wait 2", "tap DoneButton", "wait 1", Tap, "wait-scene Gameplay", "wait 4",
				Tap, "wait 0.5", "hand", "press UnitButton0", "drag cell 5 1", "release", "press UnitButton0", "drag cell 4 1", "release", "skip 20", "hand",
				"tap BlockButton", "touch cell 6 2", "skip 60", "wait 2", "tap ContinueButton", "wait 2", Upload);

			InOrder(output, "Dialogue/Text: Welcome, commander!", "Dialogue/Text: A free chest is waiting", "[audio] Pop plays", "[audio] ChestOpen plays",
				"Dialogue/Text: Your reward!", "Dialogue/Text: Now learn to fight", "[scene] Gameplay loaded", "OpponentName: Training Bot", "OpponentScore/Text: 3", "Dialogue/Text: Welcome to training!",
				"Dialogue/Text: Drag your card", "[hand] UnitButton0: Card 1001 [1001] cost 2", "Dialogue/Text: An enemy!", "[audio] Death plays",
				"Dialogue/Text: Place blocks", "[hand] BlockButton: .###.", "> touch cell 6 2", "Time/Text: 0:29", "OpponentScore/Text: ", "Dialogue/Text: Their wall is cracked", "Broadcast 'AnimEventCallback_WaitForResults'",
				"[audio] Fanfare plays", "[scene] FrontEnd/scn_FrontEnd loaded");
			// Exactly one ChestOpen and one Fanfare show that neither tutorial step played twice.
			Assert.Single(Played(output, "ChestOpen"));
			Assert.Single(Played(output, "Fanfare"));
			// Each line is a flag and a tutorial name separated by a tab, in completion order.
			Assert.Equal(new[] { "True\tFree Chest Tutorial", "True\tBattle Tutorial" }, File.ReadAllLines(Path.Combine(m_Data, "persistent", "tutorial_states")));
			var events = m_Collector.Received.Select(l => JsonNode.Parse(l)).ToList();
			// Picks tutorial_name from every event of the given type, in the order the events were
			// received, so the next assertion also checks order.
			Func<string, IEnumerable<string>> names = type => events.Where(e => (string)e["event_type"] == type).Select(e => (string)e["data"]["tutorial_name"]);
			Assert.Equal(new[] { "Free Chest Tutorial", "Battle Tutorial" }, names("tutorial_complete"));
			// Twelve progress events in all across the two tutorials.
			Assert.Equal(5 + 7, names("tutorial_progress").Count());

			// The next match is a normal one: a card dropped where it may not go (a lane's back cell, held by a unit just
			// deployed) is refused, and dragged again onto a free cell it deploys.
			string again = Run(FrontEnd, "wait 2", Tap, "wait 0.5", "tap BattleButton", "skip 1", "tap EnterArenaButton", "skip 1", "tap PlayAIButton",
				"wait-scene Gameplay", "console ai_units", "console force_player_card 1001", "wait 1", "skip 2", "tap UnitButton0", "touch cell 4 0", "skip 1.2",
				"press UnitButton1", "drag cell 4 0", "release", "press UnitButton1", "drag cell 2 1", "release", "skip 1.5", "board");
			// The second run must show no tutorial dialogue, because both tutorials are already
			// recorded as done.
			Assert.DoesNotContain("TutorialDialogue", again);
			InOrder(again, "> drag cell 4 0", "CannotPlaceHere(Clone): Can't place here!", "> drag cell 2 1", "SpendMana(Clone)/Name: Card 1001", "[board] your Card 1001 lane 2 row ");
		}

		[Fact]
		public void ADeveloperSkippingAllTutorialsGoesThroughTheRestAtOnce()
		{
			using (var host = new HostProcess(m_Data, Env(), FrontEnd + "; wait 1; player"))
			{
				// Captures the id in parentheses after the player name printed by the "player"
				// step.
				string id = Regex.Match(host.Finish(), @"player \w+ \((\w+)\)").Groups[1].Value;
				m_Backend.SetDocumentValue(id, "playerDetails.is_developer", true);
			}
			string output = Run(FrontEnd, "wait 2", "gui Debug", "gui Tutorials", "gui Skip tutorials", "key Tab", Tap, "wait-scene Gameplay", "wait 4");

			InOrder(output, "Dialogue/Text: Welcome, commander!", "[Skip tutorials [ON]]", "[scene] Gameplay loaded");
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("Training Bot", output);
			Assert.DoesNotContain("Welcome to training", output);
			// Skipped tutorials are not recorded as completed, so no state file is written.
			Assert.False(File.Exists(Path.Combine(m_Data, "persistent", "tutorial_states")));
		}

		[Fact]
		public void SoundsAndMusicPlayByTheirRulesAndMutingIsKeptForTheNextStart()
		{
			string output = Run(FrontEnd, "wait 2", "tap Shelf/CardsButton", "tap Shelf/ForgeButton", "wait 1", "tap Shelf/BattleButton", "wait 1", "tap Shelf/SocialButton",
				"wait 4", "tap Shelf/BattleButton", "wait 1", "skip 24", "tap MineButton", "wait 1", "tap MinePopup/Body/CloseButton", "wait 0.5",
				"tap SettingsButton", "wait 0.5", "tap MusicButton", "wait 0.5", "audio");

			Assert.Equal("FrontEnd_1", Played(output, "FrontEnd_").First());
			InOrder(output, "[audio] FrontEnd_2 plays", "[scene] FrontEnd/scn_Mining loaded", "[audio] FrontEnd_3 plays");
			// The fourth slide sound wraps back to Slide_1.
			Assert.Equal(new[] { "Slide_1", "Slide_2", "Slide_3", "Slide_1" }, Played(output, "Slide_"));
			Assert.Equal(5, Played(output, "Click_").Count);
			// After MusicButton is tapped, music is silenced at -80 dB while sound stays at 0 dB.
			Assert.Contains("[audio] mixer AudioMixer: Music -80 dB, Sound 0 dB", output);

			// A fresh start on the same data folder must restore the muted music from the previous
			// run.
			string next = Run(FrontEnd, "wait 1", "audio", "tap SettingsButton", "wait 0.5", "look SettingsPopup");
			Assert.Contains("(volume 0.80, Music muted)", next);
			Assert.Contains("[audio] mixer AudioMixer: Music -80 dB, Sound 0 dB", next);
			Assert.Contains("SettingsPopup/MusicButton/Label: \"Music: Off\"", next);
			Assert.Contains("SettingsPopup/SoundButton/Label: \"Sound: On\"", next);
		}
	}
}
