// Game backend stand-in (a game's server is not rebuilt): it answers from data files and applies no
// game rules. This is the console program that runs the Backend.
using System;
using System.Threading;

namespace GameSparksServer
{
	/// <summary>
	/// Runs the backend stand-in on 127.0.0.1 until Ctrl+C or the process is ended. Port: first
	/// argument, else env GAMESPARKS_PORT, else 5190. Players are kept under env GAMESPARKS_STATE
	/// (default: the system temp folder's GameSparksServer/state).
	/// </summary>
	public static class Program
	{
		public const int DefaultPort = 5190;

		public static int Main(string[] args)
		{
			string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAMESPARKS_PORT");
			int port = DefaultPort;
			if (!string.IsNullOrEmpty(portText) && (!int.TryParse(portText, out port) || port < 0 || port > 65535))
			{
				Console.Error.WriteLine("bad port: " + portText);
				return 2;
			}

			var backend = new Backend();
			try
			{
				backend.Start(port);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("cannot start on port " + port + ": " + e.Message);
				return 1;
			}

			var quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; quit.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => quit.Set();

			Console.WriteLine("listening on " + backend.Address);
			Console.WriteLine("data: " + backend.DataFolder + "  state: " + backend.StateFolder + "  config bundle: " + backend.ConfigBundleHash);
			Console.WriteLine("type: message USERID|* EXTCODE [JSON]  (push a script message),  update-details on|off,");
			Console.WriteLine("      answer EVENTKEY JSON|off  (that event's answer until off),  set USERID PATH JSON  (a value in a player's document)");
			Console.WriteLine("      match-alone on|off  (a lone matchmaking wait is matched alone, or not found)");
			Console.Out.Flush();
			new Thread(() => ReadConsole(backend)) { IsBackground = true }.Start();
			quit.WaitOne();
			backend.Stop();
			return 0;
		}

		/// <summary>The operator's console: pushes script messages, switches the update answer, sets event answers and document values, switches matching alone.</summary>
		static void ReadConsole(Backend backend)
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] parts = line.Trim().Split(' ', line.TrimStart().StartsWith("answer ") ? 3 : 4, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length >= 3 && parts[0] == "message")
				{
					var data = parts.Length > 3 ? System.Text.Json.Nodes.JsonNode.Parse(parts[3]).AsObject() : null;
					Console.WriteLine("sent to " + backend.SendScriptMessage(parts[1] == "*" ? null : parts[1], parts[2], data) + " player(s)");
				}
				else if (parts.Length == 2 && parts[0] == "update-details")
				{
					backend.UpdateDetails = parts[1] == "on";
				}
				else if (parts.Length == 2 && parts[0] == "match-alone")
				{
					backend.MatchAlone = parts[1] == "on";
				}
				else if (parts.Length == 3 && parts[0] == "answer")
				{
					if (parts[2] == "off")
						backend.EventAnswers.TryRemove(parts[1], out _);
					else
						backend.EventAnswers[parts[1]] = System.Text.Json.Nodes.JsonNode.Parse(parts[2]).AsObject();
				}
				else if (parts.Length == 4 && parts[0] == "set")
				{
					Console.WriteLine(backend.SetDocumentValue(parts[1], parts[2], System.Text.Json.Nodes.JsonNode.Parse(parts[3])) ? "set" : "no such player");
				}
				else if (parts.Length > 0)
				{
					Console.WriteLine("unknown: " + line);
				}
			}
		}
	}
}
