/*
 * Runs the game through its news page, the friends and challenge flow between two games, the top
 * panel's leaderboard, player details, feedback and settings, and the developer-only debug menu.
 * Each game is driven by text commands, and the tests check its printed screen text, the backend
 * log and the collector's events. Single-game tests use Run on one command list, while the friends
 * test starts two games and feeds them batches through Do so that they take turns. Backend answers
 * are set on m_Backend before the commands that need them, and in the friends test they are
 * cleared straight after.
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
	/// The social and news pages and the frame's popups, run as a user runs them: the host's
	/// commands against the backend and collector stand-ins in this process (two hosts where two
	/// players meet).
	/// </summary>
	public class SocialJobTests : JobTest
	{
		/// <summary>
		/// A leftward drag from x 900 to x 600 at height 900, used to move the front end on by one
		/// page.
		/// </summary>
		const string NextPage = "press 900 900;drag 600 900;release";

		[Fact]
		public void NewsListsPublishedItemsNewestFirstAndReadingOneMarksItRead()
		{
			// Two swipes reach the news page. The first item's action is tapped and its details
			// are read, and after going back the second item's action button is tapped.
			string output = Run(FrontEnd, "wait 2", NextPage, "wait 1", NextPage, "wait 1", "look Items", "tap NewsItem(Clone)/ActionButton", "wait 1",
				"look NewsDetails(Clone)", "tap BackButton", "wait 1", "tap NewsItem(Clone)/ActionButton#2", "wait 1");

			var titles = Regex.Matches(output, @"Items/NewsItem\(Clone\)/Title: ""(.+)""").Select(m => m.Groups[1].Value).ToList();
			// The titles in display order, newest first.
			Assert.Equal(new[] { "Mining is open", "Patch notes", "Welcome to the arena" }, titles);
			Assert.Contains("NewsItem(Clone)/Icon: image 1x1", output);
			Assert.Contains("NewsDetails(Clone)/Body: \"Dig for coins and gems every day; the map resets after 24 hours.\"", output);
			Assert.Contains("NewsDetails(Clone)/Header: image 2x1", output);
			Assert.Contains("[Application] OpenURL: https://example.com/news/patch", output);
			// Badges of 3, then 2, then 1 must appear in that order, as each item that is read
			// lowers the unread count by one.
			int three = output.IndexOf("NewsButton/Badge: 3"), two = output.IndexOf("NewsButton/Badge: 2"), one = output.IndexOf("NewsButton/Badge: 1");
			Assert.True(three >= 0 && three < two && two < one, output);
			// One UpdateNewsState call is made for each of the two items read.
			Assert.Equal(2, Count(BackendLog, "UpdateNewsState"));
			Assert.Contains("GET /downloadable/news_header", BackendLog);
		}

		[Fact]
		public void TwoPlayersBecomeFriendsThroughAnInviteLinkChallengeEachOtherAndPart()
		{
			// A friend's row on the social page (its name and, on the next line, its status); a game closed and started again on its data folder.
			string Row(string name, string status) => Regex.Escape("FriendRow(Clone)/Name: " + name) + @"\s+.*FriendRow\(Clone\)/Status: " + status;
			// Finishes and disposes the old process, then starts a new one on the same data
			// folder, so the caller must store the returned host in place of the old one.
			HostProcess Restart(HostProcess host, string data) { host.Finish(); host.Dispose(); return Start(data); }
			string dataA = HostProcess.NewDataDir(), dataB = HostProcess.NewDataDir();
			// Each game keeps its own folder, which Restart later reuses so the friends saved
			// there are loaded again.
			HostProcess a = Start(dataA), b = Start(dataB);
			// The finally block disposes whatever a and b hold at that point, because Restart
			// replaces them.
			try
			{
				var both = new[] { a, b };
				var start = Do(both, FrontEnd, "wait 2", NextPage, "wait 1");
				// Each player's name is read from its own game's first screen.
				string nameA = Regex.Match(start[0], @"PlayerButton/Name: (\w+)").Groups[1].Value, nameB = Regex.Match(start[1], @"PlayerButton/Name: (\w+)").Groups[1].Value;
				Assert.Contains("PlayersOnline: Approx. 12 of 345 users online.", start[0]);

				// Group 1 is the whole invite link from the share text, and its last path segment
				// is player A's id.
				string link = Regex.Match(Do(a, "tap InviteButton", "wait 0.5"), @"\[Share\] Come and battle me: .* (brickwars://friends/accept/(\w+))").Groups[1].Value;
				string idA = link.Substring(link.LastIndexOf('/') + 1);
				// B opens four links in one batch. The output must hold both path errors and
				// exactly one acceptance of A's request.
				string links = Do(b, "url brickwars://friends/accept/123", "url brickwars://shop/offer/" + idA, "url brickwars://friends", "url BrickWars://friends\\/accept\\/" + idA, "wait 0.5");
				Assert.Contains("not enough paths", links);
				Assert.Contains("incorrect paths", links);
				Assert.Contains("Add Toast: Accepted friend request from " + nameA, links);
				// B visits another page and comes back so the social page is shown again, and then
				// it must list A as available.
				Assert.Matches(Row(nameA, "available"), Do(b, "tap Shelf/CardsButton", "wait 1", "tap Shelf/SocialButton", "wait 1"));
				// Only one of the four links reached the backend as an accept.
				Assert.Equal(1, Count(BackendLog, "AcceptFriendRequest"));
				Do(a, "wait 0.5");
				Assert.Contains("Add Toast: " + nameB + " has accepted your friend request", a.Output);
				Assert.Contains("FriendRow(Clone)/Status: available", a.Output);

				// The backend is made to answer AcceptFriendRequest with an error, so opening the
				// link again shows that message in a popup. The answer is cleared afterwards so
				// later accepts succeed.
				m_Backend.EventAnswers["AcceptFriendRequest"] = new JsonObject { ["error"] = new JsonObject { ["code"] = 8001, ["message"] = "You are friends already" } };
				Assert.Contains("ErrorPopup/Message: You are friends already", Do(b, "url " + link, "wait 0.5", "tap ErrorPopup/OkButton"));
				m_Backend.EventAnswers.Clear();

				// Declined, withdrawn, accepted: what each side sees comes while it waits, so read from a point on.
				int fromA = a.Output.Length, fromB = b.Output.Length;
				// A challenges B and sees the waiting popup, and B then declines.
				Assert.Contains("WaitingForOpponentPopup/Text: Waiting for your friend to accept...", Do(a, "tap FriendRow(Clone)/BattleButton#2", "wait 0.5"));
				Do(b, "wait 0.5", "tap DeclineButton", "wait 0.5");
				// Reading B's output from fromB on keeps text from before the challenge out of
				// these checks.
				Assert.Contains("Add Toast: " + nameA + " challenged you to a battle!", b.Output.Substring(fromB));
				Assert.Contains("ChallengeRow(Clone)/Name: " + nameA, b.Output.Substring(fromB));
				Assert.Contains("SocialButton/Badge: 1", b.Output.Substring(fromB));
				// A dismisses the declined popup and challenges a second time.
				Do(a, "wait 0.5", "tap ChallengeDeclinedPopup/OkButton", "tap FriendRow(Clone)/BattleButton#2", "wait 0.5");
				Assert.Contains("ChallengeDeclinedPopup/Text: Your friend declined the battle.", a.Output.Substring(fromA));
				Do(b, "wait 0.5");
				// fromB moves forward so that the next check sees only what follows A's cancel.
				fromB = b.Output.Length;
				Do(a, "tap WaitingForOpponentPopup/CancelButton", "wait 0.5");
				Do(b, "wait 0.5");
				Assert.Contains("ChallengesInfo(Clone)/Text: No challenges: battle a friend!", b.Output.Substring(fromB));

				// Friends kept over a restart of both games: the first one back lists the other offline, the other lists it available.
				b.Finish();
				// B is finished first, so A comes back while B is not running, and B comes back
				// while A is.
				a = Restart(a, dataA);
				Assert.Matches(Row(nameB, "offline"), Do(a, FrontEnd, "skip 2", NextPage, "wait 0.5"));
				b = Restart(b, dataB);
				Assert.Matches(Row(nameA, "available"), Do(b, FrontEnd, "skip 2", NextPage, "wait 0.5"));

				// Removed on one side, told on the other; a status pushed by the backend.
				fromA = a.Output.Length;
				fromB = b.Output.Length;
				Do(a, "wait 0.5", "tap FriendRow(Clone)/RemoveButton#2", "tap RemoveFriendPopup/YesButton", "wait 0.5");
				Do(b, "wait 0.5");
				Assert.Contains("Add Toast: " + nameA + " is no longer your friend", b.Output.Substring(fromB));
				// The backend pushes a FriendStatusChanged message to A with Status 2, and A's row
				// for that player must then read busy.
				m_Backend.SendScriptMessage(idA, "FriendStatusChanged", new JsonObject { ["PlayerId"] = "5e0000000000000000000001", ["DisplayName"] = "Rook", ["AvatarId"] = 7001, ["Status"] = 2 });
				Do(a, "wait 0.5");
				Assert.Contains("FriendRow(Clone)/Status: busy", a.Output.Substring(fromA));

				// Neither lists the other after another restart; the data file's friend stays.
				a = Restart(a, dataA);
				b = Restart(b, dataB);
				// both is rebuilt because Restart returned new hosts.
				both = new[] { a, b };
				// Both lists keep the friend pushed by the backend, but neither lists the other
				// player, who was removed.
				var again = Do(both, FrontEnd, "skip 2", NextPage, "wait 0.5");
				Assert.All(again, o => Assert.Contains("FriendRow(Clone)/Name: Rook", o));
				Assert.DoesNotContain("FriendRow(Clone)/Name: " + nameB, again[0]);
				Assert.DoesNotContain("FriendRow(Clone)/Name: " + nameA, again[1]);

				// Friends again through the link; the challenge accepted last, as it takes both into the online match.
				Do(b, "url " + link, "wait 0.5");
				Do(a, "wait 0.5", "tap FriendRow(Clone)/BattleButton#2", "wait 0.5");
				// B accepts last and must see the joining popup. Two ChallengeStartedMessage lines
				// follow, one for each player.
				Assert.Contains("JoiningChallengePopup/Text: Joining the battle...", Do(b, "wait 0.5", "tap AcceptButton", "wait 0.5"));
				Assert.Equal(2, Count(BackendLog, ".ChallengeStartedMessage"));

				Do(both, "pause", "resume", "wait 2");
			}
			finally
			{
				// These dispose the hosts that Restart last put in a and b.
				a.Dispose();
				b.Dispose();
			}
			// The collector's events are read after both games are closed. There must be one
			// friend request from the social screen and two accepts, both through an opened link.
			Assert.Equal("social_screen", Events("friend_request").Single()["location"].GetValue<string>());
			Assert.Equal(new[] { "open_url", "open_url" }, Events("friend_accept").Select(e => e["location"].GetValue<string>()));
			// Three challenges were issued and received over the test, and they ended once each in
			// declined, cancelled and accepted.
			Assert.Equal(new[] { 3, 3, 1, 1, 1 }, new[] { "issued", "received", "rejected", "cancelled", "accepted" }.Select(e => Events("friend_challenge_" + e).Count));
		}

		[Fact]
		public void TopPanelOpensTheLeaderboardPlayerDetailsAndSettings()
		{
			// PostFeedback is answered as needing Body, so the first send, with an empty body, is
			// refused.
			m_Backend.EventAnswers["PostFeedback"] = new JsonObject { ["required"] = new JsonArray("Body") };
			// The name field is typed empty and saved, which gives a DisplayName error. Then a
			// name is typed and the fourth avatar button is picked before saving again.
			string output = Run(FrontEnd, "wait 2", "tap LeaderboardButton", "wait 1", "look Entries", "tap LeaderboardPopup/CloseButton",
				"tap PlayerButton", "type NameField", "tap SaveButton", "wait 1", "tap ErrorPopup/OkButton", "type NameField Lane Queen", "tap AvatarButton(Clone)#4", "tap SaveButton", "wait 1", "look PlayerButton",
				"tap SettingsButton", "tap MusicButton", "tap SoundButton", "tap SupportButton", "tap FeedbackButton", "tap SendButton", "wait 1", "type FeedbackPopup/Body Great lanes", "tap SendButton", "wait 1",
				"tap FeedbackSentPopup/OkButton", "support-reply", "skip 61", "tap SettingsPopup/CloseButton", "wait 1", "pause", "resume", "wait 2");

			// The leaderboard cells come in rank, name, score order, three per row. So rows[12]
			// and rows[13] are the fifth row's rank and name, after four rows of 3 cells.
			var rows = Regex.Matches(output, @"Entry\(Clone\)/(?:Rank|Name|Score): ""([^""]+)""").Select(m => m.Groups[1].Value).ToList();
			Assert.Equal(new[] { "1.", "Rook", "1,480" }, rows.Take(3));
			Assert.Equal("5.", rows[12]);
			Assert.Matches(@"Guest\d+", rows[13]);
			// The colour printed just before rank 5 is the backing of that row.
			Assert.Matches(@"Backing: colour RGBA\(1\.000, 0\.922, 0\.016, 1\.000\)\s+\S+Rank: ""5\.""", output);
			Assert.Contains("ErrorPopup/Message: DisplayName: REQUIRED", output);
			Assert.Contains("TopPanel/PlayerButton/Name: Lane Queen", output);
			Assert.Contains("TopPanel/PlayerButton: image Avatar 7003", output);
			Assert.Contains("[Helpshift] showFAQs", output);
			// Feedback the backend refuses (an empty one) brings no thanks and leaves the form open; the one it takes is thanked for.
			Assert.True(Index(output, "> type FeedbackPopup/Body") < Index(output, "FeedbackSentPopup/Text: Thank you for your feedback!"), output);
			Assert.Contains("TopPanel/SettingsButton/Badge: 1", output);
			Assert.Contains("SettingsPopup/SupportButton/Badge: 1", output);
			// Each toggle's On label must come before its Off label.
			Assert.True(Index(output, "SettingsPopup/MusicButton/Label: Music: On") < Index(output, "SettingsPopup/MusicButton/Label: Music: Off"), output);
			Assert.True(Index(output, "SettingsPopup/SoundButton/Label: Sound: On") < Index(output, "SettingsPopup/SoundButton/Label: Sound: Off"), output);
			Assert.Contains("PostFeedback", BackendLog);
			// The change types are sorted, so the order in which they were sent does not matter.
			Assert.Equal(new[] { "avatar_id", "name" }, Events("player_details_changed").Select(e => e["type"].GetValue<string>()).OrderBy(t => t));
			var settings = Events("ui_interact").Where(e => e["location"].GetValue<string>() == "settings_popup").Select(e => e["element"].GetValue<string>());
			// The settings popup's interactions must come in tap order, ending with close.
			Assert.Equal(new[] { "music", "sound", "support", "close" }, settings);
		}

		[Fact]
		public void DeveloperAccountGetsTheDebugMenu()
		{
			using (var host = Start())
			{
				// The first gui command shows nothing for a player who is not a developer.
				string start = Do(host, FrontEnd, "wait 1", "player", "gui");
				Assert.Contains("[gui] (nothing)", start);
				// The player's id, in parentheses on the player line, is marked as a developer in
				// the backend's stored document.
				m_Backend.SetDocumentValue(Regex.Match(start, @"player \w+ \((\w+)\)").Groups[1].Value, "playerDetails.is_developer", true);
				string menu = Do(host, NextPage, "wait 1", "gui", "gui Debug", "gui AI Play Units", "key Tab", "gui", "fingers 3", "gui");

				// Carriage returns are removed so that the multi-line checks hold whatever line
				// endings the output uses.
				Assert.Contains("> gui\n[gui] [Debug]", menu.Replace("\r", ""));
				Assert.Contains("[AI Play Units [ON]]", menu);
				Assert.Contains("> key Tab\n> gui\n[gui] (nothing)", menu.Replace("\r", ""));
				// After fingers 3, the last gui line must end with the debug menu's three buttons.
				Assert.EndsWith("[Tutorials] [Environment] [Back]", menu.Replace("\r", "").Split("\n").Last(l => l.StartsWith("[gui]")));
			}
		}
	}
}
