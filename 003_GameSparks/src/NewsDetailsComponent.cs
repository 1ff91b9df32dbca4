/*
 * Fills a news detail view from one NewsItemData. The texts are set at once and the header image
 * when its file path is delivered. The back button returns the owning screen to its list, and the
 * action button is shown only when the item has a details URL.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NewsDetailsComponent : MonoBehaviour
{
    public TextMeshProUGUI m_CategoryText;
    public TextMeshProUGUI m_BodyText;
    public TextMeshProUGUI m_AgeText;

    public Image m_HeaderImage;

    public BasicButton m_BackButton;
    public BasicButton m_ActionButton;

    public void Init(NewsScreenController newsScreen, NewsItemData message)
    {
        m_BodyText.text = message.GetBody();
        m_CategoryText.text = message.GetCategory();
        m_AgeText.text = message.GetAgeText();


        // The path arrives through a callback, possibly after this view was cleared. Unity's null
        // check on m_HeaderImage is also true once the Image is destroyed, so a late path is then
        // ignored.
        message.GetHeaderImageFilePath(delegate(string filePath)
        {
            if (m_HeaderImage != null)
            {
                m_HeaderImage.sprite = NewsManager.LoadSprite(filePath);
            }
        });

        m_BackButton.m_OnClicked.AddListener(delegate
        {
            newsScreen.ShowNewsItems();
        });

        // Without a label, the button keeps the text it had in the prefab.
        if (!String.IsNullOrEmpty(message.m_DetailsButtonLabel))
        {
            m_ActionButton.Text = message.m_DetailsButtonLabel;
        }

        if (!String.IsNullOrEmpty(message.m_DetailsButtonUrl))
        {
            m_ActionButton.gameObject.SetActive(true);
            m_ActionButton.m_OnClicked.AddListener(delegate
            {
                Application.OpenURL(message.m_DetailsButtonUrl);
            });
        }
        else
        {
            m_ActionButton.gameObject.SetActive(false);
        }
    }
}
