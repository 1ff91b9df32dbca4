// Stand-in for TextMesh Pro (namespace TMPro: TMP_Text, TextMeshProUGUI, TextMeshPro,
// TMP_InputField), written from the game's calls. Nothing is drawn: the text and its settings are
// held, and textInfo counts the characters the text would show (rich-text tags left out).
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>Facts about the laid-out text: how many characters it shows.</summary>
	public class TMP_TextInfo
	{
		public int characterCount;
	}

	/// <summary>Base of the TextMesh Pro texts: the text, its colour and size, how much of it is revealed.</summary>
	public abstract class TMP_Text : MaskableGraphic
	{
		// The tags TextMesh Pro understands; others are shown as written.
		static readonly Regex s_Tag = new Regex(
			@"<(/?(b|i|u|s|sub|sup|mark|color|size|font|material|align|alpha|cspace|mspace|indent|line-height|line-indent|link|lowercase|uppercase|smallcaps|allcaps|margin|nobr|noparse|page|pos|rotate|space|style|voffset|width|gradient)(=[^<>]*)?|#[0-9a-fA-F]{3,8})>",
			RegexOptions.IgnoreCase | RegexOptions.Compiled);
		static readonly Regex s_Sprite = new Regex(@"<sprite[= ][^<>]*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		static readonly Regex s_LineBreak = new Regex(@"<br>", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		[SerializeField] string m_Text = "";
		readonly TMP_TextInfo m_TextInfo = new TMP_TextInfo();

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; SetVerticesDirty(); }
		}
		public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }
		public float fontSize { get; set; } = 36f;
		public bool richText { get; set; } = true;
		public int maxVisibleCharacters { get; set; } = 99999;

		/// <summary>The text as laid out now (nothing waits for a mesh update here).</summary>
		public TMP_TextInfo textInfo { get { ForceMeshUpdate(); return m_TextInfo; } }

		public void SetText(string sourceText) { text = sourceText; }

		/// <summary>Counts the characters the text shows: tags are left out, a sprite tag counts as one character, br as a line break.</summary>
		public void ForceMeshUpdate()
		{
			string s = m_Text;
			if (richText)
			{
				s = s_Sprite.Replace(s, "\u25A1");
				s = s_LineBreak.Replace(s, "\n");
				s = s_Tag.Replace(s, "");
			}
			m_TextInfo.characterCount = s.Length;
		}
	}

	/// <summary>TextMesh Pro text on a UI canvas.</summary>
	public class TextMeshProUGUI : TMP_Text { }

	/// <summary>TextMesh Pro text in the 3D world.</summary>
	public class TextMeshPro : TMP_Text { }

	/// <summary>A text entry field.</summary>
	public class TMP_InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = "";

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public int characterLimit { get; set; }

		/// <summary>The entered text; setting it raises onValueChanged when it changed.</summary>
		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (v == m_Text) return;
				m_Text = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
