using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using AnalyticsServer;

namespace Tests
{
	/// <summary>
	/// A job run as a user runs it: the backend and analytics collector stand-ins in this process, and the
	/// host program (one player's game, or two side by side) started against them.
	/// </summary>
	public abstract class JobTest : IDisposable
	{
		protected const string FrontEnd = "wait-scene FrontEnd/scn_FrontEnd";
		protected readonly GameSparksServer.Backend m_Backend = new GameSparksServer.Backend();
		protected readonly Collector m_Collector = new Collector { Output = null };
		protected readonly StringWriter m_BackendLog = new StringWriter();
		protected readonly string m_Data = HostProcess.NewDataDir();

		/// <summary>More settings the host starts with.</summary>
		protected readonly Dictionary<string, string> m_ExtraEnv = new Dictionary<string, string>();
		int m_Marks;

		protected JobTest()
		{
			m_Backend.StateFolder = HostProcess.NewDataDir();
			m_Backend.Output = TextWriter.Synchronized(m_BackendLog);
			m_Backend.Start(0);
			m_Collector.Start(0);
		}

		public void Dispose()
		{
			m_Backend.Dispose();
			m_Collector.Dispose();
		}

		/// <summary>The host's settings: the backend (or another port) and the collector.</summary>
		protected Dictionary<string, string> Env(int? port = null)
		{
			return new Dictionary<string, string>(m_ExtraEnv)
			{
				{ "GAMESPARKS_PORT", (port ?? m_Backend.Port).ToString() },
				{ "ANALYTICS_SERVER_URL", m_Collector.BaseUrl.TrimEnd('/') },
			};
		}

		/// <summary>Starts the game with the commands on the test's data folder, waits for it to quit and returns its output.</summary>
		protected string Run(params string[] commands) { return HostProcess.Run(m_Data, Env(), string.Join(";", commands)); }

		/// <summary>Starts a game that takes the commands typed with Do (on the test's data folder, or a player's own).</summary>
		protected HostProcess Start(string data = null) { return new HostProcess(data ?? m_Data, Env(), "--"); }

		protected string BackendLog { get { lock (m_BackendLog) return m_BackendLog.ToString(); } }
		protected static int Count(string text, string part) { return text.Split(part).Length - 1; }

		/// <summary>The data of each event of that type the collector received, in order (an event line a restarted game sends again counts once).</summary>
		protected List<JsonNode> Events(string type)
		{
			return m_Collector.Received.Distinct().Select(l => JsonNode.Parse(l)).Where(e => e["event_type"].GetValue<string>() == type).Select(e => e["data"]).ToList();
		}

		/// <summary>Types the commands into each game (together, so no frame runs between them) and waits until all have run; returns what each printed meanwhile.</summary>
		protected string[] Do(HostProcess[] hosts, params string[] commands)
		{
			string mark = "wait 0.00" + (++m_Marks);
			var from = hosts.Select(h => h.Output.Length).ToArray();
			foreach (var host in hosts) host.Send(string.Join("\n", commands.SelectMany(c => c.Split(';')).Append(mark)));
			foreach (var host in hosts) HostProcess.WaitFor(() => host.Output.Contains("> " + mark + Environment.NewLine), 120);
			return hosts.Select((h, i) => h.Output.Substring(from[i])).ToArray();
		}

		protected string Do(HostProcess host, params string[] commands) { return Do(new[] { host }, commands)[0]; }

		/// <summary>Where the part first shows in the output (from a place on); fails the test when it does not.</summary>
		protected static int Index(string output, string part, int from = 0)
		{
			int at = output.IndexOf(part, from, StringComparison.Ordinal);
			Xunit.Assert.True(at >= 0, "missing: " + part + "\n" + output);
			return at;
		}
	}
}
