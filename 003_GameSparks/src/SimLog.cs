/*
 * Writes a per-user plain-text simulation log. Awake opens a fresh file named after the local
 * user's display name, with invalid file-name characters and spaces turned into underscores. Msg
 * appends lines tagged with the current simulation frame and turn, and OnDestroy closes the
 * writer. Msg reaches the instance through a static singleton wrapper and does nothing when there
 * is no file or no GameManager.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;

public class SimLog : MonoBehaviour
{
    void Awake()
    {
        string userName = BrickWarsUser.GetLocalUser().DisplayName;

        foreach ( char c in Path.GetInvalidFileNameChars() )
        {
            userName = userName.Replace( c, '_' );
        }

        userName = userName.Replace( ' ', '_' );

        string path = Application.persistentDataPath + "/simLog_" + userName + ".txt";

        if ( File.Exists( path ) )
        {
            File.Delete( path );
        }

        m_FileStream = File.CreateText( path );

        if ( m_FileStream != null )
        {
            m_FileStream.AutoFlush = true;
        }
    }

    void OnDestroy()
    {
        if ( m_FileStream != null )
        {
            m_FileStream.Close( );
            m_FileStream = null;
        }
    }

    /// <summary>
    /// Calls to Msg, including their arguments, are removed at compile time unless SIM_LOG_ENABLED
    /// is defined; output lines look like "120/19) text".
    /// </summary>
    [ConditionalAttribute("SIM_LOG_ENABLED")]
    public static void Msg( string text )
    {
        var fileStream = s_Instance.GetSingletonInstance( ).m_FileStream;

        if ( fileStream == null )
        {
            return;
        }

        GameManager gameManager = GameManager.s_Instance;

        if ( gameManager == null )
        {
            return;
        }

        Simulation simulation = gameManager.m_Simulation;

        fileStream.WriteLine( string.Format( "{0}/{1}) {2}",
            simulation.LocalSimFrame,
            simulation.CurrentTurn,
            text
        ) );
    }

    static MonoBehaviourSingleton<SimLog> s_Instance = new MonoBehaviourSingleton<SimLog>( );
    StreamWriter m_FileStream;
}
