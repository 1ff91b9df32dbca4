/*
 * Defines four GameSparks script message types, each bound to a server message name and delivered
 * to its own static Listener. Each class's static constructor adds a factory to GSMessage.handlers
 * under its name, such as ".ScriptMessage_ForceRelogin". NotifyListeners then passes the built
 * message to Listener if one is set. C# runs a static constructor only on first use of the type,
 * so registration happens the first time code touches the class, for example when Listener is
 * assigned.
 */
using System;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
    public class ScriptMessage_ConsoleCommand : ScriptMessage
    {
        /// <summary>
        /// A single static delegate shared by all instances of this type. Assigning with = replaces
        /// earlier subscribers, while += adds to them.
        /// </summary>
        public static Action<ScriptMessage_ConsoleCommand> Listener;

        //---------------------------------------------------------------------------
        static ScriptMessage_ConsoleCommand()
        {
            // Create lets the handler table build this type from the received GSData; the
            // constructor hands that data straight to the ScriptMessage base.
            GSMessage.handlers.Add(".ScriptMessage_ConsoleCommand", Create);
        }

        //---------------------------------------------------------------------------
        public ScriptMessage_ConsoleCommand(GSData data) : base(data)
        {
        }

        //---------------------------------------------------------------------------
        private static ScriptMessage_ConsoleCommand Create(GSData data)
        {
            return new ScriptMessage_ConsoleCommand(data);
        }

        //---------------------------------------------------------------------------
        public override void NotifyListeners()
        {
            // The null check makes delivery a no-op while no listener is assigned, so messages
            // arriving before anyone subscribes go nowhere here.
            if (Listener != null)
            {
                Listener(this);
            }
        }
    }

    /// <summary>
    /// Same pattern under ".ScriptMessage_ForceRelogin", with a Listener separate from the other
    /// three types.
    /// </summary>
    public class ScriptMessage_ForceRelogin : ScriptMessage
    {
        public static Action<ScriptMessage_ForceRelogin> Listener;

        //---------------------------------------------------------------------------
        static ScriptMessage_ForceRelogin()
        {
            GSMessage.handlers.Add(".ScriptMessage_ForceRelogin", Create);
        }

        //---------------------------------------------------------------------------
        public ScriptMessage_ForceRelogin(GSData data) : base(data)
        {
        }

        //---------------------------------------------------------------------------
        private static ScriptMessage_ForceRelogin Create(GSData data)
        {
            return new ScriptMessage_ForceRelogin(data);
        }

        //---------------------------------------------------------------------------
        public override void NotifyListeners()
        {
            if (Listener != null)
            {
                Listener(this);
            }
        }
    }

    /// <summary>
    /// Same pattern under ".ScriptMessage_FriendRemoved", with its own Listener.
    /// </summary>
    public class ScriptMessage_FriendRemoved : ScriptMessage
    {
        public static Action<ScriptMessage_FriendRemoved> Listener;

        //---------------------------------------------------------------------------
        static ScriptMessage_FriendRemoved()
        {
            GSMessage.handlers.Add(".ScriptMessage_FriendRemoved", Create);
        }

        //---------------------------------------------------------------------------
        public ScriptMessage_FriendRemoved(GSData data) : base(data)
        {
        }

        //---------------------------------------------------------------------------
        private static ScriptMessage_FriendRemoved Create(GSData data)
        {
            return new ScriptMessage_FriendRemoved(data);
        }

        //---------------------------------------------------------------------------
        public override void NotifyListeners()
        {
            if (Listener != null)
            {
                Listener(this);
            }
        }
    }

    /// <summary>
    /// Same pattern under ".ScriptMessage_FriendStatusChanged", with its own Listener.
    /// </summary>
    public class ScriptMessage_FriendStatusChanged : ScriptMessage
    {
        public static Action<ScriptMessage_FriendStatusChanged> Listener;

        //---------------------------------------------------------------------------
        static ScriptMessage_FriendStatusChanged()
        {
            GSMessage.handlers.Add(".ScriptMessage_FriendStatusChanged", Create);
        }

        //---------------------------------------------------------------------------
        public ScriptMessage_FriendStatusChanged(GSData data) : base(data)
        {
        }

        //---------------------------------------------------------------------------
        private static ScriptMessage_FriendStatusChanged Create(GSData data)
        {
            return new ScriptMessage_FriendStatusChanged(data);
        }

        //---------------------------------------------------------------------------
        public override void NotifyListeners()
        {
            if (Listener != null)
            {
                Listener(this);
            }
        }
    }
}
