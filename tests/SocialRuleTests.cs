/*
 * Checks the news and friends rules inside this process, without a game process. It feeds
 * GameSparks request data through the game's own loaders and Backend's static handlers, then reads
 * the state of NewsManager and FriendsList. NewsData builds an item's raw fields, and Item and
 * State load them into the game's types. The tests pass lists of these to the handlers that a
 * backend message reaches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The rules the social and news jobs rest on, through the game's own handlers of what the backend sends.</summary>
	public class SocialRuleTests
	{
		/// <summary>
		/// The subject is sent URL-encoded, so item 2 comes back from GetTitle as "News 2". A null
		/// draft leaves the draft field out entirely.
		/// </summary>
		static GSRequestData NewsData(int id, string start, string end, bool? draft = false)
		{
			var data = new GSRequestData().AddNumber("id", id).AddString("subject", "News%20" + id).AddString("start", start).AddString("end", end);
			return draft.HasValue ? data.AddBoolean("draft", draft.Value) : data;
		}

		static NewsItemData Item(GSRequestData data)
		{
			var item = new NewsItemData();
			item.LoadFromGameSparks(data);
			return item;
		}

		static NewsStateData State(int id, GSRequestData data)
		{
			var state = new NewsStateData();
			state.LoadFromGameSparks(id, data);
			return state;
		}

		[Fact]
		public void NewsHidesDraftsAndItemsOutsideTheirWindowSortsNewestFirstAndCountsUnread()
		{
			var go = new GameObject("news", typeof(NewsManager));
			var news = go.GetComponent<NewsManager>();
			// Starts at -1 so that a count that was never reported cannot pass the checks.
			int unread = -1;
			news.UnreadNewsCountChanged += n => unread = n;
			try
			{
				Backend.OnNewsDataUpdated(new[]
				{
					NewsData(1, "2020-01-01T00:00:00Z", "2099-01-01T00:00:00Z"),
					NewsData(2, "2020-03-01T00:00:00Z", "2099-01-01T00:00:00Z"),
					NewsData(3, "2020-02-01T00:00:00Z", "2099-01-01T00:00:00Z", true),
					NewsData(4, "2020-02-01T00:00:00Z", "2099-01-01T00:00:00Z", null),
					NewsData(5, "2019-01-01T00:00:00Z", "2019-02-01T00:00:00Z"),
					NewsData(6, "2098-01-01T00:00:00Z", "2099-01-01T00:00:00Z"),
					NewsData(7, "soon", "2099-01-01T00:00:00Z"),
					NewsData(8, "2020-02-15T00:00:00Z", DateTime.Now.AddMinutes(1).ToString("o")),
				}.Select(Item).ToList());
				// Only 2, 8 and 1 stay. Item 3 is a draft, 4 has no draft field, 5 ended in 2019,
				// 6 starts in 2098, 7's start does not parse, and 8 ends a minute from now. The
				// order is by start date: March, mid-February, then January.
				Assert.Equal(new[] { 2, 8, 1 }, news.NewsItems.Select(i => i.m_Id));
				Assert.Equal("News 2", news.NewsItems[0].GetTitle());

				// State 9 has no item, and 8 is liked but not read, so items 8 and 1 stay unread.
				Backend.OnNewsStateUpdated(new List<NewsStateData>
				{
					State(2, new GSRequestData().AddNumber("hasRead", 1)),
					State(8, new GSRequestData().AddNumber("hasLiked", 1)),
					State(9, new GSRequestData().AddNumber("hasRead", 1)),
				});
				Assert.Equal(2, unread);
				Assert.Equal(new[] { true, false, false }, news.NewsItems.Select(i => i.IsRead));
				// An empty state list clears the read mark, so the count goes back to 3.
				Backend.OnNewsStateUpdated(new List<NewsStateData>());
				Assert.Equal(3, unread);
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(go);
			}
		}

		[Fact]
		public void NewsAgeIsRelativeForTwoWeeksThenADate()
		{
			// Builds an item with the given start and an empty end, and returns its age text.
			string Age(DateTime start) { return Item(NewsData(1, start.ToString("o", CultureInfo.InvariantCulture), "")).GetAgeText(); }
			var now = DateTime.Now;
			Assert.Equal("Today", Age(now.AddHours(-3)));
			// A start two days ahead still reads Today, while 1.9 days back reads Yesterday.
			Assert.Equal("Today", Age(now.AddDays(2)));
			Assert.Equal("Yesterday", Age(now.AddDays(-1.9)));
			// 14.5 days back still gives a count of days, while the 2020 dates are printed with an
			// ordinal suffix.
			Assert.Equal("14 days ago", Age(now.AddDays(-14.5)));
			Assert.Equal("11th of March", Age(new DateTime(2020, 3, 11)));
			Assert.Equal("22nd of July", Age(new DateTime(2020, 7, 22)));
			Assert.Equal("3rd of May", Age(new DateTime(2020, 5, 3)));
			// A start that does not parse gives an empty age text.
			Assert.Equal("", Item(NewsData(1, "soon", "")).GetAgeText());
		}

		[Fact]
		public void PushedFriendMessagesAddUpdateAndRemoveFriends()
		{
			// Assets are registered before GlobalConfig is asked for avatar images.
			Host.GameAssets.Register();
			var friends = FriendsList.Instance;
			// FriendsList.Instance is shared, so it is emptied here, and the handlers are removed
			// in finally.
			friends.m_Friends.Clear();
			var changed = new List<string>();
			int listChanges = 0;
			Action<Backend.FriendDetails> onChanged = f => changed.Add(f.m_PlayerId + " " + f.m_Status);
			Action onList = () => listChanges++;
			FriendsList.OnFriendStatusChanged += onChanged;
			FriendsList.OnFriendsListChanged += onList;
			try
			{
				// An accepted request adds p1 as Available, with the icon of its avatar id.
				Backend.OnFriendRequestAccepted(new Backend.FriendDetails(new GSRequestData().AddString("PlayerId", "p1").AddString("DisplayName", "Ann").AddNumber("AvatarId", 7002)));
				Assert.Equal(Backend.FriendDetails.Status.Available, friends.m_Friends["p1"].m_Status);
				Assert.Same(GlobalConfig.Instance.GetAvatarAssets(7002).m_Image, friends.GetFriendIcon("p1"));

				// Status 2 makes p1 Busy and leaves its display name null, because that message
				// carried none. The unknown p2, sent with no Status, is reported as Offline.
				Backend.OnFriendStatusChanged(new Backend.FriendDetails(new GSRequestData().AddString("PlayerId", "p1").AddNumber("Status", 2)));
				Backend.OnFriendStatusChanged(new Backend.FriendDetails(new GSRequestData().AddString("PlayerId", "p2").AddString("DisplayName", "Bo")));
				Assert.Equal(new[] { "p1 Busy", "p2 Offline" }, changed);
				Assert.Null(friends.m_Friends["p1"].m_DisplayName);

				Backend.OnFriendRemoved(new Backend.FriendDetails(new GSRequestData().AddString("PlayerId", "p1").AddString("DisplayName", "Ann").AddNumber("AvatarId", 7002)));
				Assert.Equal(new[] { "p2" }, friends.m_Friends.Keys);
				Assert.Equal(2, listChanges);
				// A player who is no longer listed gets the icon GlobalConfig gives for 7000.
				Assert.Same(GlobalConfig.Instance.GetAvatarAssets(7000).m_Image, friends.GetFriendIcon("p1"));
			}
			finally
			{
				FriendsList.OnFriendStatusChanged -= onChanged;
				FriendsList.OnFriendsListChanged -= onList;
			}
		}
	}
}
