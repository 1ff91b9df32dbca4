// Stand-in for the analytics collector service: the console program that runs the Collector.
using System;
using System.Threading;

namespace AnalyticsServer
{
	/// <summary>
	/// Runs the collector on 127.0.0.1 until Ctrl+C or the process is ended. Port: first argument,
	/// else env ANALYTICS_PORT, else 5180. Accepted events are appended to env ANALYTICS_LOG if set.
	/// </summary>
	public static class Program
	{
		public const int DefaultPort = 5180;

		public static int Main(string[] args)
		{
			string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("ANALYTICS_PORT");
			int port = DefaultPort;
			if (!string.IsNullOrEmpty(portText) && (!int.TryParse(portText, out port) || port < 0 || port > 65535))
			{
				Console.Error.WriteLine("bad port: " + portText);
				return 2;
			}

			var collector = new Collector();
			try
			{
				collector.Start(port);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("cannot listen on port " + port + ": " + e.Message);
				return 1;
			}

			var quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; quit.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => quit.Set();

			Console.WriteLine("listening on " + collector.BaseUrl);
			Console.Out.Flush();
			quit.WaitOne();
			collector.Stop();
			return 0;
		}
	}
}
