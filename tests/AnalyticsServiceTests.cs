/*
 * Runs the analytics service through a booted engine loop: a timed event spanning 60 frames, then
 * two ranged events, one outside its declared range. It then reads every JSON line in the pending
 * folder and checks the timed event's duration and sequence ids, that its start time was not
 * written, and that only the in-range event arrived.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Ixrero.Analytics;
using UnityEngine;
using Xunit;

namespace Tests
{
	[Serializable]
	[AnalyticEventType("test_timed", 1)]
	public class TestTimedEvent : TimedEvent { }

	[Serializable]
	[AnalyticEventType("test_ranged", 1)]
	public class TestRangedEvent
	{
		[AnalyticRange(0, 10)] public int value;
	}

	/// <summary>The service booted in this process by the player loop (it is static, so one class holds every in-process case).</summary>
	public class AnalyticsServiceTests
	{
		[Fact]
		public void TimedEventsAndInvalidEventsThroughTheBootedService()
		{
			string data = HostProcess.NewDataDir();
			Application.DataRoot = data;
			// Port 1 on loopback, so the test expects the events to be found in the pending folder
			// below.
			Environment.SetEnvironmentVariable("ANALYTICS_SERVER_URL", "http://127.0.0.1:1");
			EngineLoop.Boot(null);

			var timed = AnalyticsService.BeginTimedEvent<TestTimedEvent>();
			// 60 frames of 1/30 s make 2 s of game time, the duration asserted below to two
			// decimals.
			for (int i = 0; i < 60; i++) EngineLoop.Frame(1f / 30f);
			AnalyticsService.EndTimedEvent(timed);
			// Emit accepts value 11 despite the 0 to 10 range, yet the check below finds only the
			// value 4 event written.
			Assert.True(AnalyticsService.Emit(new TestRangedEvent { value = 11 }));
			Assert.True(AnalyticsService.Emit(new TestRangedEvent { value = 4 }));
			EngineLoop.Frame(1f / 30f);
			EngineLoop.SetPaused(true);

			var lines = Directory.GetFiles(Path.Combine(data, "persistent", "IxreroAnalytics", "pending"))
				.SelectMany(File.ReadAllLines).Select(l => JsonDocument.Parse(l).RootElement).ToList();
			var written = lines.Single(e => e.GetProperty("event_type").GetString() == "test_timed");
			Assert.Equal(2f, written.GetProperty("data").GetProperty("duration").GetSingle(), 2);
			// The sequence ids in between belong to the events emitted meanwhile (a heartbeat falls due every 10 s of game time).
			int between = lines.Count(e => e.GetProperty("sequence").GetInt32() > timed.sequence_id_start && e.GetProperty("sequence").GetInt32() < timed.sequence_id_end);
			// Example: start 5 with heartbeats at 6 and 7 means end must be 8.
			Assert.Equal(timed.sequence_id_start + 1 + between, timed.sequence_id_end);
			Assert.Equal(timed.sequence_id_end, written.GetProperty("sequence").GetInt32());
			Assert.False(written.GetProperty("data").TryGetProperty("m_startTime", out _));
			var ranged = lines.Where(e => e.GetProperty("event_type").GetString() == "test_ranged").ToList();
			Assert.Equal(4, ranged.Single().GetProperty("data").GetProperty("value").GetInt32());
		}
	}
}
