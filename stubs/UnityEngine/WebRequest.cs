// Stand-in for the engine's web requests (UnityWebRequest, WWW): handed on to HttpClient, file://
// read from disk; and for PlayerConnection, the editor link no editor ever joins here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.Events;

namespace UnityEngine.Networking
{
	/// <summary>Sends the request body.</summary>
	public class UploadHandler : IDisposable
	{
		internal byte[] m_Data;
		public byte[] data { get { return m_Data; } }
		public string contentType { get; set; }
		public void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { m_Data = data; }
	}

	/// <summary>Receives the response body.</summary>
	public class DownloadHandler : IDisposable
	{
		internal byte[] m_Data;
		public byte[] data { get { return m_Data; } }
		public string text { get { return m_Data == null ? null : System.Text.Encoding.UTF8.GetString(m_Data); } }
		public bool isDone { get; internal set; }
		public void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler { }

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	/// <summary>An HTTP request sent through HttpClient; completion is polled by the player loop.</summary>
	public class UnityWebRequest : IDisposable
	{
		/// <summary>
		/// The shared client cuts every request off after 60 seconds, even when timeout is 0. Unity
		/// treats a timeout of 0 as no limit.
		/// </summary>
		internal static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		Task m_Task;

		public UnityWebRequest() { }
		public UnityWebRequest(string url) { this.url = url; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
		public static UnityWebRequest Post(string uri, string postData)
		{
			var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(postData ?? "")));
			r.uploadHandler.contentType = "application/x-www-form-urlencoded";
			return r;
		}

		public string url { get; set; }
		public string method { get; set; } = kHttpVerbGET;
		public UploadHandler uploadHandler { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public int timeout { get; set; }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return m_Task != null && m_Task.IsCompleted; } }
		public bool isNetworkError { get; private set; }

		public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

		public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			m_Task = Run();
			var op = new UnityWebRequestAsyncOperation { webRequest = this };
			op.m_IsDone = () => isDone;
			return op;
		}

		async Task Run()
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string path = Uri.UnescapeDataString(url.Substring("file://".Length));
					byte[] bytes = await File.ReadAllBytesAsync(path);
					if (downloadHandler != null) downloadHandler.m_Data = bytes;
					responseCode = 0;
					return;
				}
				var message = new HttpRequestMessage(new HttpMethod(method), url);
				if (uploadHandler != null)
				{
					message.Content = new ByteArrayContent(uploadHandler.m_Data ?? new byte[0]);
					if (uploadHandler.contentType != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
				}
				foreach (var h in m_Headers)
				{
					if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null) message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				using (var cts = new System.Threading.CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : System.Threading.Timeout.InfiniteTimeSpan))
				using (var response = await s_Client.SendAsync(message, cts.Token))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync();
					if (downloadHandler != null) downloadHandler.m_Data = body;
					responseCode = (long)response.StatusCode;
					if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				isNetworkError = true;
				responseCode = 0;
				error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
			}
			finally
			{
				if (downloadHandler != null) downloadHandler.isDone = true;
			}
		}

		public void Dispose() { }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s ?? ""); }
	}
}

namespace UnityEngine
{
	/// <summary>The older download API: starts on construction, yieldable while it runs.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly Networking.UnityWebRequest m_Request;

		public WWW(string url)
		{
			m_Request = new Networking.UnityWebRequest(url, "GET", new Networking.DownloadHandlerBuffer(), null);
			m_Request.SendWebRequest();
		}
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Request = new Networking.UnityWebRequest(url, "POST", new Networking.DownloadHandlerBuffer(), new Networking.UploadHandlerRaw(postData));
			if (headers != null) foreach (var h in headers) m_Request.SetRequestHeader(h.Key, h.Value);
			m_Request.SendWebRequest();
		}

		public string url { get { return m_Request.url; } }
		public bool isDone { get { return m_Request.isDone; } }
		public override bool keepWaiting { get { return !isDone; } }
		/// <summary>
		/// Progress jumps from 0 to 1 here, whereas Unity's WWW reports fractional progress while a
		/// download runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public byte[] bytes { get { return isDone ? m_Request.downloadHandler.data ?? new byte[0] : new byte[0]; } }
		public string text { get { return isDone ? m_Request.downloadHandler.text ?? "" : ""; } }
		public string error { get { return !isDone ? null : m_Request.error; } }
		public void Dispose() { }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s ?? ""); }
	}
}

namespace UnityEngine.Networking.PlayerConnection
{
	/// <summary>A message from the editor.</summary>
	public class MessageEventArgs
	{
		public int playerId;
		public byte[] data;
	}

	/// <summary>The player's link to an attached editor. No editor attaches on this host, so it is never connected and sends nothing.</summary>
	public class PlayerConnection
	{
		public static PlayerConnection instance { get; } = new PlayerConnection();
		public bool isConnected { get { return false; } }
		public void RegisterConnection(UnityAction<int> callback) { }
		public void RegisterDisconnection(UnityAction<int> callback) { }
		public void Register(Guid messageId, UnityAction<MessageEventArgs> callback) { }
		public void Send(Guid messageId, byte[] data) { }
	}
}
