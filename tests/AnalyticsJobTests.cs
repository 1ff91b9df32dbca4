/*
 * Each test starts a local Collector, runs the host process with scripted commands and then checks
 * the collector's received lines, the host's console output or the analytics folders under the
 * data directory. xUnit builds a new instance of this class for every test and disposes it
 * afterwards, so each test gets its own collector and data folder. Env points the host at the
 * collector and gives it a free backend port for each run. Received parses every stored line as
 * one JSON event, in arrival order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;
using AnalyticsServer;
using Xunit;

namespace Tests
{
	/// <summary>The analytics jobs, run from the program's start as a user would (one host process per run).</summary>
	public class AnalyticsJobTests : IDisposable
	{
		readonly Collector m_Collector = new Collector { Output = null };
		readonly string m_Data = HostProcess.NewDataDir();

		/// <summary>
		/// Port 0 lets the collector pick its own port.
		/// CollectorDownKeepsTheFileAndRetriesAfterBackOff reads that port back through Port so it
		/// can restart the collector on the same address.
		/// </summary>
		public AnalyticsJobTests() { m_Collector.Start(0); }
		public void Dispose() { m_Collector.Dispose(); }

		Dictionary<string, string> Env(string url = null)
		{
			// A fresh free port is taken on each call, so the two runs in one test never share a
			// backend port. The trailing '/' is trimmed from the collector URL because the host's
			// logged URL shows the API path appended directly after it.
			return new Dictionary<string, string>
			{
				{ "ANALYTICS_SERVER_URL", url ?? m_Collector.BaseUrl.TrimEnd('/') },
				{ "GAMESPARKS_PORT", HostProcess.FreePort().ToString() },
			};
		}

		/// <summary>
		/// Each stored entry is parsed as one JSON event. Calling this again re-parses everything
		/// received so far, including events from earlier runs in the same test.
		/// </summary>
		List<JsonElement> Received() { return m_Collector.Received.Select(l => JsonDocument.Parse(l).RootElement).ToList(); }
		static string Type(JsonElement e) { return e.GetProperty("event_type").GetString(); }
		/// <summary>
		/// These are the folders the host leaves under the data directory. Files wait in pending
		/// while their upload has not gone through.
		/// </summary>
		string PendingDir { get { return Path.Combine(m_Data, "persistent", "IxreroAnalytics", "pending"); } }

		[Fact]
		public void FirstRunInstallsThenSecondRunReusesTheId()
		{
			string first = HostProcess.Run(m_Data, Env(), "wait 1");
			// Both runs share m_Data, so the second run finds the install id that the first run
			// saved.
			string second = HostProcess.Run(m_Data, Env(), "wait 1; pause; resume; wait 2");

			Assert.Contains("Generated new install id", first);
			Assert.Contains("Using existing install id", second);
			var events = Received();
			// Across both runs there must be one Install, then exactly one SessionStart per run,
			// and every event must carry the same install_id.
			Assert.Equal(new[] { "Install", "SessionStart" }, events.Take(2).Select(Type));
			Assert.Single(events, e => Type(e) == "Install");
			Assert.Equal(2, events.Count(e => Type(e) == "SessionStart"));
			Assert.Single(events.Select(e => e.GetProperty("install_id").GetString()).Distinct());
		}

		[Fact]
		public void EmittedEventIsUploadedAndItsFileDeleted()
		{
			HostProcess.Run(m_Data, Env(), "wait 1; revenue-ad net rewarded shop; pause; resume; wait 2");

			var ad = Received().Single(e => Type(e) == "RevenueAd");
			Assert.Equal("rewarded", ad.GetProperty("data").GetProperty("ad_type").GetString());
			Assert.Equal(1u, ad.GetProperty("event_version").GetUInt32());
			// Once an upload succeeds, no file may be left behind in the uploading folder.
			Assert.Empty(Directory.GetFiles(Path.Combine(m_Data, "persistent", "IxreroAnalytics", "uploading")));
		}

		[Fact]
		public void SessionSendsHeartbeatsAndBackgroundForeground()
		{
			// The 21-second skip on top of the rest of the run must produce exactly two
			// SessionHeartbeat events.
			HostProcess.Run(m_Data, Env(), "wait 1; skip 21; pause; resume; wait 1; pause; resume; wait 2");

			var events = Received();
			Assert.Equal(2, events.Count(e => Type(e) == "SessionHeartbeat"));
			var background = events.First(e => Type(e) == "Background");
			var foreground = events.First(e => Type(e) == "Foreground");
			int seq = foreground.GetProperty("sequence").GetInt32();
			// Foreground must be numbered after Background, and its foreground_sequence_id must
			// equal its own sequence.
			Assert.True(seq > background.GetProperty("sequence").GetInt32());
			Assert.Equal(seq, foreground.GetProperty("foreground_sequence_id").GetInt32());
		}

		[Fact]
		public void CollectorDownKeepsTheFileAndRetriesAfterBackOff()
		{
			int port = m_Collector.Port;
			m_Collector.Stop();
			// With the collector stopped, every upload fails. The "--" argument keeps the host
			// open so that commands can be fed to it one at a time.
			using (var host = new HostProcess(m_Data, Env("http://127.0.0.1:" + port), "--"))
			{
				host.Send("wait 1");
				host.Send("revenue-ad net banner menu");
				host.Send("pause");
				host.Send("resume");
				host.Send("wait 2");
				host.Send("wait 0");
				// Because the host echoes "> wait 0", seeing it proves that every earlier command
				// has run before the pending folder is checked.
				HostProcess.WaitFor(() => host.Output.Contains("> wait 0"), 30);
				Assert.NotEmpty(Directory.GetFiles(PendingDir));
				m_Collector.Start(port);
				// The 30-second skip carries the host past its retry back-off, so the pending file
				// is sent to the restarted collector. Single then proves the event was not sent
				// twice.
				host.Send("skip 30");
				host.Send("wait 2");
				host.Finish();
			}
			Assert.Single(Received(), e => Type(e) == "RevenueAd");
		}

		/// <summary>A collector on this machine that gives every upload the same answer; returns its URL.</summary>
		static string Answering(int status, string body, Action onRequest)
		{
			var listener = new HttpListener();
			int port = HostProcess.FreePort();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			// The loop ends only when GetContext throws. IsBackground keeps the thread from
			// holding the test process open.
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						var ctx = listener.GetContext();
						onRequest();
						ctx.Response.StatusCode = status;
						var bytes = System.Text.Encoding.UTF8.GetBytes(body);
						ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
						ctx.Response.Close();
					}
				}
				catch (Exception) { }
			}) { IsBackground = true }.Start();
			return "http://127.0.0.1:" + port;
		}

		[Fact]
		public void RejectedLinesAreLogged()
		{
			string url = Answering(200, "{\"valid\":1,\"invalid\":[{\"error\":\"bad field\",\"line\":2}]}", () => { });
			string output = HostProcess.Run(m_Data, Env(url), "wait 1; pause; resume; wait 2");

			Assert.Contains("Analytics Ingress server returned errors:", output);
			Assert.Contains("bad field (line 2)", output);
		}

		[Fact]
		public void ClientErrorDropsTheFile()
		{
			int requests = 0;
			string url = Answering(400, "", () => Interlocked.Increment(ref requests));

			HostProcess.Run(m_Data, Env(url), "wait 1; revenue-ad net banner menu; pause; resume; wait 2; skip 30");

			// A 400 answer is taken as final: even after the 30-second skip only one request
			// arrives, and the RevenueAd file is gone from pending rather than kept for a retry.
			Assert.Equal(1, requests);
			Assert.DoesNotContain(Directory.GetFiles(PendingDir), f => File.ReadAllText(f).Contains("RevenueAd"));
		}

		[Fact]
		public void AndroidUsesTheDeviceNoBackupFolderAndBackgroundUpload()
		{
			// Android runs keep the install id under android/no_backup. They hand uploads to a
			// background service whose URL is the collector's address followed by the event API
			// path.
			string output = HostProcess.Run(m_Data, Env(), "--platform", "Android", "wait 1; pause");

			Assert.True(File.Exists(Path.Combine(m_Data, "android", "no_backup", "IxreroAnalytics", "install.id")));
			Assert.Contains("[Android] startService com.ixrero.analyticsuploader.BackgroundUploader", output);
			Assert.Contains("url=" + m_Collector.BaseUrl.TrimEnd('/') + "/api/analytic/v2/event?apikey=", output);
		}
	}
}
