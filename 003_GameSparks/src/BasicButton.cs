/*
 * Configures a prefab button from inspector settings. ApplyConfig runs on Awake and whenever Text
 * is set; it stretches the content rect over the button, sizes the button from m_Size, and copies
 * the background sprite, text colour, label, notification badge and click event onto the
 * sub-elements in m_SubElements. Each step skips a missing sub-element, and most write only when
 * the value differs. Clicks run the assigned event plus OnClicked, which can lock the button after
 * one use and plays the click sound.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class BasicButton : MonoBehaviour 
{
	public enum ButtonSize
	{
		Rect_333x64,
		Rect_340x170,
		Rect_200x100,
		Rect_60x60,
		Rect_54x54,
		CustomSize,
		ImageSize,
		Rect_385x184,
	}

	#region SubElements
	[Serializable]
	public struct SubElements
	{
		public RectTransform m_Content;
		public TextMeshProUGUI m_Text;
		public Image m_BackgroundImage;
		public ColourSetter m_TextColourSetter;
		public GameObject m_NotificationComponent;
		public TextMeshProUGUI m_NotificationText;
		public Button m_Button;
	};
	#endregion

	#region Public Members

	public ButtonSize m_Size;
	public string m_Text;
	public Sprite m_BackgroundImage;
	public PredefinedColour m_TextColour;

	public int NotificationCount
	{
		get { return m_NotificationCount; }
		// Updates the badge directly without a full ApplyConfig. The badge shows only for counts
		// above zero, so 0 or a negative count hides it.
		set
		{
			m_NotificationCount = value;

			if (m_SubElements.m_NotificationComponent != null)
			{
				m_SubElements.m_NotificationComponent.SetActive(m_NotificationCount > 0);
			}

			if (m_SubElements.m_NotificationText != null)
			{
				m_SubElements.m_NotificationText.text = m_NotificationCount.ToString();
			}
		}
	}

	public int m_NotificationCount;
	public ISound m_ClickedSound;
	public Button.ButtonClickedEvent m_OnClicked;
	public bool m_UseOnce;
	#endregion

	#region Properties

	public string Text
	{
		get
		{
			return m_Text;
		}

		set
		{
			m_Text = value;
			ApplyConfig();
		}
	}
	#endregion

	#region Private Stuff

	private void Awake()
	{
		ApplyConfig();
	}
	
	public void EnableInput()
	{
		if (m_SubElements.m_Button != null) m_SubElements.m_Button.enabled = true;
	}

	public void DisableInput()
	{
		if (m_SubElements.m_Button != null) m_SubElements.m_Button.enabled = false;
	}

	//---------------------------------------------------------------------------
	void OnEnable()
	{
		EnableInput();
	}

	//---------------------------------------------------------------------------
	private void ApplyConfig()
	{
		if (m_SubElements.m_Content != null)
		{
			// The content rect fills the button exactly: anchors at both corners, zero offsets and
			// unit scale.
			RectTransform rectTransform = m_SubElements.m_Content;

			rectTransform.anchorMin = Vector2.zero;
			rectTransform.anchorMax = Vector2.one;

			rectTransform.offsetMin = Vector2.zero;
			rectTransform.offsetMax = Vector2.zero;
			rectTransform.localScale = Vector3.one;   

			//try and set the size
			RectTransform parentRectTransform = GetComponent<RectTransform>();

			// Starts from the current size, so CustomSize, and ImageSize without a sprite, keep
			// the button's existing size. For Rect_333x64 this becomes 333 by 64.
			float width = parentRectTransform.rect.width;
			float height = parentRectTransform.rect.height;

			//set the size of ourselves
			switch (m_Size)
			{
				case ButtonSize.Rect_385x184:
					width = 385;
					height = 184;
					break;
				case ButtonSize.Rect_333x64:
					width = 333;
					height = 64;
					break;
				case ButtonSize.Rect_340x170:
					width = 340;
					height = 170;
					break;
				case ButtonSize.Rect_200x100:
					width = 200;
					height = 100;
					break;
				case ButtonSize.Rect_54x54:
					width = 54;
					height = 54;
					break;
				case ButtonSize.Rect_60x60:
					width = 60;
					height = 60;
					break;
				case ButtonSize.ImageSize:
					if (m_BackgroundImage)
					{
						width = m_BackgroundImage.rect.width;
						height = m_BackgroundImage.rect.height;
					}
					break;
				case ButtonSize.CustomSize:
					break;
			}

			Vector2 newSize = new Vector2(width, height);
			if (parentRectTransform.sizeDelta != newSize)
			{
				parentRectTransform.sizeDelta = new Vector2(width, height);
			}
		}

		if (m_SubElements.m_BackgroundImage != null && m_SubElements.m_BackgroundImage.sprite != m_BackgroundImage)
		{
			m_SubElements.m_BackgroundImage.sprite = m_BackgroundImage;
		}

		if (m_SubElements.m_TextColourSetter != null)
		{
			if (m_SubElements.m_TextColourSetter.Colour.m_ColourName != m_TextColour.m_ColourName)
			{
				m_SubElements.m_TextColourSetter.Colour = m_TextColour;
			}
		}

		if (m_SubElements.m_Text != null)
		{
			// An empty label hides the text object; the label string is still copied across below.
			bool hasText = (m_Text != string.Empty);

			if (m_SubElements.m_Text.gameObject.activeSelf != hasText)
			{
				m_SubElements.m_Text.gameObject.SetActive(hasText);
			}

			if (m_SubElements.m_Text.text != m_Text)
			{
				m_SubElements.m_Text.text = m_Text;
			}
		}

		if (m_SubElements.m_NotificationComponent != null)
		{
			bool showNotification = m_NotificationCount > 0;
			if (m_SubElements.m_NotificationComponent.activeSelf != showNotification)
			{
				m_SubElements.m_NotificationComponent.SetActive(showNotification);
			}
		}

		if (m_SubElements.m_NotificationText != null && m_SubElements.m_NotificationText.text != m_NotificationCount.ToString())
		{
			m_SubElements.m_NotificationText.text = m_NotificationCount.ToString();
		}

		//set up the callback
		if (m_SubElements.m_Button != null)
		{
			// The Button's click event object is replaced by m_OnClicked itself, so whatever
			// listeners m_OnClicked holds are what a click invokes.
			if (m_SubElements.m_Button.onClick != m_OnClicked)
			{
				m_SubElements.m_Button.onClick = m_OnClicked;
			}

			// Removing before adding keeps OnClicked registered only once, even though ApplyConfig
			// runs on Awake and on every Text change.
			m_SubElements.m_Button.onClick.RemoveListener(OnClicked);
			m_SubElements.m_Button.onClick.AddListener(OnClicked);
		}
	}

	private void OnClicked()
	{
		// With m_UseOnce, the Button component is disabled after the first click; OnEnable turns
		// input back on when the object is enabled again.
		if (m_UseOnce)
		{
			DisableInput();
		}

		if (m_ClickedSound != null)
		{
			m_ClickedSound.Play(AudioManager.Instance, Vector3.zero);
		}
	}

	public void OnValidate()
	{

	}
	#endregion

	public SubElements m_SubElements;
}
