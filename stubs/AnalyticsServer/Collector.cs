// Stand-in for the analytics collector service: receives the event files the analytics library
// uploads (POST /api/analytic/v2/event?apikey=..&channel=..) and checks every event line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace AnalyticsServer
{
	/// <summary>
	/// HTTP collector on 127.0.0.1. Each body line is one JSON event envelope; the answer is
	/// {"valid":N,"invalid":[{"error":"..","line":L}]} with L the zero-based line index. Accepted
	/// lines are kept in Received, raised through OnEvent, printed to Output and appended to LogPath.
	/// </summary>
	public sealed class Collector : IDisposable
	{
		public const string EventPath = "/api/analytic/v2/event";

		static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly Regex s_utcOffset = new Regex(@"^[+-]\d\d:\d\d$");
		static readonly string[] s_required = { "data", "session_id", "install_id", "sequence", "client_utc", "client_utc_offset", "event_type", "event_version" };

		readonly object m_lock = new object();
		readonly List<string> m_received = new List<string>();
		HttpListener m_listener;

		/// <summary>Raised with the raw line of every accepted event (on a pool thread).</summary>
		public event Action<string> OnEvent;

		/// <summary>Where the "event ..." lines are printed; null for none. Standard output by default.</summary>
		public TextWriter Output { get; set; } = Console.Out;

		/// <summary>File each accepted raw line is appended to; env ANALYTICS_LOG by default.</summary>
		public string LogPath { get; set; } = Environment.GetEnvironmentVariable("ANALYTICS_LOG");

		/// <summary>The port listened on (the free port picked when Start was given 0).</summary>
		public int Port { get; private set; }

		public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

		/// <summary>Snapshot of the accepted raw lines, in arrival order.</summary>
		public IReadOnlyList<string> Received { get { lock (m_lock) { return m_received.ToArray(); } } }

		/// <summary>Starts listening on 127.0.0.1; port 0 picks a free port.</summary>
		public void Start(int port)
		{
			if (m_listener != null)
			{
				throw new InvalidOperationException("Collector already started");
			}
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			var listener = new HttpListener();
			listener.Prefixes.Add(BaseUrl);
			listener.Start();
			m_listener = listener;
			Accept(listener);
		}

		public void Stop()
		{
			var listener = m_listener;
			m_listener = null;
			listener?.Close();
		}

		public void Dispose() { Stop(); }

		void Accept(HttpListener listener)
		{
			try
			{
				listener.BeginGetContext(result =>
				{
					HttpListenerContext context;
					try { context = listener.EndGetContext(result); }
					catch (Exception) { return; } // closed by Stop
					Accept(listener);
					Handle(context);
				}, null);
			}
			catch (Exception) { } // closed by Stop
		}

		void Handle(HttpListenerContext context)
		{
			var request = context.Request;
			int status = 200;
			string answer;
			try
			{
				if (request.Url.AbsolutePath != EventPath) { status = 404; answer = Error("not found: " + request.Url.AbsolutePath); }
				else if (request.HttpMethod != "POST") { status = 405; answer = Error("use POST"); }
				else if (string.IsNullOrEmpty(request.QueryString["apikey"])) { status = 400; answer = Error("missing apikey"); }
				else
				{
					using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
					{
						answer = Collect(reader.ReadToEnd(), request.QueryString["channel"] ?? "");
					}
				}
			}
			catch (Exception e)
			{
				status = 500;
				answer = Error(e.Message);
			}
			var bytes = Encoding.UTF8.GetBytes(answer);
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		string Collect(string body, string channel)
		{
			var lines = body.Split('\n');
			var invalid = new List<object>();
			int valid = 0;
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].TrimEnd('\r');
				if (line.Trim().Length == 0)
				{
					continue;
				}
				string summary;
				string error = CheckLine(line, out summary);
				if (error != null)
				{
					invalid.Add(new { error, line = i });
					continue;
				}
				valid++;
				lock (m_lock)
				{
					m_received.Add(line);
					Output?.WriteLine(summary + " channel=" + channel);
					Output?.Flush();
					if (!string.IsNullOrEmpty(LogPath))
					{
						File.AppendAllText(LogPath, line + "\n");
					}
				}
				OnEvent?.Invoke(line);
			}
			return JsonSerializer.Serialize(new { valid, invalid }, s_json);
		}

		/// <summary>
		/// Checks one event line: null (and summary "event TYPE vN seq=S") when valid, else the reason.
		/// </summary>
		public static string CheckLine(string line, out string summary)
		{
			summary = null;
			JsonDocument doc;
			try { doc = JsonDocument.Parse(line); }
			catch (JsonException e) { return "invalid JSON at byte " + e.BytePositionInLine; }
			using (doc)
			{
				var root = doc.RootElement;
				if (root.ValueKind != JsonValueKind.Object)
				{
					return "event is not a JSON object";
				}
				var missing = new List<string>();
				var f = new Dictionary<string, JsonElement>();
				foreach (var name in s_required)
				{
					if (root.TryGetProperty(name, out JsonElement v) && v.ValueKind != JsonValueKind.Null) { f[name] = v; }
					else { missing.Add(name); }
				}
				if (missing.Count > 0) { return "missing field(s): " + string.Join(", ", missing); }
				if (f["data"].ValueKind != JsonValueKind.Object) { return "data must be an object"; }
				if (!IsString(f["session_id"], s => Guid.TryParse(s, out _))) { return "session_id must be a GUID string"; }
				if (!IsString(f["install_id"], s => Guid.TryParse(s, out _))) { return "install_id must be a GUID string"; }
				if (f["sequence"].ValueKind != JsonValueKind.Number || !f["sequence"].TryGetInt32(out int sequence)) { return "sequence must be an integer"; }
				if (!IsString(f["client_utc"], s => DateTime.TryParseExact(s, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out _)))
				{
					return "client_utc must be a \"yyyy-MM-dd HH:mm:ss\" string";
				}
				if (!IsString(f["client_utc_offset"], s_utcOffset.IsMatch)) { return "client_utc_offset must be a \"+HH:MM\" string"; }
				if (!IsString(f["event_type"], s => s.Trim().Length > 0)) { return "event_type must be a non-empty string"; }
				if (f["event_version"].ValueKind != JsonValueKind.Number || !f["event_version"].TryGetUInt32(out uint version)) { return "event_version must be a non-negative integer"; }
				summary = "event " + f["event_type"].GetString() + " v" + version + " seq=" + sequence;
				return null;
			}
		}

		static bool IsString(JsonElement e, Func<string, bool> test)
		{
			return e.ValueKind == JsonValueKind.String && test(e.GetString());
		}

		static string Error(string message)
		{
			return JsonSerializer.Serialize(new { error = message }, s_json);
		}
	}
}
