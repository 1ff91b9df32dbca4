/*
 * Keeps a local copy of the config bundle zip in step with the server and loads its JSON tables
 * into GlobalConfig. RefreshConfigBundle compares the MD5 of the cached zip with the hash in a
 * ConfigBundleUpdate. On a match it loads the cached file; otherwise it asks GameSparks for a
 * download URL by short code, downloads over the cached file and loads that. Progress is reported
 * at fixed steps, and the outcome comes through one onComplete call with a BundleUpdateResult.
 * LoadCached loads whatever zip is already on disk without checking the server.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using BrickWars;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine;

public class ConfigBundleUpdater
{
    public delegate void ConfigBundleUpdateProgress(float progress);
    public delegate void ConfigBundleUpdateComplete(BundleUpdateResult result);

    public enum BundleUpdateResult
    {
        UpToDate,
        Downloaded,
        Failed
    }

    /// <summary>
    /// This is the only cache location: each download overwrites it, and both the hash check and
    /// the loaders read it.
    /// </summary>
    private string CachedZipFileName
    {
        get { return Path.Combine(Application.persistentDataPath, "ConfigBundle.zip"); }
    }

    public void LoadCached()
    {
		ConnectionLog.Msg("ConfigBundleUpdater.LoadCached()");

        // With no cached zip nothing is loaded, and the tables keep their current contents.
        if(!File.Exists(CachedZipFileName))
            return;

        ConnectionLog.Msg("Loading cached config bundle for DEV");

		LoadConfigBundle(CachedZipFileName);
    }

    public void RefreshConfigBundle(ConfigBundleUpdate configBundle, ConfigBundleUpdateProgress onProgress, ConfigBundleUpdateComplete onComplete)
    {
        string localFilename = CachedZipFileName;

        UpdateProgress(onProgress, .0f);

        // A missing file hashes to an empty string, so any non-empty server hash forces a
        // download.
        var localHash = CalculateMD5(localFilename);

        ConnectionLog.Msg("ConfigBundle on disk: " + localHash);
        ConnectionLog.Msg("ConfigBundle on cdn : " + configBundle.m_Hash);

        // This is an exact string comparison, so the server hash must match the lowercase hex form
        // that CalculateMD5 produces.
        if (configBundle.m_Hash == localHash)
        {
            // Same as local version
            if (!LoadConfigBundle(localFilename))
            {
                if (onComplete != null)
                    onComplete(BundleUpdateResult.Failed);

                return;
            }

            if (onComplete != null)
                onComplete(BundleUpdateResult.UpToDate);

            return;
        }

        UpdateProgress(onProgress, .25f);

        // Download new version
        new GetDownloadableRequest().SetShortCode(configBundle.m_ShortCode).Send(response =>
            {
                UpdateProgress(onProgress, .5f);

                // On an error response the download is not attempted, and the callback reports
                // Failed.
                if (Backend.Instance.CheckError(response, "GetDownloadableRequest"))
                {
                    if (onComplete != null)
                        onComplete(BundleUpdateResult.Failed);

                    return;
                }

                // Downloads straight onto the cached path; the file is loaded only after the
                // download callback reports success.
                FileDownloader.Instance.DownloadFile(response.Url, localFilename,
                    (filename, success) =>
                    {
                        ConnectionLog.Msg("Config bundle download complete, success: " + success);

                        UpdateProgress(onProgress, .75f);

                        if (!success)
                        {
                            // Passes the failure to Backend.Instance.OnError before reporting
                            // Failed.
                            Backend.Instance.OnError(null, "configDownloadFailed");

                            if (onComplete != null)
                                onComplete(BundleUpdateResult.Failed);

                            return;
                        }

                        if (!LoadConfigBundle(localFilename))
                        {
                            if (onComplete != null)
                                onComplete(BundleUpdateResult.Failed);
                            
                            return;
                        }

                        ConnectionLog.Msg("Loaded config bundle");

                        if (onComplete != null)
                            onComplete(BundleUpdateResult.Downloaded);
                    });
            }
        );
    }

    /// <summary>
    /// Unzips the bundle over the same folder each time and loads every table into GlobalConfig.
    /// Missing or unreadable required files return false; only the mining table is optional.
    /// </summary>
    private bool LoadConfigBundle(string filename)
    {
        ConnectionLog.Msg("LoadConfigBundle(" + filename + ")");

        try
        {
            var unzipDir = Path.Combine(Application.persistentDataPath, "configBundle");
            ZipUtil.Unzip(filename, unzipDir);

            // Tables load in this order. If a later read or Load throws, the tables loaded before
            // it keep their new contents, while the rest stay as they were.
            string arenaData = File.ReadAllText(Path.Combine(unzipDir, "Arena_Table.json"));
            GlobalConfig.Instance.m_ArenaTable.Load(arenaData);

            string cardData = File.ReadAllText(Path.Combine(unzipDir, "Card_Table.json"));
            GlobalConfig.Instance.m_CardTable.Load(cardData);

            string upgradeData = File.ReadAllText(Path.Combine(unzipDir, "Card_Upgrade_Table.json"));
            GlobalConfig.Instance.m_CardUpgradeTable.Load(upgradeData);

            string recipeData = File.ReadAllText(Path.Combine(unzipDir, "Recipe_Table.json"));
            GlobalConfig.Instance.m_RecipeTable.Load(recipeData);

            string itemData = File.ReadAllText(Path.Combine(unzipDir, "Item_Table.json"));
            GlobalConfig.Instance.m_ItemTable.Load(itemData);
        
            string gameData = File.ReadAllText(Path.Combine(unzipDir, "Game_Table.json"));
            GlobalConfig.Instance.m_GameTable.Load(gameData);
        
            string chestData = File.ReadAllText(Path.Combine(unzipDir, "Chest_Table.json"));
            GlobalConfig.Instance.m_ChestTable.Load(chestData);

            string miningPath = Path.Combine(unzipDir, "Mining_Table.json");
            if (File.Exists(miningPath))
            {
                var miningTableData = File.ReadAllText(miningPath);
                GlobalConfig.Instance.m_MiningTable.Load(miningTableData);            
            }

            // The data version is the MD5 of the zip, the same value RefreshConfigBundle compares
            // against. It is set only after every required table has loaded.
            var dataVers = CalculateMD5(filename);
            GlobalConfig.Instance.Version.DataVersion = dataVers;

            ConnectionLog.Msg("Finished loading config bundle.");

            // Records the same hash under the key "data" in Crashlytics crash reports.
            Fabric.Crashlytics.Crashlytics.SetKeyValue("data", dataVers);

            return true;
        }
        catch (Exception e)
        {
            // Any exception from unzipping, reading or parsing is logged and turned into false,
            // which RefreshConfigBundle reports as Failed.
            ConnectionLog.Msg("Failed to load config bundle: " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Returns the 16-byte MD5 as 32 lowercase hex characters without dashes, or an empty string
    /// when the file does not exist.
    /// </summary>
    private static String CalculateMD5(String filename)
    {
        if (!File.Exists(filename))
            return String.Empty;

        using (var md5 = MD5.Create())
        {
            using (var stream = File.OpenRead(filename))
            {
                var hash = md5.ComputeHash(stream);
                return BitConverter.ToString(hash)
                    .Replace("-", string.Empty)
                    .ToLowerInvariant();
            }
        }
    }

    /// <summary>
    /// Lets callers pass a null progress callback.
    /// </summary>
    private void UpdateProgress(ConfigBundleUpdateProgress onProgress, float currProgress)
    {
        if (onProgress != null)
            onProgress(currProgress);
    }
}
