// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle), written from
// the game's debug menu calls. Nothing is drawn and nothing is clicked: buttons answer false,
// toggles and sliders give back the value passed in.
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

	/// <summary>Automatically laid-out immediate-mode GUI elements (nothing is drawn or clicked).</summary>
	public static class GUILayout
	{
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return value; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
	}
}
