// Game backend stand-in (a game's server is not rebuilt): it answers from data files and applies no
// game rules. It speaks the SDK stand-in's wire protocol (stubs/GameSparks/Core/Connection.cs).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace GameSparksServer
{
	/// <summary>
	/// The backend stand-in on 127.0.0.1: WebSocket clients at ws://127.0.0.1:PORT/gs (one each),
	/// the config bundle zip and the files in data/downloadables (news images) at
	/// http://127.0.0.1:PORT/downloadable/&lt;shortCode&gt;. It registers
	/// players, keeps each player's document (started from data/newPlayer.json, saved in
	/// &lt;StateFolder&gt;/players.json), answers each event with that document plus the event's
	/// answer from data/events/&lt;eventKey&gt;.json, and passes matchmaking and challenge messages
	/// between connected players (Matches.cs). Set DataFolder and StateFolder before Start.
	/// </summary>
	public sealed partial class Backend : IDisposable
	{
		/// <summary>The tables zipped into the config bundle, from data/tables/&lt;name&gt;.json.</summary>
		public static readonly string[] Tables = { "Arena_Table", "Card_Table", "Card_Upgrade_Table", "Recipe_Table", "Item_Table", "Game_Table", "Chest_Table", "Mining_Table" };

		static readonly JsonDocumentOptions s_Read = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
		static readonly Regex s_Now = new Regex(@"^\$now(ms)?([+-]\d+)?$");
		static readonly Regex s_Key = new Regex(@"^\w+$");

		/// <summary>One client's WebSocket and the player signed in on it.</summary>
		sealed class Connection
		{
			public WebSocket Socket;
			public string UserId;
			public readonly SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
		}

		readonly object m_Lock = new object();
		readonly List<Connection> m_Connections = new List<Connection>();
		CancellationTokenSource m_Stop;
		HttpListener m_Listener;
		PlayerStore m_Players;
		byte[] m_Bundle;
		string m_BundleShortCode;

		/// <summary>Folder of newPlayer.json, login.json, leaderboard.json, events/ and tables/.</summary>
		public string DataFolder { get; set; } = Path.Combine(Path.GetDirectoryName(typeof(Backend).Assembly.Location), "data");

		/// <summary>Folder of players.json: env GAMESPARKS_STATE, else &lt;temp&gt;/GameSparksServer/state.</summary>
		public string StateFolder { get; set; } = Environment.GetEnvironmentVariable("GAMESPARKS_STATE") is string s && s.Length > 0 ? s : Path.Combine(Path.GetTempPath(), "GameSparksServer", "state");

		/// <summary>When true every PlayerLogin is answered with updateDetails (as if login.json said so).</summary>
		public bool UpdateDetails { get; set; }

		/// <summary>Event answers by eventKey that take the place of data/events/&lt;eventKey&gt;.json.</summary>
		public ConcurrentDictionary<string, JsonObject> EventAnswers { get; } = new ConcurrentDictionary<string, JsonObject>();

		/// <summary>Where the one-line request log goes; null for none.</summary>
		public TextWriter Output { get; set; } = Console.Out;

		public int Port { get; private set; }

		public string Address => "ws://127.0.0.1:" + Port + "/gs";

		/// <summary>Lowercase hex MD5 of the config bundle zip (configBundle.hash in the answers).</summary>
		public string ConfigBundleHash { get; private set; }

		/// <summary>Builds the config bundle, loads the players and listens; port 0 picks a free port.</summary>
		public void Start(int port)
		{
			if (m_Listener != null)
				throw new InvalidOperationException("Backend already started");
			m_BundleShortCode = ReadData("login.json")?["configBundleShortCode"]?.ToString() ?? "ConfigBundle";
			BuildBundle();
			m_Players = new PlayerStore(StateFolder);
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			m_Stop = new CancellationTokenSource();
			m_Listener = listener;
			_ = Accept(listener);
		}

		public void Stop()
		{
			HttpListener listener = m_Listener;
			m_Listener = null;
			if (listener == null)
				return;
			m_Stop.Cancel();
			listener.Close();
			lock (m_Lock)
			{
				m_Connections.ForEach(c => c.Socket.Abort());
				m_Connections.Clear();
				m_Waiting.Clear();
				m_Challenges.Clear();
			}
		}

		public void Dispose() => Stop();

		/// <summary>Pushes a .ScriptMessage {extCode, data} to userId (null: everyone); returns how many got it.</summary>
		public int SendScriptMessage(string userId, string extCode, JsonObject data)
		{
			var message = new JsonObject { ["@class"] = ".ScriptMessage", ["extCode"] = extCode, ["data"] = data ?? new JsonObject() };
			return Push(userId, message, userId == null).GetAwaiter().GetResult();
		}

		/// <summary>Zips the tables (fixed entry times, so the same files give the same hash).</summary>
		void BuildBundle()
		{
			using var memory = new MemoryStream();
			using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
			{
				foreach (string table in Tables)
				{
					byte[] bytes = File.ReadAllBytes(Path.Combine(DataFolder, "tables", table + ".json"));
					JsonNode.Parse(bytes, null, s_Read);    // a broken table fails here, not in the client
					ZipArchiveEntry entry = zip.CreateEntry(table + ".json", CompressionLevel.Optimal);
					entry.LastWriteTime = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);
					using Stream stream = entry.Open();
					stream.Write(bytes, 0, bytes.Length);
				}
			}
			m_Bundle = memory.ToArray();
			ConfigBundleHash = Convert.ToHexString(MD5.HashData(m_Bundle)).ToLowerInvariant();
		}

		async Task Accept(HttpListener listener)
		{
			while (listener.IsListening)
			{
				HttpListenerContext context = await listener.GetContextAsync().ContinueWith(t => t.IsCompletedSuccessfully ? t.Result : null);
				if (context == null)
					return;
				_ = Task.Run(() => Serve(context));
			}
		}

		async Task Serve(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			try
			{
				if (context.Request.IsWebSocketRequest && path == "/gs")
				{
					await Run(new Connection { Socket = (await context.AcceptWebSocketAsync(null)).WebSocket });
					return;
				}
				Log("<- " + context.Request.HttpMethod + " " + path);
				string file = path.StartsWith("/downloadable/", StringComparison.Ordinal) ? DownloadableFile(path.Substring("/downloadable/".Length)) : null;
				byte[] body = path == "/downloadable/" + m_BundleShortCode ? m_Bundle : file != null ? File.ReadAllBytes(file) : Array.Empty<byte>();
				context.Response.StatusCode = body.Length > 0 ? 200 : 404;
				context.Response.ContentType = body.Length > 0 ? (file != null ? "image/png" : "application/zip") : "text/plain";
				context.Response.ContentLength64 = body.Length;
				await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
				context.Response.Close();
			}
			catch (Exception e)
			{
				Log("error serving " + path + ": " + e.Message);
			}
		}

		/// <summary>Answers one connection's requests in order until it closes.</summary>
		async Task Run(Connection client)
		{
			lock (m_Lock)
				m_Connections.Add(client);
			var buffer = new byte[16384];
			var message = new MemoryStream();
			try
			{
				while (client.Socket.State == WebSocketState.Open)
				{
					WebSocketReceiveResult result = await client.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), m_Stop.Token);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						await client.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
						break;
					}
					message.Write(buffer, 0, result.Count);
					if (!result.EndOfMessage)
						continue;
					string text = Encoding.UTF8.GetString(message.ToArray());
					message.SetLength(0);
					JsonObject answer = await Answer(client, text);
					if (answer != null)
						await Send(client, answer);
				}
			}
			catch (Exception e) when (e is WebSocketException || e is OperationCanceledException || e is ObjectDisposedException)
			{
			}
			finally
			{
				lock (m_Lock)
				{
					m_Connections.Remove(client);
					m_Waiting.RemoveAll(w => w.Client == client);
				}
				client.Socket.Dispose();
			}
		}

		async Task Send(Connection client, JsonObject frame)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(frame.ToJsonString(PlayerStore.Json));
			await client.SendLock.WaitAsync();
			try
			{
				await client.Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
			}
			catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException || e is InvalidOperationException)
			{
				// The connection's receive loop sees the broken socket and drops it.
			}
			finally
			{
				client.SendLock.Release();
			}
		}

		/// <summary>Sends a message to every connection of userId (with all, to every signed-in one).</summary>
		async Task<int> Push(string userId, JsonObject message, bool all = false)
		{
			List<Connection> targets;
			lock (m_Lock)
				targets = m_Connections.FindAll(c => c.UserId != null && (all || c.UserId == userId));
			foreach (Connection c in targets)
			{
				Log("-> " + message["@class"] + " user=" + c.UserId);
				await Send(c, (JsonObject)message.DeepClone());
			}
			return targets.Count;
		}

		/// <summary>The answer frame to one request frame (null for a frame that is not a JSON object).</summary>
		async Task<JsonObject> Answer(Connection client, string text)
		{
			JsonObject request = ParseObject(text);
			if (request == null)
			{
				Log("<- unreadable frame: " + (text.Length > 100 ? text.Substring(0, 100) : text));
				return null;
			}
			string type = request["@class"]?.ToString() ?? "";
			string eventKey = request["eventKey"]?.ToString();
			// An event's own attributes (capitalised names, e.g. GameComplete's Result) follow its key.
			string attributes = eventKey == null ? "" : string.Concat(request.Where(a => a.Key.Length > 0 && char.IsUpper(a.Key[0])).Select(a => " " + a.Key + "=" + a.Value?.ToJsonString()));
			Log("<- " + type + (eventKey != null ? " " + eventKey + attributes : "") + " user=" + (client.UserId ?? "-"));
			if (type == ".AuthenticatedConnectRequest")
			{
				Player known;
				lock (m_Lock)
					known = m_Players.ByToken(request["authToken"]?.ToString());
				client.UserId = known?.UserId;
				return new JsonObject { ["@class"] = ".AuthenticatedConnectResponse", ["authToken"] = known?.AuthToken, ["userId"] = known?.UserId };
			}

			string name = type.TrimStart('.');
			JsonObject answer;
			try
			{
				answer = name switch
				{
					"DeviceAuthenticationRequest" => Authenticate(client, request),
					"FacebookConnectRequest" => Error("accessToken", "NOT_SUPPORTED: the backend stand-in has no social sign-in"),
					_ when client.UserId == null => Error("authentication", "NOTAUTHORIZED"),
					"LogEventRequest" or "LogChallengeEventRequest" => LogEvent(client, eventKey ?? "", request),
					"AccountDetailsRequest" => WithDocument(client, p => new JsonObject { ["userId"] = p.UserId, ["displayName"] = p.DisplayName, ["externalIds"] = new JsonObject() }),
					"ChangeUserDetailsRequest" => LogEvent(client, "", request, new JsonObject { ["store"] = new JsonObject { ["displayName"] = "playerDetails.display_name" } }),
					"GetDownloadableRequest" => Downloadable(request["shortCode"]?.ToString()),
					"LeaderboardDataRequest" or "AroundMeLeaderboardRequest" => Leaderboard(request),
					"SocialDisconnectRequest" => new JsonObject(),
					"MatchmakingRequest" => await Matchmaking(client, request),
					"CreateChallengeRequest" => await CreateChallenge(client, request),
					"AcceptChallengeRequest" or "DeclineChallengeRequest" or "WithdrawChallengeRequest" => await ChallengeAction(client, name, request),
					_ => Error("@class", "UNRECOGNISED"),
				};
			}
			catch (Exception e)
			{
				// A broken data or state file fails the request, not the connection.
				Log("error in " + type + ": " + e.Message);
				answer = Error("message", "backend stand-in error: " + e.Message);
			}
			bool auth = name == "DeviceAuthenticationRequest" || name == "FacebookConnectRequest";
			answer["@class"] = auth ? ".AuthenticationResponse" : "." + (name.EndsWith("Request", StringComparison.Ordinal) ? name.Substring(0, name.Length - 7) : name) + "Response";
			answer["requestId"] = request["requestId"]?.DeepClone();
			if (!answer.ContainsKey("scriptData"))
				answer["scriptData"] = new JsonObject();
			return answer;
		}

		static JsonObject Error(string key, string message) => new JsonObject { ["error"] = new JsonObject { [key] = message } };

		static JsonObject ParseObject(string text)
		{
			try
			{
				return JsonNode.Parse(text) as JsonObject;
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>A data file as JSON (comments allowed), or null when it does not exist.</summary>
		JsonNode ReadData(string relativePath)
		{
			string file = Path.Combine(DataFolder, relativePath);
			return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file), null, s_Read) : null;
		}

		/// <summary>A copy of data with "$now[+N]" (Unix s), "$nowms[+N]" (Unix ms) and "{userId}" filled in.</summary>
		static JsonNode Resolve(JsonNode node, string userId)
		{
			switch (node)
			{
				case JsonObject o:
					return new JsonObject(o.Select(kv => KeyValuePair.Create(kv.Key, Resolve(kv.Value, userId))));
				case JsonArray a:
					return new JsonArray(a.Select(item => Resolve(item, userId)).ToArray());
				case JsonValue v when v.TryGetValue(out string s):
					Match now = s_Now.Match(s);
					if (!now.Success)
						return JsonValue.Create(s.Replace("{userId}", userId ?? ""));
					DateTimeOffset utc = DateTimeOffset.UtcNow;
					long offset = now.Groups[2].Success ? long.Parse(now.Groups[2].Value) : 0;
					return JsonValue.Create((now.Groups[1].Success ? utc.ToUnixTimeMilliseconds() : utc.ToUnixTimeSeconds()) + offset);
				default:
					return node?.DeepClone();
			}
		}

		/// <summary>The player's document plus extra sections, serverUTC and configBundle (under m_Lock).</summary>
		JsonObject ScriptData(Player player, JsonObject extra = null)
		{
			var data = (JsonObject)player.Document.DeepClone();
			foreach (KeyValuePair<string, JsonNode> kv in extra ?? new JsonObject())
				data[kv.Key] = kv.Value?.DeepClone();
			data["serverUTC"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			data["configBundle"] = new JsonObject { ["hash"] = ConfigBundleHash, ["short_code"] = m_BundleShortCode };
			return data;
		}

		/// <summary>Runs make on the connection's player under the lock and adds its document as scriptData.</summary>
		JsonObject WithDocument(Connection client, Func<Player, JsonObject> make)
		{
			lock (m_Lock)
			{
				Player player = m_Players.ById(client.UserId) ?? throw new InvalidOperationException("player " + client.UserId + " is not in the state file");
				JsonObject answer = make(player);
				if (!answer.ContainsKey("error"))
					answer["scriptData"] = ScriptData(player, answer["scriptData"] as JsonObject);
				return answer;
			}
		}

		/// <summary>A known deviceId is the same player again; a new one gets ids and data/newPlayer.json.</summary>
		JsonObject Authenticate(Connection client, JsonObject request)
		{
			string deviceId = request["deviceId"]?.ToString();
			if (string.IsNullOrEmpty(deviceId))
				return Error("deviceId", "REQUIRED");
			Player player;
			bool isNew;
			lock (m_Lock)
			{
				player = m_Players.ByDevice(deviceId);
				isNew = player == null;
				if (isNew)
				{
					string userId = PlayerStore.NewId();
					var document = Resolve(ReadData("newPlayer.json"), userId) as JsonObject ?? throw new InvalidOperationException("data/newPlayer.json is missing");
					if (!(document["playerDetails"] is JsonObject details))
						document["playerDetails"] = details = new JsonObject();
					details["player_id"] = userId;
					details["display_name"] = request["displayName"]?.ToString() ?? details["display_name"]?.ToString() ?? "Guest";
					player = m_Players.Add(userId, deviceId, document);
				}
			}
			client.UserId = player.UserId;
			return WithDocument(client, p => new JsonObject { ["authToken"] = p.AuthToken, ["userId"] = p.UserId, ["displayName"] = p.DisplayName, ["newPlayer"] = isNew });
		}

		/// <summary>
		/// LogEventRequest / LogChallengeEventRequest: the event's answer (EventAnswers, else
		/// data/events/&lt;key&gt;.json). Its "error" fails the request, as does an empty or missing
		/// attribute it lists as "required"; its "forward" tells another player and can write both
		/// players' documents (Matches.cs); its "store" map (request attribute to document path) keeps
		/// attributes the client sent; its "set" map (document path to value) writes values the file
		/// gives; its "list" map (answer key to document section) lists the players kept in that
		/// section with their connection status; its sections that the document has replace them;
		/// the rest goes into the answer. PlayerLogin adds updateDetails when login.json's
		/// sendUpdateDetails or UpdateDetails is set. (ChangeUserDetailsRequest comes here with its
		/// own answer: a store of displayName.)
		/// </summary>
		JsonObject LogEvent(Connection client, string eventKey, JsonObject request, JsonObject answer = null)
		{
			return WithDocument(client, player =>
			{
				if (answer != null)
					answer = (JsonObject)answer.DeepClone();
				else if (EventAnswers.TryGetValue(eventKey, out JsonObject given))
					answer = (JsonObject)Resolve(given, player.UserId);
				else if (s_Key.IsMatch(eventKey))
					answer = Resolve(ReadData(Path.Combine("events", eventKey + ".json")), player.UserId) as JsonObject;
				answer ??= new JsonObject();
				if (answer["error"] != null)
					return new JsonObject { ["error"] = answer["error"].DeepClone() };
				foreach (JsonNode required in answer["required"] as JsonArray ?? new JsonArray())
				{
					if (string.IsNullOrEmpty(request[required?.ToString() ?? ""]?.ToString()))
						return Error("message", required + ": REQUIRED");
				}
				bool changed = answer["forward"] is JsonObject forward && Forward(player, forward, request, answer);
				changed |= answer["store"] is JsonObject store && Store(player.Document, store, request);
				changed |= answer["set"] is JsonObject set && Set(player.Document, set, request);
				if (answer["list"] is JsonObject list)
					List(player, list, answer);
				var extra = new JsonObject();
				foreach (KeyValuePair<string, JsonNode> kv in answer)
				{
					if (kv.Key == "store" || kv.Key == "set" || kv.Key == "required" || kv.Key == "forward" || kv.Key == "list")
						continue;
					JsonObject into = player.Document.ContainsKey(kv.Key) ? player.Document : extra;
					into[kv.Key] = kv.Value?.DeepClone();
					changed |= into == player.Document;
				}
				JsonNode login = eventKey == "PlayerLogin" ? ReadData("login.json") : null;
				if (eventKey == "PlayerLogin" && (UpdateDetails || login?["sendUpdateDetails"]?.GetValueKind() == JsonValueKind.True))
					extra["updateDetails"] = login?["updateDetails"]?.DeepClone() ?? new JsonObject();
				if (changed)
					m_Players.Save();
				return new JsonObject { ["scriptData"] = extra };
			});
		}

		/// <summary>Copies request attributes to document paths: {"Attr": "a.{OtherAttr}.b"}; a last "*" merges.</summary>
		static bool Store(JsonObject document, JsonObject store, JsonObject request)
		{
			bool changed = false;
			foreach (KeyValuePair<string, JsonNode> rule in store)
			{
				JsonNode value = request[rule.Key];
				string path = rule.Value?.ToString();
				if (value == null || string.IsNullOrEmpty(path))
					continue;
				string[] parts = Regex.Replace(path, @"\{(\w+)\}", m => request[m.Groups[1].Value]?.ToString() ?? "").Split('.');
				JsonObject target = document;
				for (int i = 0; i < parts.Length - 1; i++)
				{
					if (!(target[parts[i]] is JsonObject next))
						target[parts[i]] = next = new JsonObject();
					target = next;
				}
				if (parts[parts.Length - 1] == "*" && value is JsonObject merged)
				{
					foreach (KeyValuePair<string, JsonNode> kv in merged)
						target[kv.Key] = kv.Value?.DeepClone();
				}
				else
				{
					target[parts[parts.Length - 1]] = value.DeepClone();
				}
				changed = true;
			}
			return changed;
		}

		/// <summary>Writes the answer's own values at document paths: {"a.{Attr}.b": value}; a null value removes the entry.</summary>
		static bool Set(JsonObject document, JsonObject set, JsonObject request)
		{
			foreach (KeyValuePair<string, JsonNode> rule in set)
			{
				string[] parts = Regex.Replace(rule.Key, @"\{(\w+)\}", m => request[m.Groups[1].Value]?.ToString() ?? "").Split('.');
				JsonObject target = document;
				for (int i = 0; i < parts.Length - 1; i++)
				{
					if (!(target[parts[i]] is JsonObject next))
						target[parts[i]] = next = new JsonObject();
					target = next;
				}
				if (rule.Value == null)
					target.Remove(parts[parts.Length - 1]);
				else
					target[parts[parts.Length - 1]] = rule.Value.DeepClone();
			}
			return set.Count > 0;
		}

		/// <summary>
		/// An event answer's "list": {"KEY": "SECTION"}: every registered player whose id is a key of
		/// the document's SECTION joins the answer's KEY map as {name, icon, stat: 1 connected now,
		/// else 0}. Called under m_Lock.
		/// </summary>
		void List(Player player, JsonObject list, JsonObject answer)
		{
			foreach (KeyValuePair<string, JsonNode> rule in list)
			{
				if (!(answer[rule.Key] is JsonObject into))
					answer[rule.Key] = into = new JsonObject();
				foreach (Player other in (player.Document[rule.Value?.ToString() ?? ""] as JsonObject ?? new JsonObject()).Select(kv => m_Players.ById(kv.Key)).Where(p => p != null))
					into[other.UserId] = new JsonObject { ["name"] = other.DisplayName, ["icon"] = other.Document["playerDetails"]?["avatar_id"]?.DeepClone(), ["stat"] = m_Connections.Exists(c => c.UserId == other.UserId) ? 1 : 0 };
			}
		}

		JsonObject Downloadable(string shortCode)
		{
			string file = DownloadableFile(shortCode);
			if (shortCode != m_BundleShortCode && file == null)
				return Error("shortCode", "INVALID");
			long size = file != null ? new FileInfo(file).Length : m_Bundle.Length;
			return new JsonObject { ["shortCode"] = shortCode, ["size"] = size, ["url"] = "http://127.0.0.1:" + Port + "/downloadable/" + shortCode };
		}

		/// <summary>data/downloadables/&lt;shortCode&gt;.png, or null when there is none.</summary>
		string DownloadableFile(string shortCode)
		{
			string file = shortCode != null && s_Key.IsMatch(shortCode) ? Path.Combine(DataFolder, "downloadables", shortCode + ".png") : null;
			return file != null && File.Exists(file) ? file : null;
		}

		/// <summary>
		/// The entries of data/leaderboard.json (a JSON array) and every registered player (its
		/// playerDetails.elo as LAST-Elo), ranked by LAST-Elo, at most entryCount of them.
		/// </summary>
		JsonObject Leaderboard(JsonObject request)
		{
			int count = request["entryCount"] is JsonValue n && n.TryGetValue(out int c) ? c : int.MaxValue;
			List<JsonObject> entries = ((ReadData("leaderboard.json") as JsonArray) ?? new JsonArray()).OfType<JsonObject>().Select(e => (JsonObject)e.DeepClone()).ToList();
			lock (m_Lock)
			{
				foreach (Player p in m_Players.All)
					entries.Add(new JsonObject { ["userId"] = p.UserId, ["userName"] = p.DisplayName, ["LAST-Elo"] = p.Document["playerDetails"]?["elo"]?.DeepClone() });
			}
			entries = entries.OrderByDescending(e => e["LAST-Elo"] is JsonValue v && v.TryGetValue(out double elo) ? elo : 0).ToList();
			for (int i = 0; i < entries.Count; i++)
				entries[i]["rank"] = i + 1;
			return new JsonObject { ["leaderboardShortCode"] = request["leaderboardShortCode"]?.DeepClone(), ["data"] = new JsonArray(entries.Take(count).ToArray()) };
		}

		/// <summary>Sets the value at a document path ("playerDetails.is_developer") of a player; false when there is no such player.</summary>
		public bool SetDocumentValue(string userId, string path, JsonNode value)
		{
			lock (m_Lock)
			{
				Player player = m_Players.ById(userId);
				if (player == null)
					return false;
				Store(player.Document, new JsonObject { ["value"] = path }, new JsonObject { ["value"] = value });
				m_Players.Save();
				return true;
			}
		}

		void Log(string line)
		{
			TextWriter output = Output;
			if (output != null)
			{
				lock (output)
					output.WriteLine(line);
			}
		}
	}
}
