// Stand-in for the ZipUtil plug-in (global namespace), as the config bundle updater calls it:
// ZipUtil.Unzip(zipPath, outDir) unpacking the downloaded bundle over the same folder each time.
// The work is handed on to System.IO.Compression.
using System.IO;
using System.IO.Compression;

/// <summary>
/// Unpacks a zip file into a folder (created if missing), overwriting files already there and
/// keeping the archive's sub-folders. A missing or damaged archive throws (IOException,
/// InvalidDataException); an entry that would land outside the folder throws IOException.
/// </summary>
public static class ZipUtil
{
	public static void Unzip(string zipFilePath, string location)
	{
		Directory.CreateDirectory(location);
		ZipFile.ExtractToDirectory(zipFilePath, location, true);
	}
}
