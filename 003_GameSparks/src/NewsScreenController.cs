/*
 * Owns the news area under m_ItemListRoot and swaps its contents between two views: the list,
 * which is a footer plus one row per NewsManager item, and a single detail view. Each switch first
 * destroys the current children. The rows and the detail view call back into ShowItemDetails and
 * ShowNewsItems to move between the views. Enabling the object always starts on the list.
 */
using UnityEngine;

public class NewsScreenController : MonoBehaviour
{
    // Permantant Objects, shared between re-creations
    [Tooltip("Item to use for news entries")]
    public NewsListItemComponent m_ItemPrefab;
    [Tooltip("Item which'll always be added to the bottom of the news")]
    public GameObject m_FooterPrefab;
    [Tooltip("When we show news details, we switch to one of these instead of the list")]
    public NewsDetailsComponent m_DetailsPrefab;
    [Tooltip("News items will be added to the parent")]
    public Transform m_ItemListRoot;

    public void OnEnable()
    {
        Refresh();
	}

    private void Refresh()
    {
        ShowNewsItems();   
    }

    public void ShowItemDetails(NewsItemData item)
    {
        ClearChildren();

        NewsDetailsComponent instance = Instantiate(m_DetailsPrefab, m_ItemListRoot);
        instance.Init(this, item);
    }

    public void ShowNewsItems()
    {
        ClearChildren();

        if (m_FooterPrefab != null)
        {
            // The footer is instantiated before the rows, so it is the first child under the root.
            Instantiate(m_FooterPrefab, m_ItemListRoot);
        }

        var items = NewsManager.Instance.NewsItems;
		// With no items loaded, only the footer is shown.
		if (items != null)
		{
			foreach (var newsItem in items)
			{
				var instance = Instantiate(m_ItemPrefab, m_ItemListRoot);
				instance.Init(this, newsItem);
			}
		}
    }

    private void ClearChildren()
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop,
        // and children created right after this call survive.
        for (int i = 0; i < m_ItemListRoot.childCount; i++)
        {
            Destroy(m_ItemListRoot.GetChild(i).gameObject);
        }
    }
}
