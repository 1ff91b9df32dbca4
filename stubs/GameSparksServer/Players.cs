// Game backend stand-in (a game's server is not rebuilt): it answers from data files and applies no
// game rules. This file keeps the registered players and their documents in one state file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameSparksServer
{
	/// <summary>
	/// A registered player: user id, the device it registered from, its auth token and its document
	/// (the ScriptData sections the client parses: playerDetails, playerDecks, ...).
	/// </summary>
	sealed class Player
	{
		public string UserId;
		public string DeviceId;
		public string AuthToken;
		public JsonObject Document;

		public string DisplayName => Document["playerDetails"]?["display_name"]?.ToString();
	}

	/// <summary>
	/// All players, loaded from and rewritten to &lt;folder&gt;/players.json (a JSON array of
	/// {userId, deviceId, authToken, document}). Not thread-safe: the Backend calls it under its lock.
	/// </summary>
	sealed class PlayerStore
	{
		public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly JsonSerializerOptions s_Indented = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true };

		readonly string m_File;
		readonly List<Player> m_Players = new List<Player>();

		public PlayerStore(string folder)
		{
			m_File = Path.Combine(folder, "players.json");
			if (!File.Exists(m_File))
				return;
			foreach (JsonNode node in (JsonArray)JsonNode.Parse(File.ReadAllText(m_File)))
			{
				m_Players.Add(new Player
				{
					UserId = node["userId"]?.ToString(),
					DeviceId = node["deviceId"]?.ToString(),
					AuthToken = node["authToken"]?.ToString(),
					Document = (JsonObject)node["document"].DeepClone(),
				});
			}
		}

		/// <summary>A new id in the backend's form: 24 lowercase hex digits.</summary>
		public static string NewId() => Guid.NewGuid().ToString("N").Substring(0, 24);

		public IEnumerable<Player> All => m_Players;

		public Player ById(string userId) => userId == null ? null : m_Players.Find(p => p.UserId == userId);

		public Player ByToken(string authToken) => string.IsNullOrEmpty(authToken) ? null : m_Players.Find(p => p.AuthToken == authToken);

		public Player ByDevice(string deviceId) => string.IsNullOrEmpty(deviceId) ? null : m_Players.Find(p => p.DeviceId == deviceId);

		public Player Add(string userId, string deviceId, JsonObject document)
		{
			var player = new Player { UserId = userId, DeviceId = deviceId, AuthToken = Guid.NewGuid().ToString("N"), Document = document };
			m_Players.Add(player);
			Save();
			return player;
		}

		/// <summary>Rewrites the state file (through a temporary file, so a crash leaves the old one).</summary>
		public void Save()
		{
			var all = new JsonArray();
			foreach (Player p in m_Players)
				all.Add(new JsonObject { ["userId"] = p.UserId, ["deviceId"] = p.DeviceId, ["authToken"] = p.AuthToken, ["document"] = p.Document.DeepClone() });
			Directory.CreateDirectory(Path.GetDirectoryName(m_File));
			File.WriteAllText(m_File + ".tmp", all.ToJsonString(s_Indented));
			File.Move(m_File + ".tmp", m_File, true);
		}
	}
}
