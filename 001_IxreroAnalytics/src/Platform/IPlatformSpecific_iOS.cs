/*
 * iOS hooks for flagging a file as no-backup and starting background uploads.
 */
namespace Ixrero.Analytics.Platform
{
    public interface IPlatformSpecific_iOS
    {
        void SetNoBackupFlag(string file);
        void BeginBackgroundUpload(string cacheDirectory, string uploadingDirectory, string url);
    }
}
