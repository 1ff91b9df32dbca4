/*
 * Records simulation turns, plays them back, and saves or loads them as a binary replay.
 * BeginRecording starts collecting the turns passed to WriteTurn, and BeginPlayback loads a file
 * and lets ReadTurn hand the turns out in order. Save and load share one serialiser and must use
 * the same sequence: version byte, both players' details, turn count, then for each turn its
 * number, two CRCs, command count and commands.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using IBinarySerialiserExtensions;

public class VCR
{
	const byte m_FileVersion = 1;

	public enum State
	{
		Idle,
		Recording,
		Playing
	}

	public bool Recording { get { return m_State == State.Recording; } }
	public bool Playing { get { return m_State == State.Playing; } }

	public VCR()
	{
	}

	/// <summary>
	/// Only indices 0 and 1 exist; any other value throws IndexOutOfRangeException.
	/// </summary>
	public GameManager.PlayerDetails GetPlayerDetails ( int index )
	{
		return m_PlayerDetails[ index ];
	}

	public void SetPlayerDetails ( int index, GameManager.PlayerDetails details )
	{
		m_PlayerDetails[ index ] = details;
	}

	public void BeginRecording()
	{
		m_State = State.Recording;
		// Player details are not cleared here, so they must be set separately for each recording.
		m_Turns.Clear();
	}

	/// <summary>
	/// Playback starts from the first turn the load left, which are the turns held before when the
	/// version check rejected the file.
	/// </summary>
	public void BeginPlayback ( string fileName )
	{
		LoadRecording( fileName );
		m_PlaybackTurnIndex = 0;
		m_State = State.Playing;
	}

	public void WriteTurn ( Simulation.ReadyTurn turn )
	{
		if(!Recording) return;
		m_Turns.Add( turn );
	}

	public Simulation.ReadyTurn ReadTurn()
	{
		// Returns null both when not playing and after the last turn.
		if(!Playing) return null;

		if(m_PlaybackTurnIndex >= m_Turns.Count)
			return null;

		Simulation.ReadyTurn readyTurn = m_Turns[ m_PlaybackTurnIndex ];
		m_PlaybackTurnIndex++;
		return readyTurn;
	}

	public void SaveRecording ( string fileName )
	{
		// The name is placed under the persistent data folder, while LoadRecording uses its
		// argument as the path unchanged, so loading a saved file needs that folder added.
		string fullPath = Path.Combine(Application.persistentDataPath, fileName);
		Debug.Log("Saving Replay to " + fullPath + "...");

		m_Serialiser.Clear();
		// The version comes first, so LoadRecording can reject a file before reading anything
		// else.
		m_Serialiser.Serialise( m_FileVersion );
		m_Serialiser.Serialise( m_PlayerDetails[0] );
		m_Serialiser.Serialise( m_PlayerDetails[1] );

		m_Serialiser.Serialise( m_Turns.Count );
		foreach ( Simulation.ReadyTurn turn in m_Turns )
		{
			m_Serialiser.Serialise( turn.m_TurnNumber );
			m_Serialiser.Serialise( turn.m_LocalSimulationCRC );
			m_Serialiser.Serialise( turn.m_RemoteSimulationCRC );
			m_Serialiser.Serialise( turn.m_UserCommands.Count );
			foreach ( UserCommand userCommand in turn.m_UserCommands )
			{
				userCommand.Serialise( m_Serialiser );
			}
		}

		using (BinaryWriter writer = new BinaryWriter(File.OpenWrite(fullPath)))
		{
			writer.Write(m_Serialiser.GetData());
			writer.Flush();
		}

		Debug.Log(string.Format("Wrote {0} commands to replay version {1}", m_Turns.Count, m_FileVersion));
	}


	public void LoadRecording ( string fullFileName )
	{
		Debug.Log("Loading Replay from " + fullFileName + "...");

		using (FileStream fs = File.OpenRead(fullFileName))
		using (BinaryReader reader = new BinaryReader(fs))
		{
			m_Serialiser.Clear();
			// The whole file is read into the serialiser, and the file is closed before parsing
			// begins.
			m_Serialiser.Initialise( reader.ReadBytes((int)fs.Length) );
		}
		{
			byte fileVersion = 0;
			m_Serialiser.Deserialise( out fileVersion );
			// On a mismatch nothing further is read, so the player details and turns keep whatever
			// they held before.
			if ( fileVersion != m_FileVersion )
			{
				Debug.Log( "Version mismatch" );
				return;
			}
			m_Serialiser.Deserialise( out m_PlayerDetails[0] );
			m_Serialiser.Deserialise( out m_PlayerDetails[1] );

			int numTurns = 0;
			m_Serialiser.Deserialise( out numTurns );
			m_Turns.Clear();
			for (int i = 0; i < numTurns; i++)
			{
				Simulation.ReadyTurn turn = new Simulation.ReadyTurn();
				// Fields are read in the order SaveRecording writes them; changing either side
				// without the other, or without raising m_FileVersion, breaks existing replays.
				m_Serialiser.Deserialise( out turn.m_TurnNumber );
				m_Serialiser.Deserialise( out turn.m_LocalSimulationCRC );
				m_Serialiser.Deserialise( out turn.m_RemoteSimulationCRC );
				int numCommands = 0;
				m_Serialiser.Deserialise( out numCommands );
				for (int j = 0; j < numCommands; j++)
				{
					UserCommand userCommand = new UserCommand();
					userCommand.Deserialise( m_Serialiser );
					turn.m_UserCommands.Add( userCommand );
				}
				
				// m_Turns was cleared above, so only this file's turns are kept.
				m_Turns.Add( turn );
			}

			Debug.Log(string.Format("Read {0} commands from replay version {1}", m_Turns.Count, m_FileVersion));
		}
	}

	State m_State = State.Idle;

	IBinarySerialiser m_Serialiser = new RawBinarySerialiser();
	List< Simulation.ReadyTurn > m_Turns = new List< Simulation.ReadyTurn >();
	/// <summary>
	/// The next turn for ReadTurn to return; BeginPlayback resets it to 0.
	/// </summary>
	int m_PlaybackTurnIndex = 0;
	GameManager.PlayerDetails[] m_PlayerDetails = new GameManager.PlayerDetails[2];
}
