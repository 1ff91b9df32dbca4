using UnityEngine;
using System.IO;

/// <summary>
/// File-backed switch that keeps the forced staging setting across runs, stored under the
/// persistent data path.
/// </summary>
public static class ForcedStaging
{
    //Use in iOS editor builds to guarantee the forced staging setting
    public static string FileName
    {
        get
        {
            return Application.persistentDataPath + "/forceStaging.txt";
        }
    }

    //Use in iOS editor builds to guarantee the forced staging setting
    public static bool IsEnabled()
    {
        var fileName = FileName;

        if (File.Exists(fileName))
        {
            string value = File.ReadAllText(fileName);

            // Only the exact text "enabled" turns it on; a missing file or any other content reads
            // as off.
            if(value == "enabled")
                return true;
        }

        return false;
    }

    //Use in iOS editor builds to guarantee the forced staging setting
    public static void Enable()
    {
        File.WriteAllText(FileName, "enabled");
    }

    //Use in iOS editor builds to guarantee the forced staging setting
    public static void Disable()
    {
        // Writes "disabled" rather than deleting the file, so the file remains afterwards.
        File.WriteAllText(FileName, "disabled");
    }
}
