// Stand-in for the GameSparks SDK client: the transport to the backend stand-in
// (stubs/GameSparksServer). Own code; the wire protocol below is this stand-in's own.
//
// WIRE PROTOCOL (the backend stand-in must speak it)
//
// Address: ws://HOST:PORT/gs, HOST from the environment variable GAMESPARKS_HOST (default
// 127.0.0.1), PORT from GAMESPARKS_PORT (default 5190). One WebSocket per client; every frame is
// one UTF-8 JSON object in one text message.
//
// 1. Handshake. Right after connecting the client sends
//        {"@class":".AuthenticatedConnectRequest","authToken":"<token>"|null,"apiKey":"<key>"|null}
//    (authToken is the one kept from the last authentication, PlayerPrefs key
//    "gamesparks.authtoken"; apiKey is GameSparksSettings.ApiKey, informational only). The
//    server answers
//        {"@class":".AuthenticatedConnectResponse","authToken":"<token>"|null,"userId":"<id>"|null}
//    GS.Available becomes true with this answer; GS.Authenticated is true when it carries a
//    userId (the token was valid). A returned authToken replaces the kept one. The client sends
//    no request before this answer; requests made meanwhile wait.
//
// 2. Requests. Each request is its data as built by the request class, with "@class" (".Xxx"
//    + "Request", e.g. ".LogEventRequest" with "eventKey" and the event's attributes) and a
//    string "requestId" unique on this connection:
//        {"@class":".LogEventRequest","eventKey":"PlayerLogin","ClientVersion":"1_0","requestId":"7"}
//
// 3. Responses. The server answers each request exactly once with an object carrying the same
//    "requestId" and the response class, e.g.
//        {"@class":".LogEventResponse","requestId":"7","scriptData":{...}}
//    A failure carries "error": an object (e.g. {"message":"..","code":3}); any "error" key makes
//    HasErrors true. Authentication requests (DeviceAuthenticationRequest,
//    FacebookConnectRequest) are answered with "@class":".AuthenticationResponse" and, on
//    success, "authToken", "userId", "displayName", "newPlayer"; the client keeps the token and
//    user id (PlayerPrefs "gamesparks.authtoken" / "gamesparks.userid") and GS.Authenticated turns
//    true. The game reads "scriptData" from most answers, so the server should always send one.
//
// 4. Messages. The server may push at any time objects with no "requestId" whose "@class" ends in
//    "Message": ".ScriptMessage" with "extCode" (e.g. "ForceRelogin", dispatched to the game's
//    ScriptMessage_ForceRelogin) and "data" {...}; ".MatchFoundMessage" {"matchId",
//    "participants":[{"id","displayName","peerId"}]}; ".MatchNotFoundMessage";
//    ".Challenge{Issued|Accepted|Started|Declined|Withdrawn|Lapsed|Expired|Drawn|Won}Message"
//    {"challenge":{"challengeId","shortCode","challenger":{"id","name"}}}.
//
// Time-outs: a request not answered within its max response time (15000 ms unless
// SetMaxResponseTimeInMillis) fails locally with {"@class":".XxxResponse","requestId":..,
// "error":{"error":"timeout"}}; this includes requests waiting for a connection. Durable requests
// do not time out while no connection is up and are sent again after a reconnect if their answer
// was lost. If the server cannot be reached the client retries every 3 s in the background
// (GS.Reconnect retries at once). All callbacks, messages and availability events run on the
// engine's main thread (UnityEngine.EngineLoop.Post).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GameSparks.Api.Messages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GameSparks.Core
{
    /// <summary>The one WebSocket connection to the backend stand-in, run in the background.</summary>
    internal static class Connection
    {
        internal const long DefaultMaxResponseTimeMillis = 15000;
        const int RetryDelayMillis = 3000;
        const int ConnectTimeoutMillis = 5000;
        const int LogLength = 300;

        /// <summary>A request waiting to be sent or answered.</summary>
        sealed class Pending
        {
            public string Id;
            public string Frame;
            public string Type;
            public long MaxMillis;
            public long Deadline;
            public bool Durable;
            public bool Sent;
            public Action<GSObject> OnAnswer;
        }

        static readonly object s_Lock = new object();
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static readonly Dictionary<string, Pending> s_Pending = new Dictionary<string, Pending>();
        static readonly SemaphoreSlim s_SendLock = new SemaphoreSlim(1, 1);
        static ClientWebSocket s_Socket;
        static bool s_Ready;
        static bool s_Started;
        static int s_NextId;
        static CancellationTokenSource s_Wake = new CancellationTokenSource();
        static Timer s_Timer;

        /// <summary>Starts the background connection loop and the time-out check (once).</summary>
        internal static void EnsureStarted()
        {
            lock (s_Lock)
            {
                if (s_Started)
                {
                    return;
                }
                s_Started = true;
            }
            s_Timer = new Timer(_ => CheckTimeouts(), null, 100, 100);
            Task.Run(ConnectLoop);
        }

        internal static void Reconnect()
        {
            EnsureStarted();
            lock (s_Lock)
            {
                if (s_Socket == null)
                {
                    s_Wake.Cancel();
                }
            }
        }

        static Uri Address()
        {
            string host = Environment.GetEnvironmentVariable("GAMESPARKS_HOST");
            string port = Environment.GetEnvironmentVariable("GAMESPARKS_PORT");
            return new Uri("ws://" + (string.IsNullOrEmpty(host) ? "127.0.0.1" : host) + ":" + (string.IsNullOrEmpty(port) ? "5190" : port) + "/gs");
        }

        /// <summary>Queues a request; onAnswer runs on the main thread with the answer or a time-out error.</summary>
        internal static void Send(GSRequestData request, long maxMillis, bool durable, Action<GSObject> onAnswer)
        {
            EnsureStarted();
            JObject frame = (JObject)GSData.ToToken(request);
            Pending p = new Pending { MaxMillis = maxMillis, Durable = durable, OnAnswer = onAnswer };
            p.Type = (string)frame["@class"] ?? "";
            ClientWebSocket socket;
            lock (s_Lock)
            {
                p.Id = (++s_NextId).ToString();
                frame["requestId"] = p.Id;
                p.Frame = frame.ToString(Formatting.None);
                p.Deadline = durable && !s_Ready ? long.MaxValue : s_Clock.ElapsedMilliseconds + maxMillis;
                s_Pending[p.Id] = p;
                socket = s_Ready ? s_Socket : null;
                p.Sent = socket != null;
            }
            if (socket != null)
            {
                _ = SendFrame(socket, p.Frame);
            }
        }

        static async Task ConnectLoop()
        {
            while (true)
            {
                ClientWebSocket socket = new ClientWebSocket();
                bool connected = false;
                try
                {
                    using (CancellationTokenSource cts = new CancellationTokenSource(ConnectTimeoutMillis))
                    {
                        await socket.ConnectAsync(Address(), cts.Token);
                    }
                    connected = true;
                }
                catch (Exception)
                {
                    socket.Dispose();
                }
                if (connected)
                {
                    lock (s_Lock)
                    {
                        s_Socket = socket;
                    }
                    JObject hello = new JObject
                    {
                        ["@class"] = ".AuthenticatedConnectRequest",
                        ["authToken"] = PlayerPrefs.HasKey(GS.AuthTokenKey) ? PlayerPrefs.GetString(GS.AuthTokenKey) : null,
                        ["apiKey"] = GameSparksSettings.ApiKey,
                    };
                    await SendFrame(socket, hello.ToString(Formatting.None));
                    await ReceiveLoop(socket);
                    Disconnected(socket);
                }
                // Wait before the next try, unless GS.Reconnect asked for one (now or meanwhile).
                CancellationTokenSource wake;
                lock (s_Lock)
                {
                    wake = s_Wake;
                }
                try
                {
                    await Task.Delay(RetryDelayMillis, wake.Token);
                }
                catch (OperationCanceledException)
                {
                }
                lock (s_Lock)
                {
                    if (s_Wake.IsCancellationRequested)
                    {
                        s_Wake = new CancellationTokenSource();
                    }
                }
            }
        }

        static async Task ReceiveLoop(ClientWebSocket socket)
        {
            byte[] buffer = new byte[16384];
            List<byte> message = new List<byte>();
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        return;
                    }
                    message.AddRange(new ArraySegment<byte>(buffer, 0, result.Count));
                    if (result.EndOfMessage)
                    {
                        string text = Encoding.UTF8.GetString(message.ToArray());
                        message.Clear();
                        Received(socket, text);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        static void Received(ClientWebSocket socket, string text)
        {
            Log("GS recv: ", text);
            GSObject frame = GSData.Parse(text);
            if (frame == null)
            {
                return;
            }
            string type = frame.GetString("@class") ?? "";
            string requestId = frame.GetString("requestId");
            if (type == ".AuthenticatedConnectResponse")
            {
                string userId = frame.GetString("userId");
                string token = frame.GetString("authToken");
                EngineLoop.Post(() => GS.OnConnected(userId, token));
                List<Pending> waiting = new List<Pending>();
                lock (s_Lock)
                {
                    s_Ready = true;
                    foreach (Pending p in s_Pending.Values)
                    {
                        if (!p.Sent)
                        {
                            p.Sent = true;
                            if (p.Deadline == long.MaxValue)
                            {
                                p.Deadline = s_Clock.ElapsedMilliseconds + p.MaxMillis;
                            }
                            waiting.Add(p);
                        }
                    }
                }
                waiting.Sort((a, b) => int.Parse(a.Id).CompareTo(int.Parse(b.Id)));
                foreach (Pending p in waiting)
                {
                    _ = SendFrame(socket, p.Frame);
                }
            }
            else if (requestId != null)
            {
                Pending p;
                lock (s_Lock)
                {
                    if (s_Pending.TryGetValue(requestId, out p))
                    {
                        s_Pending.Remove(requestId);
                    }
                }
                if (p != null)
                {
                    EngineLoop.Post(() => p.OnAnswer(frame));
                }
            }
            else if (type.EndsWith("Message", StringComparison.Ordinal))
            {
                EngineLoop.Post(() => GSMessage.Dispatch(frame));
            }
        }

        static void Disconnected(ClientWebSocket socket)
        {
            bool wasReady;
            lock (s_Lock)
            {
                wasReady = s_Ready;
                s_Ready = false;
                s_Socket = null;
                foreach (Pending p in s_Pending.Values)
                {
                    if (p.Durable)
                    {
                        p.Sent = false;
                        p.Deadline = long.MaxValue;
                    }
                }
            }
            socket.Dispose();
            Log("GS: ", "connection to " + Address() + " closed");
            if (wasReady)
            {
                EngineLoop.Post(GS.OnDisconnected);
            }
        }

        static async Task SendFrame(ClientWebSocket socket, string text)
        {
            Log("GS send: ", text);
            await s_SendLock.WaitAsync();
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception)
            {
                // The receive loop sees the broken connection; the request times out or is resent.
            }
            finally
            {
                s_SendLock.Release();
            }
        }

        /// <summary>Fails, on the main thread, every request whose max response time has passed.</summary>
        static void CheckTimeouts()
        {
            List<Pending> expired = new List<Pending>();
            lock (s_Lock)
            {
                long now = s_Clock.ElapsedMilliseconds;
                foreach (Pending p in s_Pending.Values)
                {
                    if (p.Deadline <= now)
                    {
                        expired.Add(p);
                    }
                }
                foreach (Pending p in expired)
                {
                    s_Pending.Remove(p.Id);
                }
            }
            foreach (Pending p in expired)
            {
                string type = p.Type.EndsWith("Request", StringComparison.Ordinal) ? p.Type.Substring(0, p.Type.Length - 7) + "Response" : p.Type;
                JObject error = new JObject
                {
                    ["@class"] = type,
                    ["requestId"] = p.Id,
                    ["error"] = new JObject { ["error"] = "timeout" },
                };
                Log("GS timeout: ", error.ToString(Formatting.None));
                GSObject answer = new GSObject(error);
                EngineLoop.Post(() => p.OnAnswer(answer));
            }
        }

        /// <summary>Logs a frame (shortened) on the main thread when GameSparksSettings.DebugBuild is set.</summary>
        static void Log(string prefix, string text)
        {
            if (!GameSparksSettings.DebugBuild)
            {
                return;
            }
            string line = prefix + (text.Length > LogLength ? text.Substring(0, LogLength) + "..." : text);
            EngineLoop.Post(() => UnityEngine.Debug.Log(line));
        }
    }
}
