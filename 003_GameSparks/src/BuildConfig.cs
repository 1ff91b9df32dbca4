/*
 * Asset holding per-build settings, created from the Build System menu. It stores the GameSparks
 * environment for development, staging and production, the build output folders, a source-control
 * stream prefix to strip, and Android signing passwords, which are empty by default.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[CreateAssetMenu(fileName = "BuildConfig", menuName = "Build System/Build Config")]
public class BuildConfig : ScriptableObject
{
    [Header("Game Sparks")]
    [Space]
    public GameSparksManager.Environment m_Development;
    public GameSparksManager.Environment m_Staging;
    public GameSparksManager.Environment m_Production;
    
    [Header("Build Output")]
    [Space]
    public string m_buildTargetDirectory = "Builds";
    public string m_brickflightProjectDirectory = "MBW";  // path to MBW project relative to m_buildTargetDirectory
    
    [Header("Source Control")]
    [Space]
    public string m_streamPrefixToStrip = "MagicBrickWars_";
    
    [Header("Android Signing")]
    [Space]
    public string m_keystorePass = string.Empty;
    public string m_keyAliasPass = string.Empty;

    void Awake()
    {
        Application.Quit();
    }
}
