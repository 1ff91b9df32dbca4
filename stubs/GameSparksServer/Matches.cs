// Game backend stand-in (a game's server is not rebuilt): it answers from data files and applies no
// game rules. This part passes matchmaking, challenge and friend messages between connected players.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameSparksServer
{
	/// <summary>
	/// Matchmaking (two players asking with the same matchShortCode and matchGroup are paired; one
	/// left alone is matched on its own, which the client plays against the AI) and challenges
	/// (issued, then accepted, declined or withdrawn), as messages to connected players.
	/// </summary>
	public sealed partial class Backend
	{
		/// <summary>A challenge, until it is accepted, declined or withdrawn.</summary>
		sealed class Challenge
		{
			public string Id;
			public string ShortCode;
			public string ChallengerId;
			public List<string> Challenged = new List<string>();
		}

		// Each wait is told apart by its own alone-match message, so a finished wait's timer never takes a later one.
		readonly List<(Connection Client, string Key, JsonObject Alone)> m_Waiting = new List<(Connection Client, string Key, JsonObject Alone)>();
		readonly Dictionary<string, Challenge> m_Challenges = new Dictionary<string, Challenge>();

		/// <summary>How long a player waits in matchmaking for another before it is matched alone (or not found).</summary>
		public TimeSpan MatchTimeout { get; set; } = TimeSpan.FromSeconds(10);

		/// <summary>Whether a player left alone is matched on its own (true) or gets a .MatchNotFoundMessage.</summary>
		public bool MatchAlone { get; set; } = true;

		/// <summary>
		/// Pairs the player with one waiting under the same key (.MatchFoundMessage to both, peer ids
		/// 1 and 2) or queues it until MatchTimeout (then a .MatchFoundMessage with it as the only
		/// participant, peer id 1, or with MatchAlone off a .MatchNotFoundMessage); "cancel" leaves.
		/// </summary>
		async Task<JsonObject> Matchmaking(Connection client, JsonObject request)
		{
			string key = request["matchShortCode"] + "/" + request["matchGroup"];
			Connection other;
			var found = new JsonObject { ["@class"] = ".MatchFoundMessage", ["matchId"] = PlayerStore.NewId(), ["matchShortCode"] = request["matchShortCode"]?.DeepClone(), ["matchGroup"] = request["matchGroup"]?.DeepClone() };
			var mine = (Client: client, Key: key, Alone: found);
			lock (m_Lock)
			{
				m_Waiting.RemoveAll(w => w.Client == client);
				if (request["action"]?.ToString() == "cancel")
					return new JsonObject();
				int at = m_Waiting.FindIndex(w => w.Key == key && w.Client.UserId != client.UserId);
				if (at < 0)
				{
					m_Waiting.Add(mine);
					found["participants"] = new JsonArray(new JsonObject { ["id"] = client.UserId, ["displayName"] = m_Players.ById(client.UserId)?.DisplayName, ["peerId"] = 1 });
					_ = Task.Run(() => AloneLater(mine, m_Stop.Token));
					return new JsonObject();
				}
				other = m_Waiting[at].Client;
				m_Waiting.RemoveAt(at);
				var participants = new JsonArray();
				foreach (Connection c in new[] { other, client })
					participants.Add(new JsonObject { ["id"] = c.UserId, ["displayName"] = m_Players.ById(c.UserId)?.DisplayName, ["peerId"] = participants.Count + 1 });
				found["participants"] = participants;
			}
			await Push(other.UserId, found);
			await Push(client.UserId, found);
			return new JsonObject();
		}

		async Task AloneLater((Connection Client, string Key, JsonObject Alone) waiting, CancellationToken stop)
		{
			await Task.Delay(MatchTimeout, stop).ContinueWith(t => { });    // Stop empties m_Waiting
			lock (m_Lock)
			{
				if (!m_Waiting.Remove(waiting))
					return;
			}
			if (!MatchAlone)
			{
				Log("-> .MatchNotFoundMessage user=" + waiting.Client.UserId);
				await Send(waiting.Client, new JsonObject { ["@class"] = ".MatchNotFoundMessage" });
				return;
			}
			Log("-> .MatchFoundMessage (alone) user=" + waiting.Client.UserId);
			await Send(waiting.Client, waiting.Alone);
		}

		async Task<JsonObject> CreateChallenge(Connection client, JsonObject request)
		{
			var challenge = new Challenge { Id = PlayerStore.NewId(), ShortCode = request["challengeShortCode"]?.ToString(), ChallengerId = client.UserId };
			foreach (JsonNode user in request["usersToChallenge"] as JsonArray ?? new JsonArray())
				challenge.Challenged.Add(user?.ToString());
			lock (m_Lock)
				m_Challenges[challenge.Id] = challenge;
			await Notify(challenge, "Issued", challenge.Challenged);
			return new JsonObject { ["challengeInstanceId"] = challenge.Id };
		}

		/// <summary>
		/// Accept (by a challenged player): Accepted to the challenger, then Started to everyone in
		/// it. Decline: Declined to the challenger. Withdraw (by the challenger): Withdrawn to the
		/// challenged. Each ends the challenge.
		/// </summary>
		async Task<JsonObject> ChallengeAction(Connection client, string name, JsonObject request)
		{
			string id = request["challengeInstanceId"]?.ToString();
			Challenge challenge;
			lock (m_Lock)
			{
				if (id == null || !m_Challenges.TryGetValue(id, out challenge))
					return Error("challengeInstanceId", "INVALID");
				bool withdraw = name == "WithdrawChallengeRequest";
				if (withdraw ? challenge.ChallengerId != client.UserId : !challenge.Challenged.Contains(client.UserId))
					return Error("challengeInstanceId", "NOT_PERMITTED");
				m_Challenges.Remove(id);
			}
			if (name == "AcceptChallengeRequest")
			{
				await Notify(challenge, "Accepted", new[] { challenge.ChallengerId });
				await Notify(challenge, "Started", challenge.Challenged.Prepend(challenge.ChallengerId));
			}
			else if (name == "DeclineChallengeRequest")
			{
				await Notify(challenge, "Declined", new[] { challenge.ChallengerId });
			}
			else
			{
				await Notify(challenge, "Withdrawn", challenge.Challenged);
			}
			return new JsonObject { ["challengeInstanceId"] = id };
		}

		/// <summary>
		/// An event answer's "forward": {"to": ATTR, "extCode": CODE, "answer": KEY, "set": MAP}: when
		/// the request attribute ATTR names another registered player, it gets .ScriptMessage CODE
		/// about this one (PlayerId, DisplayName, AvatarId, Status 1: online), the answer gets that
		/// player's name and avatarId under KEY, and MAP is written to both players' documents as a
		/// "set" with {other} the other player's id ({"playerFriends.{other}": true} keeps them
		/// friends, null drops them); true when it wrote. Called under m_Lock.
		/// </summary>
		bool Forward(Player from, JsonObject forward, JsonObject request, JsonObject answer)
		{
			Player to = m_Players.ById(request[forward["to"]?.ToString() ?? ""]?.ToString());
			if (to == null || to == from)
				return false;
			var about = new JsonObject { ["PlayerId"] = from.UserId, ["DisplayName"] = from.DisplayName, ["AvatarId"] = from.Document["playerDetails"]?["avatar_id"]?.DeepClone(), ["Status"] = 1 };
			var message = new JsonObject { ["@class"] = ".ScriptMessage", ["extCode"] = forward["extCode"]?.ToString(), ["data"] = about };
			_ = Task.Run(() => Push(to.UserId, message));
			if (forward["answer"] != null)
				answer[forward["answer"].ToString()] = new JsonObject { ["name"] = to.DisplayName, ["avatarId"] = to.Document["playerDetails"]?["avatar_id"]?.DeepClone() };
			return forward["set"] is JsonObject set && Set(from.Document, set, new JsonObject { ["other"] = to.UserId }) && Set(to.Document, set, new JsonObject { ["other"] = from.UserId });
		}

		/// <summary>Sends .Challenge&lt;kind&gt;Message {challenge: {challengeId, shortCode, challenger: {id, name}}}.</summary>
		async Task Notify(Challenge challenge, string kind, IEnumerable<string> userIds)
		{
			var about = new JsonObject { ["challengeId"] = challenge.Id, ["shortCode"] = challenge.ShortCode };
			lock (m_Lock)
				about["challenger"] = new JsonObject { ["id"] = challenge.ChallengerId, ["name"] = m_Players.ById(challenge.ChallengerId)?.DisplayName };
			foreach (string userId in userIds)
				await Push(userId, new JsonObject { ["@class"] = ".Challenge" + kind + "Message", ["messageId"] = PlayerStore.NewId(), ["challenge"] = about.DeepClone() });
		}
	}
}
