/*
 * Holds news items fetched through Backend and counts how many the local user has not read.
 * Backend raises OnNewsDataUpdated with parsed NewsItemData, which NewsManager filters down to
 * published items inside their time window and sorts newest first into a static list.
 * OnNewsStateUpdated then matches per-item read flags by id against that list, sets IsRead and
 * raises UnreadNewsCountChanged, so the item list has to arrive before a state update.
 * NewsItemData also formats age text and fetches icon and header images by short code into the
 * temporary cache, reusing a cached file when one exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class NewsStateData
{
    public int m_Id;
    public bool m_HasRead;
    public bool m_HasLiked;

    public NewsStateData() { }

    public void LoadFromGameSparks(int id, GSData data)
    {
        m_Id = id;
        // A missing flag defaults to 0, so an entry without it counts as unread and unliked; any
        // nonzero value reads as true.
        m_HasRead = (data.GetInt("hasRead") ?? 0) != 0;
        m_HasLiked = (data.GetInt("hasLiked") ?? 0) != 0;
    }
}

public class NewsItemData
{
    public int m_Id;
    public string m_StartTime;
    public string m_EndTime;
    public string m_IconFileName;
    public string m_HeaderImageFileName;
    public string m_IconShortCode;
    public string m_HeaderImageShortCode;
    public string m_Subject;
    public string m_Body;
    public string m_Category;
    public string m_MoreURL;
    public string m_DetailsButtonLabel;
    public string m_DetailsButtonUrl;
    /// <summary>
    /// Items stay drafts until LoadFromGameSparks reads the flag, and drafts are shown only to
    /// developers.
    /// </summary>
    public bool m_Draft = true;
    /// <summary>
    /// Set by NewsManager from the state entry with the same id; false when no entry matches.
    /// </summary>
    public bool IsRead
    {
        get; set;
    }

    public string GetIdentifier()
        => m_Id.ToString();
    public string GetTitle()
        => m_Subject;
    public string GetBody()
        => m_Body;
    public string GetCategory()
        => m_Category;

    /// <summary>
    /// Returns empty text when the start time doesn't parse. Days are whole days from local now,
    /// truncated: 1.9 days gives 1 and "Yesterday", 15 days gives a date such as "3rd of March",
    /// and a start in the future gives zero or fewer days and "Today".
    /// </summary>
    public string GetAgeText()
    {
        bool convertOk = DateTime.TryParse(m_StartTime, out DateTime startTime);
        if (convertOk == false)
        {
            return string.Empty;
        }

        TimeSpan diff = DateTime.Now - startTime;
        int daysAgo = (int)diff.TotalDays;

        if (daysAgo > 14)
        {
            return string.Format("{0} of {1}", AddOrdinal(startTime.Day), MonthAsString(startTime.Month));
        }
        else if (daysAgo <= 0)
        {
            return "Today";
        }
        else if (daysAgo == 1)
        {
            return "Yesterday";
        }
        else
        {
            return string.Format("{0} days ago", daysAgo);
        }
    }

    /// <summary>
    /// Day number with its English suffix: the mod-100 check sends 11, 12 and 13 to "th", then the
    /// last digit decides, e.g. 22 gives "22nd", 23 gives "23rd" and 24 gives "24th". Zero and
    /// negatives get no suffix.
    /// </summary>
    private static string AddOrdinal(int num)
    {
        if (num <= 0)
        {
            return num.ToString();
        }

        switch (num % 100)
        {
            case 11:
            case 12:
            case 13:
                return num + "th";
        }

        switch (num % 10)
        {
            case 1:
                return num + "st";

            case 2:
                return num + "nd";

            case 3:
                return num + "rd";

            default:
                return num + "th";
        }
    }

    private static string MonthAsString(int month)
    {
        string[] m = { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
        // month is 1-based as in DateTime.Month, so January (1) is index 0.
        return m[month - 1];
    }

    /// <summary>
    /// Calls gotFileName with the local path only on success; on a failed download or a missing
    /// short code it is never called.
    /// </summary>
    public void GetIconImageFilePath(Action<string> gotFileName)
    {
        if (gotFileName == null)
        {
            return;
        }

        DownloadImage(m_IconShortCode, (filename, success) =>
        {
            if (success)
            {
                gotFileName(filename);
            }
        });
    }

    public void GetHeaderImageFilePath(Action<string> gotFileName)
    {
        if (gotFileName == null)
        {
            return;
        }

        DownloadImage(m_HeaderImageShortCode, (filename, success) =>
        {
            if (success)
            {
                gotFileName(filename);
            }
        });
    }

    /// <summary>
    /// Resolution order: no short code reports failure at once; a file already under
    /// temporaryCachePath named by the short code is reported as success without any network call;
    /// otherwise Backend turns the short code into a URL and FileDownloader saves it to that path.
    /// </summary>
    private void DownloadImage(string imageShortCode, Action<string, bool> onComplete)
    {
        if (imageShortCode == null)
        {
            if (onComplete != null)
            {
                onComplete(string.Empty, false);
            }
            return;
        }

        string downloadFileName = GetFilenameForShortCode(imageShortCode);

        if (File.Exists(downloadFileName))
        {
            if (onComplete != null)
            {
                onComplete(downloadFileName, true);
            }
            return;
        }

        Backend.Instance.GetDownloadableRequest(imageShortCode, (url =>
        {
            // With no URL from Backend, onComplete is never called.
            if (url == null)
            {
                return;
            }

            FileDownloader.Instance.DownloadFile(url, downloadFileName, (filename, success) =>
            {
                if (onComplete != null)
                {
                    // Reports the cache path this method chose, not the downloader's filename
                    // argument.
                    onComplete(downloadFileName, success);
                }
            });
        }));
    }

    private string GetFilenameForShortCode(string shortCode)
    {
        return Path.Combine(Application.temporaryCachePath, shortCode);
    }

    public void LoadFromGameSparks(GSData data)
    {
        // A missing id becomes 0 and a missing draft flag keeps the item a draft.
        m_Id = data.GetInt("id") ?? 0;

        m_Draft = data.GetBoolean("draft") ?? true;

        // Text fields arrive URL-escaped and are unescaped here; the image short codes, start and
        // end times and button label are kept as sent.
        m_Subject = WWW.UnEscapeURL(data.GetString("subject"));
        m_Body = WWW.UnEscapeURL(data.GetString("body"));
        m_Category = WWW.UnEscapeURL(data.GetString("category"));

        m_StartTime = data.GetString("start");
        m_EndTime = data.GetString("end");

        m_IconFileName = string.Empty;
        m_HeaderImageFileName = string.Empty;
        m_IconShortCode = data.GetString("icon");
        m_HeaderImageShortCode = data.GetString("header");
        m_MoreURL = WWW.UnEscapeURL(data.GetString("more_url"));

        m_DetailsButtonLabel = data.GetString("button_label");
        m_DetailsButtonUrl = WWW.UnEscapeURL(data.GetString("button_url"));
    }
}

public class NewsManager : MonoBehaviour
{
    public static NewsManager Instance
    {
        get { return s_Instance.GetSingletonInstance(); }
    }

    /// <summary>
    /// Raised with the new unread total each time read state is applied.
    /// </summary>
    public System.Action<int> UnreadNewsCountChanged;

    public List<NewsItemData> NewsItems
    {
        get { return s_NewsItems; }
    }

    public static int UnreadNewsCount
    {
        get => s_UnreadNewsCount;
    }

    /// <summary>
    /// The instance, item list and unread count are static, so every NewsManager shares them and
    /// they outlive any one component.
    /// </summary>
    static MonoBehaviourSingleton<NewsManager> s_Instance = new MonoBehaviourSingleton<NewsManager>();

    static List<NewsItemData> s_NewsItems;
    static int s_UnreadNewsCount = 0;

    /// <summary>
    /// Asks Backend for news and runs onComplete, if given, from Backend's callback; the list
    /// itself is replaced in OnNewsItemsUpdated when Backend raises OnNewsDataUpdated.
    /// </summary>
    public void Refresh(System.Action onComplete = null)
    {
        Backend.Instance.GetNews(() =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy so a destroyed manager no longer receives
        // Backend events.
        Backend.OnNewsDataUpdated += OnNewsItemsUpdated;
        Backend.OnNewsStateUpdated += OnNewsStateUpdated;
    }

    private void OnDestroy()
    {
        Backend.OnNewsDataUpdated -= OnNewsItemsUpdated;
        Backend.OnNewsStateUpdated -= OnNewsStateUpdated;
    }

    private void OnNewsItemsUpdated(List<NewsItemData> newsItems)
    {
        // Replaces the whole list, so items that left the feed or their time window drop out.
        s_NewsItems = FilterItemList(newsItems);
        SortItemList(ref s_NewsItems);
    }

    private void OnNewsStateUpdated(List<NewsStateData> newsStateItems)
    {
        // Uses the last filtered list, so read flags and the count cover only items being shown.
        UpdateNotificationCounts(s_NewsItems, newsStateItems);
    }

    private List<NewsItemData> FilterItemList(List<NewsItemData> source)
    {
        List<NewsItemData> filtered = new List<NewsItemData>();
        foreach (var newsItem in source)
        {
            if (ShouldShowItem(newsItem) == false)
            {
                continue;
            }
            filtered.Add(newsItem);
        }
        return filtered;
    }

    /// <summary>
    /// Comparator kept in a static field and built on the first sort.
    /// </summary>
    static Comparison<NewsItemData> s_NewestFirst;

    private void SortItemList(ref List<NewsItemData> list)
    {
        if (s_NewestFirst == null)
        {
            // Compares b against a, so later start times come first: an item starting on the 5th
            // sorts before one starting on the 2nd. If either start time fails to parse, the pair
            // counts as equal.
            s_NewestFirst = (a, b) =>
            {
                bool convertOk = DateTime.TryParse(a.m_StartTime, out DateTime time);
                if (convertOk == false)
                    return 0;
                convertOk = DateTime.TryParse(b.m_StartTime, out DateTime otherTime);
                if (convertOk == false)
                    return 0;
                return otherTime.CompareTo(time);
            };
        }

        list.Sort(s_NewestFirst);
    }

    /// <summary>
    /// Developers (IsDebug) also get drafts and items whose times fail to parse; everyone else gets
    /// only published items whose start and end both parse and whose window contains local now,
    /// inclusive at both ends.
    /// </summary>
    private bool ShouldShowItem(NewsItemData news)
    {
        bool debug = IsDebug();
        if (news.m_Draft && debug == false)
        {
            return false;
        }

        bool convertOk = DateTime.TryParse(news.m_StartTime, out DateTime startTime);
        if (convertOk == false && debug == false)
        {
            return false;
        }
        // A failed parse leaves the DateTime at its default, DateTime.MinValue, so even in debug
        // an unparseable end hides the item, while an unparseable start lets it through if the end
        // is valid.
        convertOk = DateTime.TryParse(news.m_EndTime, out DateTime endTime);
        if (convertOk == false && debug == false)
        {
            return false;
        }

        DateTime now = DateTime.Now;
        return now >= startTime && now <= endTime;
    }

    /// <summary>
    /// For each shown item, the first state entry with the same id sets IsRead; items with no entry
    /// count as unread. E.g. three items with a state entry only for one read item give a count of
    /// 2.
    /// </summary>
    private void UpdateNotificationCounts(List<NewsItemData> newsItems, List<NewsStateData> newsStates)
    {
        int unreadCount = 0;

        foreach (var item in newsItems)
        {
            bool isRead = false;
            foreach (var stateEntry in newsStates)
            {
                if (stateEntry.m_Id == item.m_Id)
                {
                    isRead = stateEntry.m_HasRead;
                    break;
                }
            }

            item.IsRead = isRead;
            if (!isRead)
            {
                ++unreadCount;
            }
        }

        s_UnreadNewsCount = unreadCount;
        UnreadNewsCountChanged(s_UnreadNewsCount);
    }

    private bool IsDebug()
    {
        return BrickWarsUser.GetLocalUser().IsDeveloper;
    }

    /// <summary>
    /// Returns null when the file is missing; LoadImage replaces the 2x2 texture's size and pixels
    /// with those of the decoded file.
    /// </summary>
    private static Texture2D LoadDiskImage(string filePath)
    {
        if (File.Exists(filePath))
        {
            Texture2D texture = null;
            byte[] fileData = File.ReadAllBytes(filePath);
            texture = new Texture2D(2, 2);
            texture.LoadImage(fileData);
            return texture;
        }
        return null;
    }

    /// <summary>
    /// Null when the path is null or the file doesn't exist; the sprite spans the whole texture
    /// with its pivot at the bottom-left corner.
    /// </summary>
    public static Sprite LoadSprite(string filePath)
    {
        if (filePath == null)
        {
            return null;
        }
        Texture2D tex = LoadDiskImage(filePath);
        if (tex == null)
        {
            return null;
        }
        return Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), Vector2.zero);
    }
}
