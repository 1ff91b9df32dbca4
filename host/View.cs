/*
 * Reports to the console what the player would see. WatchScenes records each loaded scene's path
 * in s_Loaded, which IsLoaded checks by bare name. PrintChangedTexts keeps in s_Shown the last
 * content printed for each text, so repeated calls print only what changed or came back into view.
 * Path gives an object's slash-joined hierarchy path, which Touch.Find also matches against.
 * PrintPlayer and PrintMine print the local user's state and the mining map in view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Host
{
	/// <summary>Prints what the player would see: the on-screen texts that changed, and the player's details.</summary>
	internal static class View
	{
		static readonly Dictionary<TMP_Text, string> s_Shown = new Dictionary<TMP_Text, string>();
		static readonly HashSet<string> s_Loaded = new HashSet<string>();

		/// <summary>Prints each scene as it loads.</summary>
		internal static void WatchScenes()
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
			{
				s_Loaded.Add(scene.path);
				// Strips the "Assets/" prefix and ".unity" suffix: "Assets/a.unity" (14 chars)
				// gives Substring(7, 14 - 13) = "a".
				Console.WriteLine("[scene] " + scene.path.Substring("Assets/".Length, scene.path.Length - "Assets/.unity".Length) + " loaded");
			};
		}

		internal static bool IsLoaded(string name)
		{
			// The name must be in the printed form, relative to Assets and without the extension.
			return s_Loaded.Contains("Assets/" + name + ".unity");
		}

		/// <summary>
		/// Null until the first call, so the first page in view is always printed.
		/// </summary>
		static string s_Page;

		/// <summary>Prints the front-end page in view when it changed, then each visible text whose content changed, or that came (back) into view, since the last call.</summary>
		internal static void PrintChangedTexts()
		{
			var frame = MainFrameController.Instance;
			var page = frame != null ? frame.m_Swipie.GetPage(frame.m_Swipie.ActivePage) : null;
			if (page != null && page.m_Content.name != s_Page)
			{
				s_Page = page.m_Content.name;
				Console.WriteLine("[page] " + s_Page);
			}
			var visible = UnityEngine.Object.FindObjectsOfType<TMP_Text>();
			foreach (var text in visible)
			{
				string now = text.text;
				string was;
				// Inactive and empty texts are skipped and never recorded, so they print once they
				// show content.
				if (!text.isActiveAndEnabled || string.IsNullOrEmpty(now) || (s_Shown.TryGetValue(text, out was) && was == now)) continue;
				s_Shown[text] = now;
				Console.WriteLine("[screen] " + Path(text.transform) + ": " + now);
			}
			// ToList is needed because removing while enumerating Keys would throw. Dropping a
			// text that went away means it prints again when it returns, even unchanged. The null
			// test catches destroyed objects.
			foreach (var gone in s_Shown.Keys.Where(t => t == null || !t.isActiveAndEnabled || !visible.Contains(t)).ToList()) s_Shown.Remove(gone);
		}

		internal static string Path(Transform t)
		{
			// Recurses to the root, so a button under HUD/Bottom reads "HUD/Bottom/BlockButton".
			return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
		}

		/// <summary>The player's details as the game holds them.</summary>
		internal static void PrintPlayer()
		{
			var user = BrickWarsUser.GetLocalUser();
			Console.WriteLine("player " + user.DisplayName + " (" + user.PlayerId + ") level " + user.CurrentLevel + " xp " + user.CurrentXP + "/" + user.NextLevelXP + " rating " + user.SkillRating);
			Console.WriteLine("coins " + user.CoinBalance + " gems " + user.GemBalance);
			int slot = user.GetCurrentDeckSlot();
			// A null deck prints as an empty list.
			var deck = user.GetDeckCards(slot) ?? new int[0];
			Console.WriteLine("deck " + slot + ": " + string.Join(", ", deck.Select(CardName)));
			foreach (var chest in user.m_SlotChests.OrderBy(c => c.Key))
			{
				Console.WriteLine("chest slot " + chest.Key + ": " + ChestName(chest.Value.ChestId) + " " + user.GetChestSlotState(chest.Key));
			}
			var free = user.NextFreeChestUnlockTime();
			Console.WriteLine("free chests: " + user.m_FreeChests.Count + (free.HasValue ? ", next at " + free.Value.ToString("u") : ""));
			Console.WriteLine("inventory: " + string.Join(", ", user.m_Inventory.Values.OrderBy(i => i.m_ItemId).Select(i => i.m_ItemId + " x" + i.m_ItemCount)));
		}

		/// <summary>The mining map's cells in view, a row per depth from the top: D dirt, G gold, E gems, S stone, . dug, # not yet seen.</summary>
		internal static void PrintMine()
		{
			var cells = UnityEngine.Object.FindObjectsOfType<MiningMapCell>();
			if (cells.Length == 0)
			{
				Console.WriteLine("! the mine is not open");
				return;
			}
			const string kinds = "DGES.#";
			// Every row spans the same x range so columns line up, and a missing cell prints as a
			// space.
			int minX = cells.Min(c => c.CellX), maxX = cells.Max(c => c.CellX);
			foreach (var row in cells.GroupBy(c => c.CellZ).OrderBy(r => r.Key))
			{
				var line = Enumerable.Range(minX, maxX - minX + 1).Select(x =>
				{
					var cell = row.FirstOrDefault(c => c.CellX == x);
					// The cell's name, minus Unity's "(Clone)" suffix, is parsed as a content type
					// whose numeric value indexes kinds, so the enum's order must match those
					// letters; an unknown name throws.
					int kind = cell == null ? -1 : (int)Enum.Parse(typeof(MiningMap.CellContentType), cell.name.Replace("(Clone)", ""));
					return kind < 0 ? ' ' : kinds[kind];
				});
				Console.WriteLine("mine z " + row.Key.ToString().PadLeft(2) + ": " + string.Join(" ", line));
			}
		}

		static string CardName(int id)
		{
			var details = GlobalConfig.Instance.GetCardDetails(id);
			return details != null ? details.DisplayName + " [" + id + "]" : id.ToString();
		}

		static string ChestName(int id)
		{
			var details = GlobalConfig.Instance.GetChestDetails(id);
			return details != null ? details.Name + " [" + id + "]" : id.ToString();
		}
	}
}
