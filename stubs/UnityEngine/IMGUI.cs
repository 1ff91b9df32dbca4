// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle), written from
// the game's debug menu calls. Nothing is drawn: each OnGUI pass records the labels, buttons and
// toggles it lays out, and a click the host queued by its text reaches that button or toggle in
// the next pass; sliders give back the value passed in.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>How a GUI element looks: the sizes the code sets.</summary>
	public class GUIStyle
	{
		public string name { get; set; } = "";
		public int fontSize { get; set; }
		public float fixedHeight { get; set; }
		public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
	}

	/// <summary>The styles of the GUI elements.</summary>
	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
		public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
		public GUIStyle horizontalSlider { get; set; } = new GUIStyle { name = "horizontalslider" };
		public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle { name = "horizontalsliderthumb" };
	}

	/// <summary>An option for a layout element's size.</summary>
	public sealed class GUILayoutOption { }

	/// <summary>The immediate-mode GUI's global state.</summary>
	public static class GUI
	{
		static GUISkin s_Skin;
		public static GUISkin skin
		{
			get { return s_Skin ?? (s_Skin = ScriptableObject.CreateInstance<GUISkin>()); }
			set { s_Skin = value; }
		}
	}

	/// <summary>Automatically laid-out immediate-mode GUI elements: recorded per pass, clicked by their text.</summary>
	public static class GUILayout
	{
		static List<string> s_Drawing = new List<string>();
		static string s_Click;

		/// <summary>What the last OnGUI pass laid out: "Label", "[Button]", "[Toggle [ON]]".</summary>
		internal static IReadOnlyList<string> Shown { get; private set; } = new List<string>();

		/// <summary>Queues a click on the button or toggle with this text (a toggle's " [ON]"/" [OFF]" may be left out).</summary>
		internal static void Click(string text) { s_Click = text; }

		internal static void BeginPass() { s_Drawing = new List<string>(); }
		internal static void EndPass() { Shown = s_Drawing; s_Click = null; }

		static bool Clicked(string text)
		{
			s_Drawing.Add("[" + text + "]");
			if (s_Click == null || (text != s_Click && !text.StartsWith(s_Click + " [", System.StringComparison.Ordinal))) return false;
			s_Click = null;
			return true;
		}

		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void Label(string text, params GUILayoutOption[] options) { s_Drawing.Add(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return Clicked(text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return Clicked(text) ? !value : value; }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return Clicked(text) ? !value : value; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
	}
}
