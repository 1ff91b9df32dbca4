/*
 * Runs two game processes, each with its own data folder, through matchmaking or a friend
 * challenge into one online match. It checks their printed output, the backend log and the
 * collector's events to see that the games pair up, swap names, keep the same board and both
 * report a desync when one clock is moved. One test instead builds a ConnectionManager inside this
 * process and sends ready-request, ready and turn packets to its peers, checking that every field
 * comes back through the packets' static events. A last test shortens the backend's match timeout
 * and checks that a not-found search and a cancelled one both return to the arena screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using AnalyticsServer;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The online match: two players' games on this machine (each with its own data folder) against one
	/// backend and collector, found by matchmaking and playing in lockstep; the packets they exchange.
	/// </summary>
	public class OnlineMatchTests : JobTest
	{
		/// <summary>
		/// Commands that take a game from the front end into an arena search, with a one-second
		/// wait between the battle screen and the arena button.
		/// </summary>
		static readonly string[] s_IntoArena = { FrontEnd, "wait 1", "tap BattleButton", "wait 1", "tap EnterArenaButton" };

		/// <summary>
		/// xUnit builds a new instance for each test, so each test puts a new folder under
		/// UNET_MATCH_REGISTRY in m_ExtraEnv.
		/// </summary>
		public OnlineMatchTests() { m_ExtraEnv["UNET_MATCH_REGISTRY"] = HostProcess.NewDataDir(); }

		/// <summary>A player's game with its own data folder.</summary>
		HostProcess Player() { return Start(HostProcess.NewDataDir()); }

		/// <summary>
		/// Takes the token after "VsIntro/&lt;label&gt;: " up to the next whitespace. When no such
		/// line exists, the result is an empty string, because a failed Regex match's group value
		/// is empty.
		/// </summary>
		static string Name(string output, string label) { return Regex.Match(output, @"VsIntro/" + label + @": (\S+)").Groups[1].Value; }

		/// <summary>The cells holding a block on a board as the board command prints it.</summary>
		static string[] Blocks(string board)
		{
			// Each "[board] <row> <cells>" line gives a row number and space-separated cells, and
			// every '#' or '=' cell becomes "row/lane" with a zero-based lane. For example,
			// "[board] 6 . # =" yields 6/1 and 6/2. The result is sorted so that two boards can be
			// compared as lists.
			return Regex.Matches(board, @"\[board\] +(\d+) (.*)").SelectMany(m => m.Groups[2].Value.Split(' ').Select((c, lane) => (c, lane))
				.Where(c => c.c == "#" || c.c == "=").Select(c => m.Groups[1].Value + "/" + c.lane)).OrderBy(c => c).ToArray();
		}

		[Fact]
		public void TwoPlayersFoundByMatchmakingPlayOneMatchInLockstepUntilTheirStatesDiffer()
		{
			// Both games are disposed when the using blocks end, even when an assertion throws.
			using (var first = Player())
			using (var second = Player())
			{
				var hosts = new[] { first, second };
				// The same command lists are sent to both games.
				Do(hosts, s_IntoArena);
				Do(hosts, "wait-scene Gameplay 30");
				// The joiner may list the match before it is made, and then lists again 3 s later.
				for (int i = 0; i < 10 && !hosts.All(h => h.Output.Contains("VsIntro/OpponentName")); i++) Do(hosts, "wait 1");
				// Each game's output is taken once both have printed an opponent name, or after
				// ten one-second waits, and the name checks below read this snapshot.
				string[] entered = hosts.Select(h => h.Output).ToArray();

				// Matchmaking paired them: one created the match and hosts it, the other listed and joined it.
				Assert.Equal(2, Count(BackendLog, "-> .MatchFoundMessage user="));
				// Gives -1 if neither game created a match, which makes InRange fail. Otherwise 1
				// - owner is the other game's index.
				int owner = Array.FindIndex(hosts, h => h.Output.Contains("[NetworkMatch] CreateMatch "));
				Assert.InRange(owner, 0, 1);
				// The joiner connects to the host on the loopback address, on whatever port it was
				// given.
				Assert.Matches(@"\[NetworkMatch\] JoinMatch \d+: 127\.0\.0\.1:\d+", hosts[1 - owner].Output);
				// The ready packets carried each one's name and level to the other.
				Assert.All(entered, o => Assert.Contains("[scene] Gameplay loaded", o));
				// Each game's own name must be the other game's opponent name, checked in both
				// directions.
				Assert.Equal(Name(entered[0], "PlayerName"), Name(entered[1], "OpponentName"));
				Assert.Equal(Name(entered[1], "PlayerName"), Name(entered[0], "OpponentName"));
				// Both players start from fresh data folders, and each must see the other's level
				// as Level 1.
				Assert.All(entered, o => Assert.Contains("[screen] HUD/Top/OpponentLevel: Level 1", o));
				// The backend logs one GameBegin for each of the two games.
				Assert.Equal(2, Count(BackendLog, ".LogEventRequest GameBegin"));

				// A block formation the host lays down stands on the same cells in both games; the states stay the same.
				Do(new[] { hosts[owner] }, "tap BlockButton", "touch cell 6 2");
				// Only the host has tapped the cell. Two seconds later both games print their
				// boards, and boards[i] is game i's output for this batch.
				string[] boards = Do(hosts, "wait 2", "board");
				string[] laid = Blocks(boards[owner]);
				Assert.NotEmpty(laid);
				// Every laid cell must lie in rows 0 to 6.
				Assert.All(laid, cell => Assert.Matches(@"^[0-6]/", cell));
				Assert.Equal(laid, Blocks(boards[1 - owner]));
				// The number of '#' cells on the host's board must equal the number of '=' cells
				// on the joiner's, so the same blocks appear with the other mark in the other
				// game.
				Assert.Equal(Regex.Matches(boards[owner], "#").Count, Regex.Matches(boards[1 - owner], "=").Count);
				Assert.All(hosts, h => Assert.DoesNotContain("Out of sync", h.Output));

				// One game's clock moved by the console: each sees the other's state CRC differ.
				Do(new[] { hosts[1 - owner] }, "console set_time 100");
				string[] changed = Do(hosts, "wait 3");
				Assert.All(changed, o => Assert.Contains("[screen] Screens/Desync/Warning: Out of sync", o));
				// Waits, with 20 as its limit, until at least two network_error events have
				// reached the collector, one from each game, before they are parsed.
				HostProcess.WaitFor(() => m_Collector.Received.Count(l => l.Contains("\"network_error\"")) >= 2, 20);
				var errors = m_Collector.Received.Select(l => JsonNode.Parse(l)).Where(e => e["event_type"].GetValue<string>() == "network_error").ToList();
				// Both errors must have the type desync.
				Assert.Equal(new[] { "desync", "desync" }, errors.Select(e => e["data"]["type"].GetValue<string>()));

				// The joiner leaves: the host's game waits for turns that do not come and says so.
				hosts[1 - owner].Finish();
				Assert.Contains("[screen] Screens/ConnectionIssues/Warning: Waiting for your opponent's connection...", Do(new[] { hosts[owner] }, "wait 3")[0]);
				hosts[owner].Finish();
			}
		}

		[Fact]
		public void AnAcceptedFriendChallengeStartsTheOnlineMatchWithTheChallengerHosting()
		{
			using (var challenger = Player())
			using (var friend = Player())
			{
				var both = new[] { challenger, friend };
				// Both games reach the front end and open the social page before the invite is
				// made.
				Do(both, "wait-scene FrontEnd/scn_FrontEnd", "wait 2", "tap Shelf/SocialButton", "wait 1");
				// The invite link is read from the challenger's output after InviteButton is
				// tapped. The friend then opens it with the url command and becomes a friend.
				string link = Regex.Match(Do(new[] { challenger }, "tap InviteButton", "wait 0.5")[0], @"brickwars://friends/accept/\w+").Value;
				Do(new[] { friend }, "url " + link, "wait 1");
				Do(new[] { challenger }, "wait 0.5", "tap FriendRow(Clone)/BattleButton#2", "wait 0.5");
				// The friend accepts the challenge, and then both games wait for Gameplay and for
				// the opponent names, the same way as in matchmaking.
				Do(new[] { friend }, "wait 0.5", "tap AcceptButton", "wait-scene Gameplay 30");
				Do(new[] { challenger }, "wait-scene Gameplay 30");
				for (int i = 0; i < 10 && !both.All(h => h.Output.Contains("VsIntro/OpponentName")); i++) Do(both, "wait 1");

				// The challenge's id names the match: the challenger creates and hosts it, the friend finds and joins it.
				Assert.Equal(2, Count(BackendLog, "-> .ChallengeStartedMessage"));
				// The match name is the word after CreateMatch in the challenger's output, and the
				// friend must list that exact name with ": 1".
				string match = Regex.Match(challenger.Output, @"\[NetworkMatch\] CreateMatch (\w+): \d+").Groups[1].Value;
				Assert.Contains("[NetworkMatch] ListMatches " + match + ": 1", friend.Output);
				Assert.Matches(@"\[NetworkMatch\] JoinMatch \d+: 127\.0\.0\.1:\d+", friend.Output);
				// The friend never creates a match, so only the challenger hosts.
				Assert.DoesNotContain("CreateMatch", friend.Output);
				Assert.Equal(Name(challenger.Output, "PlayerName"), Name(friend.Output, "OpponentName"));
				Assert.Equal(Name(friend.Output, "PlayerName"), Name(challenger.Output, "OpponentName"));
				// Both GameBegin events must carry ArenaId=5000.
				Assert.Equal(2, Count(BackendLog, "GameBegin ArenaId=5000 "));
				challenger.Finish();
				friend.Finish();
			}
		}

		[Fact]
		public void ReadyRequestReadyAndTurnPacketsSentToThePeersArriveWhole()
		{
			// The data root points at a new folder before the manager component is built.
			Application.DataRoot = HostProcess.NewDataDir();
			var manager = new GameObject("ConnectionManager", typeof(ConnectionManager)).GetComponent<ConnectionManager>();
			var received = new List<IPacket>();
			// The handlers are kept in locals so that finally can remove them again. These are
			// static events, and a handler left attached would outlive this test.
			ReadyRequestPacket.ReadyRequestPacketDelegate onRequest = p => received.Add(p);
			ReadyPacket.ReadyPacketDelegate onReady = p => received.Add(p);
			TurnPacket.TurnPacketDelegate onTurn = p => received.Add(p);
			ReadyRequestPacket.OnReadyRequestPacket += onRequest;
			ReadyPacket.OnReadyPacket += onReady;
			TurnPacket.OnTurnPacket += onTurn;
			try
			{
				// Hosting starts before any packet is sent.
				manager.StartHost(null);
				var deck = new List<GameManager.PlayerDetails.Card> { new GameManager.PlayerDetails.Card { m_Id = 1001, m_Level = 2 }, new GameManager.PlayerDetails.Card { m_Id = 1507, m_Level = 1 } };
				var details = new GameManager.PlayerDetails { m_PeerId = 2, m_PlayerId = "p2", m_SkillRating = 1200, m_PlayerName = "Guest2", m_AvatarId = 3, m_Level = 4, m_Deck = deck };
				details.m_Stats = new GameManager.PlayerDetails.Stats { m_EloScore = 1200, m_WinCount = 5, m_LoseCount = 6, m_DrawCount = 7 };
				// Every field of the turn and its one Block command gets a distinct value, so a
				// dropped or swapped field fails the tuple checks below.
				var turn = new TurnPacket { m_TurnNumber = 9, m_PlayerId = 1, m_SimulationCRC = 0xCAFEF00D, m_MatchId = "m1" };
				turn.m_Commands.Add(new UserCommand { m_Type = UserCommand.Type.Block, m_PlayerId = 1, m_CellX = 3, m_CellZ = 11, m_CardId = 1500, m_MarkerId = 4 });
				manager.SendToPeers(new ReadyRequestPacket { m_PeerId = 2, m_MatchId = "m1" });
				manager.SendToPeers(new ReadyPacket { m_MatchId = "m1", m_Content = details });
				manager.SendToPeers(turn);
				// Three engine frames of 1/30 s each let the packets reach this manager's own
				// handlers.
				for (int i = 0; i < 3; i++) EngineLoop.Frame(1f / 30f);

				// Exactly three packets must arrive, in the order they were sent.
				Assert.Equal(3, received.Count);
				var request = Assert.IsType<ReadyRequestPacket>(received[0]);
				Assert.Equal((2, "m1"), (request.m_PeerId, request.m_MatchId));
				var ready = Assert.IsType<ReadyPacket>(received[1]);
				var got = ready.m_Content;
				Assert.Equal(("m1", 2, "p2", 1200, "Guest2", 3, 4), (ready.m_MatchId, got.m_PeerId, got.m_PlayerId, got.m_SkillRating, got.m_PlayerName, got.m_AvatarId, got.m_Level));
				Assert.Equal((1200, 5, 6, 7), (got.m_Stats.m_EloScore, got.m_Stats.m_WinCount, got.m_Stats.m_LoseCount, got.m_Stats.m_DrawCount));
				// Assert.Equal compares the two card lists item by item.
				Assert.Equal(deck, got.m_Deck);
				var back = Assert.IsType<TurnPacket>(received[2]);
				Assert.Equal((9, 1, 0xCAFEF00Du, "m1"), (back.m_TurnNumber, back.m_PlayerId, back.m_SimulationCRC, back.m_MatchId));
				// Assert.Single fails unless exactly one command came back.
				var command = Assert.Single(back.m_Commands);
				Assert.Equal((UserCommand.Type.Block, 1, 3, 11, 1500, 4), (command.m_Type, command.m_PlayerId, command.m_CellX, command.m_CellZ, command.m_CardId, command.m_MarkerId));
			}
			finally
			{
				// Unsubscribing, stopping the host and destroying the GameObject all run even
				// after a failed assertion.
				ReadyRequestPacket.OnReadyRequestPacket -= onRequest;
				ReadyPacket.OnReadyPacket -= onReady;
				TurnPacket.OnTurnPacket -= onTurn;
				manager.StopHost();
				UnityEngine.Object.DestroyImmediate(manager.gameObject);
			}
		}

		[Fact]
		public void MatchmakingNotFoundOrCancelledLeavesTheSearchForTheArenaScreen()
		{
			// With a one-second match timeout and MatchAlone off, this lone player's search must
			// end in MatchNotFoundMessage.
			m_Backend.MatchTimeout = TimeSpan.FromSeconds(1);
			m_Backend.MatchAlone = false;
			using (var host = Player())
			{
				var player = new[] { host };
				Do(player, s_IntoArena);
				// Two seconds after the search starts it has ended, so the tap on PlayAIButton
				// must report nothing on screen.
				string notFound = Do(player, "wait 2", "tap PlayAIButton", "tap BattleButton", "wait 1")[0];
				Assert.Equal(1, Count(BackendLog, "-> .MatchNotFoundMessage user="));
				Assert.Contains("! nothing on screen at PlayAIButton", notFound);

				// The arena select is back: the arena is entered again, and this search is cancelled.
				string cancelled = Do(player, "tap EnterArenaButton", "wait 0.5", "tap FindingOpponent/Body/CancelButton", "wait 2", "tap PlayAIButton")[0];
				Assert.Contains("! nothing on screen at PlayAIButton", cancelled);
				// Three MatchmakingRequest lines appear in the backend log, but only the first
				// search ended as not found, and none was found.
				Assert.Equal(3, Count(BackendLog, "<- .MatchmakingRequest"));
				Assert.Equal(1, Count(BackendLog, "-> .MatchNotFoundMessage user="));
				Assert.DoesNotContain("MatchFoundMessage", BackendLog);
				// Polls once a second, up to twenty times, until three matchmaking events reach
				// the collector, and then finishes the game.
				for (int i = 0; i < 20 && m_Collector.Received.Count(l => l.Contains("\"matchmaking\"")) < 3; i++) Do(player, "wait 1");
				host.Finish();
			}
			// The events are read after the game has finished. They must be start, not_found and
			// start, so the cancelled search adds nothing after its start.
			var searches = m_Collector.Received.Select(l => JsonNode.Parse(l)).Where(e => e["event_type"].GetValue<string>() == "matchmaking");
			Assert.Equal(new[] { "start", "not_found", "start" }, searches.Select(e => e["data"]["type"].GetValue<string>()));
		}
	}
}
