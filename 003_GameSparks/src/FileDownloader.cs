/*
 * Downloads a URL to a local file in a coroutine run by a scene object whose Awake registers it as
 * the shared instance. The public DownloadFile starts that coroutine and can attach a one-shot
 * completion handler. When any download finishes, the shared delegate is raised with that filename
 * and a success flag, and each handler checks whether the file is its own.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class FileDownloader : MonoBehaviour
{
    public delegate void OnDownloadComplete(string filename, bool success);
    private OnDownloadComplete m_OnDownloadComplete;
    private static FileDownloader s_Instance;

    public FileDownloader()
    {
    }

    public static FileDownloader Instance
    {
        get
        {
            return s_Instance;
        }
    }

    public void DownloadFile(string url, string filename, OnDownloadComplete onComplete = null)
    {
        if (onComplete != null)
        {
            // Each handler only answers for its own file and removes itself once it has run.
            OnDownloadComplete handler = null;
            handler = (name, success) =>
            {
                if (name != filename)
                {
                    return;
                }
                m_OnDownloadComplete -= handler;
                onComplete(name, success);
            };
            m_OnDownloadComplete += handler;
        }
        StartCoroutine(DownloadFile(url, filename));
    }

    public IEnumerator DownloadFile(string url, string filename)
    {
        ConnectionLog.Msg("Begin download: " + url, false);

        WWW request = new WWW(url);
        yield return request;
        while (!request.isDone);

        // An empty or null error counts as success. On failure nothing is written and the backend
        // error is raised, but listeners are still told, with success false.
        bool success = string.IsNullOrEmpty(request.error);
        if (!success)
        {
            ConnectionLog.Msg(string.Format("Failed to download {0} to {1} ({2})",
                url, filename, request.error), false);
            Backend.Instance.OnError(null, "downloadFailed");
        }
        else
        {
            File.WriteAllBytes(filename, request.bytes);
        }

        ConnectionLog.Msg("Download complete. error: '" + request.error + "'", false);
        if (m_OnDownloadComplete != null)
        {
            m_OnDownloadComplete(filename, success);
        }
    }

    private void Awake()
    {
        // Instance stays null until this Awake runs, so the component must be in the scene before
        // callers use it.
        s_Instance = this;
    }
}
