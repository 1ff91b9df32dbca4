/*
 * Keeps a table of named text commands together with their help lines. Register fills it with its
 * own commands, then through Touch, Device and GameAudio, which call Add themselves. Run splits a
 * typed line, picks the handler by its first word and hands it the remaining words. Adding under
 * an existing name replaces the handler, but the old help line stays as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	/// <summary>The typed commands: each one is a player's (or the device's) action.</summary>
	internal static class Commands
	{
		/// <summary>
		/// Keyed by the exact command name, case included.
		/// </summary>
		static readonly Dictionary<string, Action<string[]>> s_Handlers = new Dictionary<string, Action<string[]>>();
		/// <summary>
		/// Help lines are kept in the order they were added, which is the order help prints them.
		/// </summary>
		static readonly List<string> s_Help = new List<string>();

		internal static void Add(string name, string help, Action<string[]> handler)
		{
			s_Handlers[name] = handler;
			s_Help.Add(name + " " + help);
		}

		internal static void Register()
		{
			Add("help", "- lists the commands", a => s_Help.ForEach(Console.WriteLine));
			// Seconds are parsed with the invariant culture, so 0.5 reads the same under any
			// locale.
			Add("wait", "SECONDS - lets the game run for that long", a => Program.RunFor(float.Parse(a[0], System.Globalization.CultureInfo.InvariantCulture)));
			Add("skip", "SECONDS - lets that much game time pass without waiting for the clock", a => Program.Skip(float.Parse(a[0], System.Globalization.CultureInfo.InvariantCulture)));
			Add("pause", "- sends the app to the background", a => EngineLoop.SetPaused(true));
			Add("resume", "- brings the app back to the foreground", a => EngineLoop.SetPaused(false));
			Add("quit", "- closes the app", a => Program.Quit());
			Add("wait-scene", "NAME [SECONDS] - lets the game run until that scene has loaded (at most 60 s, or SECONDS)", a =>
			{
				string name = a[0];
				// Without a second argument the wait gives up after 60 seconds and prints a notice
				// instead of throwing.
				float timeout = a.Length > 1 ? float.Parse(a[1], System.Globalization.CultureInfo.InvariantCulture) : 60f;
				if (!Program.RunUntil(() => View.IsLoaded(name), timeout)) Console.WriteLine("! " + name + " did not load");
			});
			Add("player", "- shows the player's details (name, level, bank, deck, chests, inventory)", a => View.PrintPlayer());
			Add("mine", "- shows the mining map's cells in view (D dirt, G gold, E gems, S stone, . dug, # not yet seen)", a => View.PrintMine());
			Add("popup", "BUTTON - presses that button of the popup on screen", a => { if (!MNPopup.Press(a[0])) Console.WriteLine("! no such button on screen"); });
			Add("back", "- dismisses the popup on screen (the device's back button)", a => { if (!MNPopup.Dismiss()) Console.WriteLine("! no popup on screen"); });
			Add("revenue-ad", "NETWORK TYPE PLACEMENT - an ad was watched (analytics RevenueAd)", a => Ixrero.Analytics.StandardEvents.RevenueAd(a[0], a[1], a[2]));
			Add("revenue-iap", "VALUE CURRENCY RECEIPT STORE - a purchase was made (analytics RevenueIAP)",
				a => Ixrero.Analytics.StandardEvents.RevenueIAP(float.Parse(a[0], System.Globalization.CultureInfo.InvariantCulture), a[1], a[2], a[3]));
			Add("hand", "- shows the match's dock: the card on each button, its cost, and the next block formation", a => Scenes.PrintHand());
			Add("board", "- shows the match board (units and blocks per cell) and each unit's health", a => Scenes.PrintBoard());
			// The words are joined back with single spaces, so quotes are already gone and
			// repeated spaces collapse. Two frames of game time then pass.
			Add("console", "LINE - types a line into the developer console (SmartConsole)", a => { SmartConsole.ExecuteLine(string.Join(" ", a)); Program.Skip(2 * Program.FrameTime); });
			Touch.Register();
			Device.Register();
			GameAudio.RegisterCommands();
		}

		internal static void Run(string line)
		{
			var parts = Split(line);
			Action<string[]> handler;
			if (!s_Handlers.TryGetValue(parts[0], out handler))
			{
				Console.WriteLine("! unknown command: " + parts[0] + " (try help)");
				return;
			}
			// The command word itself is not passed on: for wait 2 the handler gets just "2".
			handler(parts.Skip(1).ToArray());
		}

		/// <summary>Splits on spaces; double quotes keep an argument with spaces together.</summary>
		static string[] Split(string line)
		{
			var result = new List<string>();
			var current = new System.Text.StringBuilder();
			bool quoted = false;
			// Example: type Panel/Field "two words" gives type, Panel/Field and two words. The
			// quote marks are dropped, an unclosed quote keeps the rest of the line together, and
			// "" adds nothing.
			foreach (char c in line)
			{
				if (c == '"') { quoted = !quoted; continue; }
				if (c == ' ' && !quoted)
				{
					if (current.Length > 0) { result.Add(current.ToString()); current.Clear(); }
					continue;
				}
				current.Append(c);
			}
			// Flushes the last word, which no trailing space ended.
			if (current.Length > 0) result.Add(current.ToString());
			return result.ToArray();
		}
	}
}
