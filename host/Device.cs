/*
 * Adds device-level commands to the Commands table: a link handed to the app, text typed into an
 * input field, several simultaneous touches, a support reply, presses on the debug GUI, and a
 * listing of what an object and its children show. The url, fingers and gui commands then let one
 * or two frames of game time pass before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// The device's part beyond single touches: a link handed to the app, text typed into a field,
	/// several fingers at once, a reply from the support service; and a closer look at the screen
	/// (an object's texts, images and buttons, the debug menu's immediate-mode GUI).
	/// </summary>
	internal static class Device
	{
		internal static void Register()
		{
			Commands.Add("url", "URL - the device hands a link to the app, as when the player opens one (DeepLinkHandler.HandleURL)", a =>
			{
				// With no handler a notice is printed, and the two frames still pass.
				if (DeepLinkHandler.Instance == null) Console.WriteLine("! the app takes no links now");
				else DeepLinkHandler.Instance.HandleURL(a[0]);
				Program.Skip(2 * Program.FrameTime);
			});
			Commands.Add("type", "PATH [TEXT] - types the text into the input field at that path (no text: clears it)", a =>
			{
				// Touch.Find resolves the path. A found object without a TMP_InputField raises an
				// error naming the path.
				var field = Touch.Find(a[0]).GetComponent<TMP_InputField>();
				if (field == null) throw new ArgumentException("no input field at " + a[0]);
				// The remaining words are joined with single spaces, so a command with only a path
				// leaves the field empty.
				field.text = string.Join(" ", a.Skip(1));
			});
			Commands.Add("fingers", "N - N fingers touch the screen and lift together", a =>
			{
				// For fingers 3: a frame with three Began touches at the screen centre, then a
				// frame with three Ended, then a frame with no touches.
				foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Ended })
				{
					Input.SetTouches(Enumerable.Repeat(new UnityEngine.Touch { phase = phase, position = new Vector2(Screen.width / 2, Screen.height / 2) }, int.Parse(a[0])).ToArray());
					Program.Skip(Program.FrameTime);
				}
				Input.SetTouches();
				Program.Skip(Program.FrameTime);
			});
			Commands.Add("support-reply", "- the support team answers the player (counted as unread until the conversation is shown)", a => Helpshift.HelpshiftSdk.getInstance().AddReply());
			Commands.Add("gui", "[TEXT] - shows the debug GUI on screen; with TEXT, presses its button or toggle with that text first", a =>
			{
				if (a.Length > 0)
				{
					string text = string.Join(" ", a);
					// A GUI entry matches when it is "[TEXT]" or starts with "[TEXT [". A miss
					// only prints a notice, and Click is still called.
					if (!GUILayout.Shown.Any(s => s == "[" + text + "]" || s.StartsWith("[" + text + " [", StringComparison.Ordinal))) Console.WriteLine("! no " + text + " on the GUI");
					GUILayout.Click(text);
					Program.Skip(2 * Program.FrameTime);
				}
				Console.WriteLine("[gui] " + (GUILayout.Shown.Count > 0 ? string.Join(" ", GUILayout.Shown) : "(nothing)"));
			});
			Commands.Add("look", "PATH - shows what the object at that path and its active children show: texts, fields, images, buttons", a => Look(Touch.Find(a[0])));
		}

		static void Look(GameObject target)
		{
			// Includes the target itself; inactive descendants are left out by default.
			foreach (var t in target.GetComponentsInChildren<Transform>())
			{
				var parts = new List<string>();
				var tmp = t.GetComponent<TMP_Text>();
				if (tmp != null && tmp.text != "") parts.Add("\"" + tmp.text + "\"");
				var text = t.GetComponent<Text>();
				if (text != null && text.text != "") parts.Add("\"" + text.text + "\"");
				var field = t.GetComponent<TMP_InputField>();
				if (field != null) parts.Add("field \"" + field.text + "\"");
				var image = t.GetComponent<Image>();
				// A disabled image counts as none, so neither its sprite nor its colour is listed.
				if (image != null && !image.enabled) image = null;
				// An unnamed sprite is shown by its size, e.g. image 64x32.
				if (image != null && image.sprite != null) parts.Add("image " + (image.sprite.name != "" ? image.sprite.name : image.sprite.rect.width + "x" + image.sprite.rect.height));
				if (image != null && image.color != Color.white) parts.Add("colour " + image.color);
				var button = t.GetComponent<Button>();
				if (button != null) parts.Add(button.IsActive() && button.IsInteractable() ? "button" : "button (cannot be pressed now)");
				// Objects that show none of these are left out of the listing.
				if (parts.Count > 0) Console.WriteLine("  " + View.Path(t) + ": " + string.Join(", ", parts));
			}
		}
	}
}
