/*
 * Fixed identifiers for the debug message kinds exchanged with the editor, kept both as constant
 * strings and as parsed Guid values. EditorConnection sends HelloMessageGuid until the editor
 * answers.
 */
namespace Ixrero.Analytics.Debugger
{
    public static class DebugMessageGuid
    {
        public const string HelloMessage = "6d66cbf9-e7b6-4806-8ce8-10bdc5c26df6";
        public const string EventEmitted = "743e294c-6d9b-4855-8a8d-bf3775c777c7";
        public const string ServerResponse = "49856fe4-baed-484f-b4c8-7a8d0c33aedf";

        public static System.Guid HelloMessageGuid = new System.Guid(HelloMessage);
        public static System.Guid EventEmittedGuid = new System.Guid(EventEmitted);
        public static System.Guid ServerResponseGuid = new System.Guid(ServerResponse);
    }
}
