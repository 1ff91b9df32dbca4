/*
 * Starts the game as a child process against the backend and collector run by the test, and checks
 * its start-up. The cases are first registration and config download, a second run reusing the
 * guest and cached config, a backend that cannot be reached, a forced update, short
 * background-and-resume cycles, and relogin and console commands pushed by the server. LoadTypes
 * reads back the collector's load-game timing events in the order they arrived.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using AnalyticsServer;
using Xunit;

namespace Tests
{
	/// <summary>The game's start, run as a user starts it, against the backend and collector stand-ins in this process.</summary>
	public class StartupJobTests : JobTest
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so every test's games run with
		/// GAME_CONNECTION_LOG=1.
		/// </summary>
		public StartupJobTests() { m_ExtraEnv["GAME_CONNECTION_LOG"] = "1"; }

		[Fact]
		public void FirstRunRegistersLogsInLoadsTheConfigAndOpensTheFrontEnd()
		{
			m_ExtraEnv["ANALYTICS_TEST_MODE"] = "true";
			string output = Run(FrontEnd, "player");

			Assert.Contains("Not authenticated, registering player", output);
			Assert.Contains("Refresh config bundle completed with result: Downloaded", output);
			Assert.Contains("[scene] FrontEnd/scn_FrontEnd loaded", output);
			Assert.Contains("[screen] LoadingScreen/LoadingPercent: 100%", output);
			Assert.Matches(@"player Guest\d+ \(\w+\) level 1", output);
			Assert.Contains("coins 100 gems 20", output);
			Assert.Contains("deck 0: Card 1001 [1001], Card 1002 [1002]", output);
			Assert.Contains("chest slot 0: Chest 4002 [4002] Locked", output);
			Assert.Contains("inventory: 1001 x1", output);
			// The version label must end with the config bundle hash from its 29th character on,
			// then "(Local)", then the test-mode note set by ANALYTICS_TEST_MODE.
			Assert.Contains("[screen] MainFrame/VersionLabel: 1.0.0.1/" + m_Backend.ConfigBundleHash.Substring(28) + " (Local) analytics test mode", output);
		}

		[Fact]
		public void SecondRunKeepsTheGuestAndTheCachedConfig()
		{
			Run(FrontEnd);
			// The second run must find the guest and config left by the first.
			string second = Run(FrontEnd, "pause", "resume", "wait 2");

			Assert.Contains("Refresh config bundle completed with result: UpToDate", second);
			Assert.Equal(new[] { "first_time", "second_plus" }, LoadTypes());
			Assert.DoesNotContain("registering player", second);
			// Over both runs, the config is downloaded once and the device is authenticated once.
			Assert.Equal(1, Count(BackendLog, "GET /downloadable/ConfigBundle"));
			Assert.Equal(1, Count(BackendLog, ".DeviceAuthenticationRequest"));
			Assert.Contains("[scene] FrontEnd/scn_FrontEnd loaded", second);
		}

		[Fact]
		public void BackendDownTimesOutAndRestartsFromTheLoader()
		{
			// The game is run directly through HostProcess.Run, with Env built from a free port.
			string output = HostProcess.Run(m_Data, Env(HostProcess.FreePort()), "skip 14; skip 2; popup \"Try again\"; wait 1");

			int popup = output.IndexOf("[Popup] Connection Lost: Connection to server has been lost.");
			// The connection-lost popup must appear only after "> skip 2" has been echoed.
			Assert.True(popup > output.IndexOf("> skip 2"), output);
			Assert.Contains("BackendError_timeOutOnLoad", output);
			// Tapping "Try again" loads the loader scene a second time.
			Assert.Equal(2, Count(output, "[scene] FrontEnd/scn_FrontendLoader loaded"));
		}

		[Fact]
		public void OutdatedClientIsSentToTheStore()
		{
			m_Backend.UpdateDetails = true;
			// No FrontEnd command is given, because the update popup stops start-up before the
			// front end.
			string output = Run("wait 5", "popup Update", "wait 1");

			Assert.Contains("[Popup] Update Available: Good news! A new version is available now! [Update]", output);
			Assert.Matches(@"\[Application\] OpenURL: \S+", output);
			Assert.DoesNotContain("[scene] FrontEnd/scn_FrontEnd loaded", output);
		}

		[Fact]
		public void ShortResumeOnlyLogsAndSendsTheInventoryEvent()
		{
			string output = Run(FrontEnd, "pause", "resume", "wait 1", "pause", "resume", "wait 2");

			Assert.Contains("Only backgrounded for", output);
			// The loader scene loads only once, so neither resume restarted the game.
			Assert.Equal(1, Count(output, "[scene] FrontEnd/scn_FrontendLoader loaded"));
			var inventory = m_Collector.Received.Select(l => JsonNode.Parse(l)).First(e => e["event_type"].GetValue<string>() == "inventory");
			Assert.Equal("resume", inventory["data"]["source"].GetValue<string>());
		}

		[Fact]
		public void ServerMessagesReloginAndRunDeveloperConsoleCommands()
		{
			// The new player's details with is_developer set become the PlayerLogin answer.
			// DeepClone is needed because a JsonNode that already has a parent cannot be added to
			// another object.
			var developer = JsonNode.Parse(File.ReadAllText(Path.Combine(m_Backend.DataFolder, "newPlayer.json")))["playerDetails"].AsObject();
			developer["is_developer"] = true;
			m_Backend.EventAnswers["PlayerLogin"] = new JsonObject { ["playerDetails"] = developer.DeepClone() };
			using (var host = new HostProcess(m_Data, Env(), "--"))
			{
				host.Send(FrontEnd);
				host.Send("wait 0");
				// Waits until the game echoes "wait 0", so the front end is reached before the
				// server messages are sent.
				HostProcess.WaitFor(() => host.Output.Contains("> wait 0"), 60);
				m_Backend.SendScriptMessage(null, "ForceRelogin", null);
				m_Backend.SendScriptMessage(null, "ConsoleCommand", new JsonObject { ["command"] = "ai_units" });
				host.Send("wait 2");
				string output = host.Finish();

				// There are two logins: the first start and the forced relogin.
				Assert.Equal(2, Count(output, "Login Success"));
				Assert.Contains("> ai_units", output);
			}
		}

		/// <summary>The load type of each load-game timing, in the order the collector received them.</summary>
		List<string> LoadTypes()
		{
			// Each received line is parsed as JSON, and only timed_event_load_game events are
			// kept.
			return m_Collector.Received.Select(l => JsonNode.Parse(l)).Where(e => e["event_type"].GetValue<string>() == "timed_event_load_game")
				.Select(e => e["data"]["type"].GetValue<string>()).ToList();
		}
	}
}
