using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The start: plays the engine's part. It boots the player loop, loads the first scene, runs
	/// frames in real time and hands each typed command (arguments, else standard input, one per
	/// line) to the handler a player's action reaches.
	/// </summary>
	public static class Program
	{
		internal const float FrameTime = 1f / 30f;
		static readonly BlockingCollection<string> s_Input = new BlockingCollection<string>();
		static bool s_Quit;

		public static int Main(string[] args)
		{
			var commands = new List<string>();
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--data": Application.DataRoot = args[++i]; break;
					case "--platform": Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[++i], true); break;
					case "--debug-build": Debug.isDebugBuild = true; break;
					case "--": break;
					default: commands.AddRange(args[i].Split(';').Select(c => c.Trim()).Where(c => c.Length > 0)); break;
				}
			}
			if (commands.Count > 0)
			{
				foreach (var c in commands) s_Input.Add(c);
				s_Input.Add("quit");
			}
			else
			{
				new Thread(ReadInput) { IsBackground = true }.Start();
			}

			Application.OnQuit += () => s_Quit = true;
			Commands.Register();
			View.WatchScenes();
			EngineLoop.Boot(Scenes.Register());
			while (!s_Quit)
			{
				string line;
				if (s_Input.TryTake(out line))
				{
					Console.WriteLine("> " + line);
					try { Commands.Run(line); }
					catch (Exception e) { Console.WriteLine("! " + e.Message); }
					View.PrintChangedTexts();
				}
				else
				{
					RunFor(FrameTime);
				}
			}
			View.PrintChangedTexts();
			EngineLoop.Quit();
			return 0;
		}

		static void ReadInput()
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim().Length > 0) s_Input.Add(line.Trim());
			}
			s_Input.Add("quit");
		}

		internal static void Quit() { s_Quit = true; }

		/// <summary>Runs frames for the given seconds, paced to real time.</summary>
		internal static void RunFor(float seconds)
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			for (float t = 0; t < seconds && !s_Quit; t += FrameTime)
			{
				EngineLoop.Frame(FrameTime);
				int ahead = (int)((t + FrameTime) * 1000 - clock.ElapsedMilliseconds);
				if (ahead > 0) Thread.Sleep(ahead);
			}
		}

		/// <summary>Runs frames for the given seconds of game time without waiting for the clock.</summary>
		internal static void Skip(float seconds)
		{
			for (float t = 0; t < seconds && !s_Quit; t += FrameTime) EngineLoop.Frame(FrameTime);
		}

		/// <summary>Runs frames until the condition holds or the time-out (real seconds) passes.</summary>
		internal static bool RunUntil(Func<bool> condition, float timeout)
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			while (!condition())
			{
				if (clock.Elapsed.TotalSeconds > timeout || s_Quit) return false;
				RunFor(FrameTime);
			}
			return true;
		}
	}
}
