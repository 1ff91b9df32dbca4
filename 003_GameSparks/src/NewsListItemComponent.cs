/*
 * Fills one row of the news list from a NewsItemData and wires its button. A click marks the
 * message read on the backend and hides the unread marker. It then either opens the item's
 * external URL or asks the NewsScreenController to show the detail view.
 */
using System;
using BrickWars.Analytics;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NewsListItemComponent : MonoBehaviour
{
    public TextMeshProUGUI m_CategoryText;
    public TextMeshProUGUI m_TitleText;
    public TextMeshProUGUI m_AgeText;

    public Image m_IconImage;
    public BasicButton m_ActionButton;
    public GameObject m_NewIndicatorObject;

    /// <summary>
    /// Stored so the click handler sends the id recorded at Init.
    /// </summary>
    private int m_MessageId;

    public void Init(NewsScreenController controller, NewsItemData message)
    {
        m_MessageId = message.m_Id;

        m_TitleText.text = message.GetTitle();
        m_CategoryText.text = message.GetCategory();
        m_AgeText.text = message.GetAgeText();

        message.GetIconImageFilePath(delegate(string filePath)
        {
            if (m_IconImage != null)
            {
                m_IconImage.sprite = NewsManager.LoadSprite(filePath);
            }
        });

        if (m_NewIndicatorObject != null)
        {
            m_NewIndicatorObject.SetActive(!message.IsRead);
        }
        
        // Computed once at Init and captured by the listener, so the button label and the click
        // behaviour always agree.
        var hasMoreUrl = !String.IsNullOrEmpty(message.m_MoreURL);
        if (hasMoreUrl)
        {
            m_ActionButton.Text = "Open";
        }
        else
        {
            m_ActionButton.Text = "Read More";
        }

        // Clearing first means a second Init on the same row replaces the click handler instead of
        // adding another one.
        m_ActionButton.m_OnClicked.RemoveAllListeners();
        m_ActionButton.m_OnClicked.AddListener(delegate
        {
            Backend.Instance.UpdateNewsState(m_MessageId, true, false);
            if (m_NewIndicatorObject != null)
            {
                m_NewIndicatorObject.SetActive(false);
            }


            if (hasMoreUrl)
            {
                Application.OpenURL(message.m_MoreURL);

            }
            else
            {
                controller.ShowItemDetails(message);
            }
        });
    }
}
