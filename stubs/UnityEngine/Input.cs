// Stand-in for the engine's Input (mouse, touches, keys), written from the game's calls. Nothing
// reads a device: the host sets the state between frames through the internal setters, and a press
// or release counts as "Down"/"Up" during the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }

	/// <summary>One finger on the screen.</summary>
	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>Mouse, touch and keyboard state as the host set it.</summary>
	public static class Input
	{
		static readonly bool[] s_Buttons = new bool[3];
		static readonly int[] s_DownFrame = { -1, -1, -1 };
		static readonly int[] s_UpFrame = { -1, -1, -1 };
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, int> s_KeyDownFrame = new Dictionary<KeyCode, int>();
		static Touch[] s_Touches = new Touch[0];

		public static Vector3 mousePosition { get; internal set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }

		public static bool GetMouseButton(int button) { return s_Buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return s_DownFrame[button] == Time.frameCount; }
		public static bool GetKeyDown(KeyCode key) { int f; return s_KeyDownFrame.TryGetValue(key, out f) && f == Time.frameCount; }

		/// <summary>Presses or releases a mouse button; the change shows as Down/Up in the next frame.</summary>
		internal static void SetMouseButton(int button, bool pressed)
		{
			if (s_Buttons[button] == pressed) return;
			s_Buttons[button] = pressed;
			if (pressed) s_DownFrame[button] = Time.frameCount + 1;
			else s_UpFrame[button] = Time.frameCount + 1;
		}

		/// <summary>Presses or releases a key; a press shows as KeyDown in the next frame.</summary>
		internal static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && s_Keys.Add(key)) s_KeyDownFrame[key] = Time.frameCount + 1;
			if (!pressed) s_Keys.Remove(key);
		}

		internal static void SetTouches(params Touch[] touches) { s_Touches = touches ?? new Touch[0]; }
	}
}
