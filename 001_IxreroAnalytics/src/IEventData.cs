/*
 * Read-only envelope around an event object, carrying session, install and sequence ids plus the
 * client time.
 */
using System;

namespace Ixrero.Analytics
{
    public interface IEventData
    {
        Guid SessionId { get; }
        int Sequence { get; }
        int ForegroundSequenceId { get; }
        Guid InstallId { get; }
        DateTime ClientUtc { get; }
        string ClientUtcOffset { get; }
        object Event { get; }
    }
}
