using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

// The job tests run whole programs against servers on this machine and wait on real time; run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Runs the host program as a user starts it, with its own data folder, and collects what it prints.</summary>
	public sealed class HostProcess : IDisposable
	{
		readonly Process m_Process;
		readonly StringBuilder m_Output = new StringBuilder();

		public HostProcess(string dataDir, IDictionary<string, string> env, params string[] args)
		{
			var info = new ProcessStartInfo("dotnet")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
			info.ArgumentList.Add("--data");
			info.ArgumentList.Add(dataDir);
			foreach (var a in args) info.ArgumentList.Add(a);
			foreach (var kv in env) info.Environment[kv.Key] = kv.Value;
			m_Process = Process.Start(info);
			m_Process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_Output) m_Output.AppendLine(e.Data); };
			m_Process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (m_Output) m_Output.AppendLine(e.Data); };
			m_Process.BeginOutputReadLine();
			m_Process.BeginErrorReadLine();
		}

		/// <summary>Types a command line into the running host.</summary>
		public void Send(string line) { m_Process.StandardInput.WriteLine(line); m_Process.StandardInput.Flush(); }

		public string Output { get { lock (m_Output) return m_Output.ToString(); } }

		/// <summary>Closes the input (the host then quits) and waits for the end.</summary>
		public string Finish(int timeoutSeconds = 60)
		{
			m_Process.StandardInput.Close();
			if (!m_Process.WaitForExit(timeoutSeconds * 1000)) m_Process.Kill(true);
			m_Process.WaitForExit();
			return Output;
		}

		/// <summary>Starts the host with the commands, waits for it to quit and returns its output.</summary>
		public static string Run(string dataDir, IDictionary<string, string> env, params string[] args)
		{
			using (var host = new HostProcess(dataDir, env, args)) return host.Finish();
		}

		public void Dispose()
		{
			if (!m_Process.HasExited) m_Process.Kill(true);
			m_Process.Dispose();
		}

		/// <summary>A port nothing listens on at the moment.</summary>
		public static int FreePort()
		{
			var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			listener.Start();
			int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>Polls the condition every 0.1 s for at most the given seconds.</summary>
		public static void WaitFor(Func<bool> condition, int seconds)
		{
			for (int i = 0; i < seconds * 10 && !condition(); i++) System.Threading.Thread.Sleep(100);
		}

		public static string NewDataDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}
	}
}
