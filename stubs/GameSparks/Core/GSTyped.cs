// Stand-in for the GameSparks SDK client: typed requests, typed responses and server messages
// (GSTypedRequest, GSTypedResponse, GSMessage, ScriptMessage). Own code written from what the
// game's scripts call.
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;

namespace GameSparks.Core
{
    /// <summary>
    /// A request of one backend type ("@class" = "." + type) whose answer is built into TResponse.
    /// Setters return the request itself so calls chain; Send hands it to the connection and the
    /// callback runs on the engine's main thread.
    /// </summary>
    public abstract class GSTypedRequest<TRequest, TResponse>
        where TRequest : GSTypedRequest<TRequest, TResponse>
        where TResponse : GSTypedResponse
    {
        /// <summary>The request's fields, as sent (plus a "requestId" added per send).</summary>
        protected readonly GSRequestData request = new GSRequestData();

        long m_MaxResponseTimeMillis = Connection.DefaultMaxResponseTimeMillis;
        bool m_Durable;

        public GSTypedRequest(string type)
        {
            request.AddString("@class", "." + type);
        }

        /// <summary>How long to wait for the answer before failing with a "timeout" error.</summary>
        public TRequest SetMaxResponseTimeInMillis(long millis)
        {
            m_MaxResponseTimeMillis = millis;
            return (TRequest)this;
        }

        /// <summary>
        /// A durable request waits (without timing out) until a connection is up, and is sent
        /// again after a reconnect when its answer was lost.
        /// </summary>
        public TRequest SetDurable(bool durable)
        {
            m_Durable = durable;
            return (TRequest)this;
        }

        /// <summary>Wraps the raw answer in the request's typed response.</summary>
        protected abstract GSTypedResponse BuildResponse(GSObject response);

        public void Send(Action<TResponse> callback)
        {
            Connection.Send(request, m_MaxResponseTimeMillis, m_Durable, answer =>
            {
                GS.NoteAuthentication(answer);
                TResponse typed = (TResponse)BuildResponse(answer);
                if (callback != null)
                {
                    callback(typed);
                }
            });
        }
    }

    /// <summary>A backend answer (or a part of one) read through typed getters.</summary>
    public class GSTypedResponse
    {
        /// <summary>The raw data of this response.</summary>
        protected readonly GSData response;

        public GSTypedResponse(GSData data)
        {
            response = data ?? new GSData();
        }

        public bool HasErrors => response.BaseData.ContainsKey("error") && response.BaseData["error"] != null;

        /// <summary>The "error" object, or null; a non-object error is wrapped as {"error": value}.</summary>
        public GSData Errors
        {
            get
            {
                if (!HasErrors)
                {
                    return null;
                }
                GSData errors = response.GetGSData("error");
                if (errors == null)
                {
                    errors = new GSData();
                    errors.BaseData["error"] = response.BaseData["error"];
                }
                return errors;
            }
        }

        /// <summary>The "scriptData" object the backend's scripts added, or null.</summary>
        public GSData ScriptData => response.GetGSData("scriptData");

        public GSData BaseData => response;

        public string JSONString => response.JSON;

        public IDictionary<string, object> JSONData => response.BaseData;
    }
}

namespace GameSparks.Api.Messages
{
    using GameSparks.Core;

    /// <summary>
    /// A message the backend pushes without a request. Incoming frames are built through
    /// <see cref="handlers"/>, keyed by "@class" (and ".ScriptMessage_" + extCode for script
    /// messages), then NotifyListeners runs on the main thread.
    /// </summary>
    public abstract class GSMessage : GSTypedResponse
    {
        public static readonly IDictionary<string, Func<GSData, GSMessage>> handlers = new Dictionary<string, Func<GSData, GSMessage>>
        {
            { ".MatchFoundMessage", d => new MatchFoundMessage(d) },
            { ".MatchNotFoundMessage", d => new MatchNotFoundMessage(d) },
            { ".ChallengeIssuedMessage", d => new ChallengeIssuedMessage(d) },
            { ".ChallengeAcceptedMessage", d => new ChallengeAcceptedMessage(d) },
            { ".ChallengeStartedMessage", d => new ChallengeStartedMessage(d) },
            { ".ChallengeDeclinedMessage", d => new ChallengeDeclinedMessage(d) },
            { ".ChallengeWithdrawnMessage", d => new ChallengeWithdrawnMessage(d) },
            { ".ChallengeLapsedMessage", d => new ChallengeLapsedMessage(d) },
            { ".ChallengeExpiredMessage", d => new ChallengeExpiredMessage(d) },
            { ".ChallengeDrawnMessage", d => new ChallengeDrawnMessage(d) },
            { ".ChallengeWonMessage", d => new ChallengeWonMessage(d) },
            { ".ScriptMessage", d => new ScriptMessage(d) },
        };

        protected GSMessage(GSData data) : base(data) { }

        /// <summary>Calls the static Listener of the message's class.</summary>
        public abstract void NotifyListeners();

        /// <summary>Builds the message a frame describes and notifies its listeners (main thread).</summary>
        internal static void Dispatch(GSObject frame)
        {
            string type = frame.GetString("@class") ?? "";
            string extCode = frame.GetString("extCode");
            Func<GSData, GSMessage> create;
            if (type == ".ScriptMessage" && extCode != null && handlers.TryGetValue(".ScriptMessage_" + extCode, out create))
            {
                create(frame).NotifyListeners();
            }
            else if (handlers.TryGetValue(type, out create))
            {
                create(frame).NotifyListeners();
            }
            else
            {
                UnityEngine.Debug.Log("GS: no handler for message " + type);
            }
        }
    }

    /// <summary>A message sent by a backend script; the game's subclasses are picked by extCode.</summary>
    public class ScriptMessage : GSMessage
    {
        public static Action<ScriptMessage> Listener;

        public ScriptMessage(GSData data) : base(data) { }

        /// <summary>The script's payload ("data").</summary>
        public GSData Data => response.GetGSData("data");

        public override void NotifyListeners()
        {
            if (Listener != null)
            {
                Listener(this);
            }
        }
    }
}
