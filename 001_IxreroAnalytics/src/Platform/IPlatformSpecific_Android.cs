/*
 * Android hooks for getting a no-backup directory and starting a background upload.
 */
namespace Ixrero.Analytics.Platform
{
    public interface IPlatformSpecific_Android
    {
        string GetNoBackupDirectory();
        void BeginBackgroundUpload(string cacheDirectory, string uploadingDirectory, string url);
    }
}
