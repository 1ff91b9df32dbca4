/*
 * Runs a lockstep simulation for a two-player match. Tick turns elapsed real time into fixed
 * frames. On each frame it may build and send the local turn packet for a turn several turns
 * ahead, runs the current turn's commands once both sides' packets (or their AI or VCR
 * equivalents) are present, and then simulates the frame. Every simulated frame hashes game time
 * and all object states into a CRC that is gathered into the next outgoing packet, and a mismatch
 * between local and remote CRCs marks the match as desynchronised. Spawns and destroys are queued
 * and applied inside UpdateObjects, so the object list only changes at fixed points in a frame.
 */
using System.Collections.Generic;
using UnityEngine;

using FixMath.NET;
using ElnoVio.Security;
using System;
using BrickWars.Analytics.Events;

///////////////////////////////////////////////////////////////////////////////////////////////
// Just a loosely grouped bunch of things that need to be passed to all simulated objects so
// that they can perform their logic
public class SimulationTick
{
    /// <summary>
    /// Frame length as a float; m_FixedDeltaTime is the same step as Fix64, which is what the game
    /// clock and the deferred destroys count down by.
    /// </summary>
    public float m_DeltaTime;
    public Fix64 m_FixedDeltaTime;
    public Simulation m_Simulation;
    public GameManager m_GameManager;
    public SimulationTick( )
    {
    }
}

public class Simulation
{
    public delegate void SimObjectEvent( ISimulatedObject simulatedObject );
    public delegate void UserCommandEvent( UserCommand cmd );

    /////////////////////////////////////////////////////////////////////////////////////////////
    // The simulation is the central authority on game events, that all game data is based upon.

    /////////////////////////////////////////////////////////////////////////////////////////////
    // Config
    int m_SimulationRateHtz = 30;               // How many times the simulation runs per second
    int m_PlayerTurnRateHtz = 5;                // How often the player turns (NOT actions) are sent
    int m_TurnBufferSize = 5;                   // Turn delay, how many turns ahead we send

    /////////////////////////////////////////////////////////////////////////////////////////////
    int m_WaitingForTurnFramesCount;            // For stats, how long the simulation spent waiting for the 
    int m_ProcessedCommandCount;                // For stats
    int m_ReceivedTurns;                        // For stats
    float m_TimeSinceTurnReceived;              // For informing player the game is waiting.
    bool m_IsDesyncd;                           // Whether the CRCs of any turns ever failed to match

    /// <summary>
    /// Gathers real time; each whole frame length in it yields one simulation frame in Tick, and
    /// the remainder carries over to the next call.
    /// </summary>
    float m_SimulationTickTimer;                // Next simulation tick time
    int m_CurrentTurn;                          // The current turn number under simulation
    int m_CurrentSimFrame;                      // The current frame number under simulation
    /// <summary>
    /// Local commands waiting to be bundled into the next outgoing turn packet; Tick moves all of
    /// them into that packet and clears the list.
    /// </summary>
    List<UserCommand> m_PendingCommands = new List<UserCommand>( );

    /// <summary>
    /// Objects are updated in insertion order, and that order also fixes the byte order of the
    /// per-frame CRC, so it has to match on both peers.
    /// </summary>
    List<ISimulatedObject> m_SimulatedObjects = new List<ISimulatedObject>( );
    /// <summary>
    /// Objects spawned during a frame; they join m_SimulatedObjects only at the start of the next
    /// UpdateObjects.
    /// </summary>
    List<GameObject> m_NewSpawns = new List<GameObject>( );
    /// <summary>
    /// Objects queued by Destroy; they are removed from the simulation and destroyed at the end of
    /// UpdateObjects, after every update of that frame.
    /// </summary>
    List<GameObject> m_DeathRow = new List<GameObject>( );
    public HashSet<UnitBehaviour> Units { get; private set; }

    /// <summary>
    /// Scratch buffer, rebuilt each frame from game time and object states, that produces that
    /// frame's CRC.
    /// </summary>
    IBinarySerialiser m_BinarySerialiser = new RawBinarySerialiser( );
    /// <summary>
    /// Collects each frame's CRC until the next local turn packet is built; its hash becomes that
    /// packet's m_SimulationCRC, and the buffer is then cleared.
    /// </summary>
    IBinarySerialiser m_TurnCRCBuffer = new RawBinarySerialiser( );
    StringSerialiser m_StringSerialiser = new StringSerialiser( );
    Crc32 m_Crc = new Crc32( );

    FixedCollisionManager m_CollisionManager = new FixedCollisionManager( );

    /// <summary>
    /// Used only during VCR playback: maps a turn number to the CRC gathered for it during the
    /// replay, and the entry is used up when that turn executes.
    /// </summary>
    Dictionary<int, uint> m_FrameCRCs = new Dictionary<int, uint>( );

    /// <summary>
    /// Two entries indexed by PlayerID, so player IDs are expected to be 0 or 1; each holds turn
    /// packets received or built but not yet executed.
    /// </summary>
    Peer[] m_Peers;
    fgRandom m_RandomSource;
    bool m_StepMode;

    /// <summary>
    /// Counted down by the fixed step each frame; once it is below zero, SimulateFrame does nothing
    /// more.
    /// </summary>
    Fix64 m_GameTimeRemaining;
    public void SetGameTimeRemaining( Fix64 timeSeconds )
    {
        m_GameTimeRemaining = timeSeconds;
    }
    public Fix64 GetGameTimeRemaining( )
    {
        return m_GameTimeRemaining;
    }

    public int LocalSimFrame { get { return m_CurrentSimFrame; } }
    public int CurrentTurn { get { return m_CurrentTurn; } }
    public int WaitingForTurnFramesCount { get { return m_WaitingForTurnFramesCount; } }
    public int ProcessedCommandCount { get { return m_ProcessedCommandCount; } }
    public int PendingCommandsCount { get { return m_PendingCommands.Count; } }
    /// <summary>
    /// Gives zero rather than failing while the peers or players are not set up yet.
    /// </summary>
    public int PendingLocalTurns { get { return (GetLocalPeer() != null) ? GetLocalPeer( ).m_PendingTurns.Count : 0; } }
    public int PendingRemoteTurns { get { return (GetRemotePeer() != null) ? GetRemotePeer( ).m_PendingTurns.Count : 0; } }
    public int ReceivedTurns { get { return m_ReceivedTurns; } }
    public float TimeSinceTurnRecieved { get { return m_TimeSinceTurnReceived; } }
    public bool IsDesync { get { return m_IsDesyncd; } }

    //////////////////////////////////////////////////////////////////////////////////////
    public void Init( )
    {
        // Must run before Tick, because it creates the unit set, the two peers and the game clock
        // that Tick and SimulateFrame use.
        Units = new HashSet<UnitBehaviour>( );

        // Make sure we dont register twice
        TurnPacket.OnTurnPacket -= OnRecvTurn;
        // Removing a handler that is not subscribed does nothing, so this pair is harmless on the
        // first call and keeps a single subscription on later calls.
        TurnPacket.OnTurnPacket += OnRecvTurn;
        m_IsDesyncd = false;

        m_Peers = new Peer[2];

        m_Peers[0] = new Peer( );
        m_Peers[1] = new Peer( );

        // Adds 3 + 1 + 3 = 7 seconds, so the countdown starts at GameManager's GameTime plus 7.
        Fix64 timeLimit = new Fix64( 3 ) + new Fix64( 1 ) + new Fix64( 3 );
        m_GameTimeRemaining = GameManager.s_Instance.GameTime + timeLimit;

        m_CurrentTurn = 0;
        m_CurrentSimFrame = 0;
        m_SimulationTickTimer = 0.0f;
        m_CurrentTurn = 0;
        m_CurrentSimFrame = 0;
    }

    public void SetRandomSeed( uint seed )
    {
        m_RandomSource = new fgRandom( seed );
    }

    /// <summary>
    /// Draws from the source created by SetRandomSeed; m_RandomSource is null until that call.
    /// </summary>
    public int RandomRange( int min, int max )
    {
        return m_RandomSource.NextInt( min, max );
    }

    /// <summary>
    /// Counter appended to each added object's name in AddSimObjects, giving names such as
    /// "Unit[7]".
    /// </summary>
    int m_CurrentNameId;

    //////////////////////////////////////////////////////////////////////////////////////
    public void AddUserCommand( UserCommand cmd )
    {
        // The command is only queued here; it runs when the turn packet it is bundled into comes
        // due, which is m_TurnBufferSize turns after that packet is built.
        m_PendingCommands.Add( cmd );

        if ( OnUserCommandAdded != null )
        {
            OnUserCommandAdded( cmd );
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////
    // Called by the network manager on recieving a command from a peer
    public void OnRecvTurn( TurnPacket turnPacket )
    {
        // Without a local player there is no ID to compare against, so the packet is dropped.
        if ( Player.GetLocalPlayer( ) == null )
        {
            return;
        }

        // Tick queues local packets directly, so accepting the player's own packet here would
        // queue it twice.
        if ( turnPacket.m_PlayerId == Player.GetLocalPlayer( ).PlayerID )
        {
            // Ignore turns from local player
            return;
        }

        // With no ConnectionManager the expected ID is the empty string, so only packets with an
        // empty match ID get through.
        string localMatchId = ConnectionManager.Instance ? ConnectionManager.Instance.CurrentMatchId : string.Empty;
        if ( turnPacket.m_MatchId != localMatchId )
        {   
            Debug.LogFormat("Got turn from incorrect match ({0}!={1})", turnPacket.m_MatchId, localMatchId);
            return;
        }


        // Guards the array index below; with two peers, only IDs 0 and 1 are accepted.
        if ( m_Peers == null || turnPacket.m_PlayerId < 0 || turnPacket.m_PlayerId >= m_Peers.Length )
        {
            Debug.LogFormat("Got turn with invalid player id ({0})", turnPacket.m_PlayerId);
            return;
        }

        // There is no duplicate check: a repeated turn number is stored again, and Peer.GetTurn
        // returns whichever copy was added first.
        m_Peers[turnPacket.m_PlayerId].m_PendingTurns.Add( turnPacket );
        m_ReceivedTurns++;

        m_TimeSinceTurnReceived = 0;
    }

    //////////////////////////////////////////////////////////////////////////////////////
    public void Tick(VCR vcr, float timeDelta)
    {
        Player localPlayer = Player.GetLocalPlayer();
        Player remotePlayer = Player.GetRemotePlayer( );
        // Returns before the timer gathers any time, so nothing builds up for a catch-up burst
        // while players or peers are missing.
        if ( localPlayer == null || remotePlayer == null )
        {
            return;
        }

        Peer localPeer = GetLocalPeer();
        Peer remotePeer = GetRemotePeer();
        if ( localPeer == null || remotePeer == null )
        {
            return;
        }

        m_TimeSinceTurnReceived += timeDelta;

        // At 30 Hz a frame is 1/30 s; the float drives the real-time timer and the Fix64 copy is
        // the step handed to the simulation.
        float simulationFrameTime = 1.0f / m_SimulationRateHtz;
        Fix64 fixedDelta = Fix64.One / new Fix64( m_SimulationRateHtz );

        //////////////////////////////////////////////////////////////////////////////////
        // This is for the VCR to get us home when people are waiting around for other
        // remote players
        float timeMultiplier = 1.0f;

        //////////////////////////////////////////////////////////////////////////////////
        // This determines how often to send turn packets, not on every sim frame that is
        // for sure!
        int framesBetweenTurns = (m_SimulationRateHtz / m_PlayerTurnRateHtz);

        m_SimulationTickTimer += timeDelta * timeMultiplier;

        // Runs as many whole frames as the gathered time covers; for example, a 0.05 s call runs
        // one frame and keeps about 0.0167 s for the next call.
        while (m_SimulationTickTimer >= simulationFrameTime)
        {
            m_SimulationTickTimer -= simulationFrameTime;

            //////////////////////////////////////////////////////////////////////////////////
            // TURN PLANNING
            // If we have spare buffer space for our turns
            int nextTurn = m_CurrentTurn + 1;
            // framesBetweenTurns is 30 / 5 = 6, so turn k runs on frame (k + 1) * 6: turn 0 on
            // frame 6 and turn 1 on frame 12.
            int turnDueFrame = nextTurn * framesBetweenTurns;

            // The local packet is built m_TurnBufferSize (5) turns ahead; for example, while on
            // turn 3 it builds the packet for turn 8.
            int turnToSend = m_CurrentTurn + m_TurnBufferSize;
            // Only the first frame after each turn change finds no packet for the new number, and
            // later frames in the same turn skip this, so one packet is built per turn.
            if ( localPeer.GetTurn( turnToSend ) == null )
            {
                // During VCR playback no packets are built or sent, and turns come from the
                // recording instead.
                if ( vcr == null || !vcr.Playing )
                {
                    // Hashes all frame CRCs gathered since the previous packet was built, then
                    // empties the buffer for the next span.
                    uint crc = m_Crc.ComputeChecksum( m_TurnCRCBuffer.GetData( ) );
                    m_TurnCRCBuffer.Clear();

                    TurnPacket turn = new TurnPacket( );
                    turn.m_PlayerId = localPlayer.PlayerID;
                    turn.m_TurnNumber = turnToSend;
                    turn.m_SimulationCRC = crc;
                    turn.m_MatchId = ConnectionManager.Instance ? ConnectionManager.Instance.CurrentMatchId : string.Empty;
                    // Every pending command is moved into this packet, so a command added later
                    // rides with the next packet built.
                    turn.m_Commands.AddRange( m_PendingCommands );

                    m_PendingCommands.Clear();

                    // Force add to local
                    localPeer.m_PendingTurns.Add( turn );

                    // Without a ConnectionManager the packet is only queued locally.
                    if ( ConnectionManager.Instance )
                    {
                        ConnectionManager.Instance.SendToPeers( turn );
                    }
                }
            }

            // In playback the gathered CRC is stored once per turn number, at the point where a
            // live packet would have been built, and becomes that turn's local CRC when the turn
            // executes.
            if ( vcr != null && vcr.Playing && !m_FrameCRCs.ContainsKey( turnToSend ) )
            {
                uint crc = m_Crc.ComputeChecksum( m_TurnCRCBuffer.GetData( ) );
                m_TurnCRCBuffer.Clear( );

                m_FrameCRCs[turnToSend] = crc;
            }

            //////////////////////////////////////////////////////////////////////////////////
            // TURN EXECUTION
            // Execute a turn if we're at the start of one and if we have all of the player information needed.
            if ( m_CurrentSimFrame == turnDueFrame )
            {
                // Turns up to m_TurnBufferSize (5) are skipped and only move the counter on, so
                // the first turn executed is 6, on frame 42.
                ReadyTurn readyTurn = null;

                // Don't start processing turns until we're past another initial
                // players to allow the requisite number of turns for each to prepare.
                if (m_CurrentTurn > m_TurnBufferSize)
                {
                    // Exactly one of the three sources applies: VCR playback, an AI opponent or a
                    // remote player.
                    bool isVCRPlayback = vcr != null && vcr.Playing;
                    bool isVsAI = !isVCRPlayback && remotePlayer.m_IsAI;
                    bool isVsPlayer = !isVCRPlayback && !isVsAI;

                    if ( isVCRPlayback )
                    {
                        // The local CRC is taken from the value stored during this replay, and the
                        // entry is removed, so the map only holds turns not yet executed.
                        readyTurn = vcr.ReadTurn();
                        if ( readyTurn != null )
                        {
                            readyTurn.m_LocalSimulationCRC = m_FrameCRCs[ m_CurrentTurn ];
                            m_FrameCRCs.Remove( m_CurrentTurn );
                        }
                    }

                    // Against the AI only the local packet is needed; its CRC is used for both
                    // sides, so an AI match never registers a desync.
                    if ( isVsAI )
                    {
                        TurnPacket localTurn = localPeer.GetTurn( m_CurrentTurn );

                        if ( localTurn != null )
                        {
                            readyTurn = new ReadyTurn( );
                            readyTurn.m_TurnNumber = m_CurrentTurn;
                            readyTurn.m_UserCommands.AddRange( localTurn.m_Commands );
                            readyTurn.m_LocalSimulationCRC = localTurn.m_SimulationCRC;
                            readyTurn.m_RemoteSimulationCRC = localTurn.m_SimulationCRC;

                            localPeer.m_PendingTurns.Remove( localTurn );

                            // Stop the spinner and return control to the player if they've been waiting a while.
                            m_TimeSinceTurnReceived = 0.0f;
                        }
                    }


                    if ( isVsPlayer )
                    {
                        // Check if we got the given set of packets from both players
                        TurnPacket localTurn = localPeer.GetTurn( m_CurrentTurn );
                        TurnPacket remoteTurn = remotePeer.GetTurn( m_CurrentTurn );

                        // If either packet is still missing, readyTurn stays null and the frame
                        // waits below.
                        if ( localTurn != null && remoteTurn != null )
                        {
                            readyTurn = new ReadyTurn( );
                            readyTurn.m_TurnNumber = m_CurrentTurn;

                            // Sim local turn first, then remote turn
                            if ( GameManager.s_LocalPlayerID == 0 )
                            {
                                // Player 0's commands run first: the local list goes first when
                                // GameManager.s_LocalPlayerID is 0 and the remote list goes first
                                // otherwise, so both peers apply the same order provided that ID
                                // is the local player's.
                                readyTurn.m_UserCommands.AddRange( localTurn.m_Commands );
                                readyTurn.m_UserCommands.AddRange( remoteTurn.m_Commands );
                            }
                            else
                            {
                                readyTurn.m_UserCommands.AddRange( remoteTurn.m_Commands );
                                readyTurn.m_UserCommands.AddRange( localTurn.m_Commands );
                            }
                            readyTurn.m_LocalSimulationCRC = localTurn.m_SimulationCRC;
                            readyTurn.m_RemoteSimulationCRC = remoteTurn.m_SimulationCRC;


                            // Executed packets are dropped so the pending lists do not keep
                            // executed turns.
                            localPeer.m_PendingTurns.Remove( localTurn );
                            remotePeer.m_PendingTurns.Remove( remoteTurn );
                        }
                    }

                    if ( readyTurn == null )
                    {
                        // Counts one stalled attempt; the frame counter is not advanced, so the
                        // same frame and turn are retried on a later Tick.
                        m_WaitingForTurnFramesCount++;
                        break;
                    }

                    bool wasDesyncd = m_IsDesyncd;

                    // Once set, the desync flag stays true for the rest of the match.
                    m_IsDesyncd |= (readyTurn.m_LocalSimulationCRC != readyTurn.m_RemoteSimulationCRC);

                    // Reports only on the first mismatch, not on every later one.
                    if ( m_IsDesyncd && !wasDesyncd )
                    {
                        new network_error().Submit( network_error.error_type.desync, 0 );
                        DumpSimulationStateToLog( );
                    }

                    if ( vcr != null && vcr.Recording )
                    {
                        // The turn is recorded, with both CRCs, before its commands run.
                        vcr.WriteTurn( readyTurn );
                    }

                    // Counts executed turns, not individual commands.
                    m_ProcessedCommandCount++;

                    foreach (UserCommand cmd in readyTurn.m_UserCommands)
                    {
                        RunUserCommand(cmd);
                    }
                }
                // Also advances for the skipped start-up turns, which is what moves the schedule
                // forward before real turns begin.
                m_CurrentTurn++;
            }

            //////////////////////////////////////////////////////////////////////////////////
            // Simulate all the stuffs!
            SimulationTick tick = new SimulationTick();
            tick.m_DeltaTime = simulationFrameTime;
            tick.m_FixedDeltaTime = fixedDelta;
            tick.m_Simulation = this;
            tick.m_GameManager = GameManager.s_Instance;

            // The frame is simulated after the turn's commands, so objects they spawn are added in
            // this same frame.
            SimulateFrame(tick);

            m_CurrentSimFrame++;
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////
    void SimulateFrame( SimulationTick tick )
    {
        // The DisableEndGame debug flag freezes the countdown.
        if ( !GlobalConfig.Debug.DisableEndGame )
        {
            m_GameTimeRemaining -= tick.m_FixedDeltaTime;
        }


        // Once time runs out, nothing is ticked and no frame CRC is added, so later packets hash
        // an empty buffer.
        if ( m_GameTimeRemaining < Fix64.Zero )
        {
            return;
        }

        // NOTE: Users MUST issue commands before this

        Player localPlayer = Player.GetLocalPlayer();
        Player remotePlayer = Player.GetRemotePlayer();
        // Both players tick before any simulated object updates.
        localPlayer.Tick(tick);
        remotePlayer.Tick(tick);

        UpdateObjects(tick);

        //////////////////////////////////////////////////////////////////////////////////////
        // CRC
        m_BinarySerialiser.Clear( );
        // The frame hash covers game time, the object count and each object's state in list order;
        // a field left out of SerialiseState cannot show up as a desync.
        m_BinarySerialiser.Serialise( m_GameTimeRemaining );
        m_BinarySerialiser.Serialise( m_SimulatedObjects.Count );
        for ( int i = 0, n = m_SimulatedObjects.Count; i < n; ++i )
        {
            m_SimulatedObjects[i].SerialiseState( m_BinarySerialiser );
        }

        uint crc = m_Crc.ComputeChecksum( m_BinarySerialiser.GetData( ) );
        // Appended to the turn buffer; Tick hashes the gathered bytes when it builds the next
        // packet.
        m_TurnCRCBuffer.Serialise( crc );

        bool logUnitStates = true;
        if (logUnitStates)
        {
            // Serialise the state of each unit to string for debugging
            m_StringSerialiser.Clear();
            for (int i = 0, n = m_SimulatedObjects.Count; i < n; ++i)
            {
                m_SimulatedObjects[i].SerialiseState(m_StringSerialiser);
                m_StringSerialiser.Clear();
            }
        }

    }

    //////////////////////////////////////////////////////////////////////////////////////
    void RunUserCommand(UserCommand userCommand)
    {
        // Noop does nothing, and a type without a case below is also ignored.
        if (userCommand.m_Type == UserCommand.Type.Noop)
        {
            return;
        }
      
        switch (userCommand.m_Type)
        {
            case UserCommand.Type.Unit:
                {
                    // Units for both sides are spawned through the local Player object, and the
                    // command's m_PlayerId is passed on.
                    Player.GetLocalPlayer().SpawnUnit(
                        userCommand.m_CardId,
                        userCommand.m_CardLevel,
                        userCommand.m_CellX, userCommand.m_CellZ,
                        userCommand.m_PlayerId,
                        userCommand.m_MarkerId );

                    break;
                }
            case UserCommand.Type.Block:
                {
                    // A Card is rebuilt from the config details for m_CardId and the command's
                    // level, with null as its first argument.
                    Deck.Card card = new Deck.Card(null, GlobalConfig.Instance.GetCardDetails(userCommand.m_CardId), userCommand.m_CardLevel);

                    GameBoard.s_Instance.SpawnBlock( 
                        card,
                        userCommand.m_BlockType,
                        userCommand.m_CellX, userCommand.m_CellZ, 
                        userCommand.m_PlayerId,
                        userCommand.m_ApplyCost );

                    // Remove any deploy markers for the card.
                    GameManager.s_Instance.RemoveDeployMarker( userCommand.m_PlayerId, userCommand.m_MarkerId );

                    // After the block is placed and the marker removed, full lines are checked for
                    // the player who placed it.
                    GameBoard.s_Instance.CheckFullLines( userCommand.m_PlayerId );
                    break;
                }
            case UserCommand.Type.Taunt:
                {
                    // The player's own taunts are skipped; only the opponent's reach the
                    // TauntController, and only if one exists.
                    if ( userCommand.m_PlayerId != GameManager.s_LocalPlayerID )
                    {
                        TauntController tc = GameManager.s_Instance.GetTauntController( );
                        if ( tc != null )
                        {
                            tc.OnOpponentTaunt( userCommand.m_TauntIndex );
                        }
                    }

                    break;
                }
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////
    void AddSimObjects(GameObject root)
    {
        // Unique id for debugging
        root.name += string.Format("[{0}]", m_CurrentNameId++);

        // Every ISimulatedObject component on the root is appended in component order, notified
        // through SimOnAdded, and then announced through OnObjectAdded.
        var objects = root.GetComponents<ISimulatedObject>();
        for (int i = 0; i < objects.Length; ++i)
        {
            m_SimulatedObjects.Add(objects[i]);

            if (objects[i] is UnitBehaviour)
                Units.Add(objects[i] as UnitBehaviour);

            objects[i].SimOnAdded();

            if (OnObjectAdded != null)
            {
                OnObjectAdded(objects[i]);
            }

            IBinarySerialiser stateSerialiser = new RawBinarySerialiser();
            objects[i].SerialiseState(stateSerialiser);
            uint crc = m_Crc.ComputeChecksum(stateSerialiser.GetData());
        }

        var fixedColliders = root.GetComponents<IFixedCollider>();

        for (int i = 0; i < fixedColliders.Length; ++i)
        {
            // Colliders are registered with the collision manager, so they take part from this
            // frame's collision pass onwards.
            m_CollisionManager.AddCollider(fixedColliders[i]);
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////
    void RemoveSimObjects(GameObject root)
    {
        var objects = root.GetComponents< ISimulatedObject >( );
        for ( int i = 0; i < objects.Length; ++i )
        {
            // Mirrors AddSimObjects: removal from the list, then SimOnRemoved, then the
            // OnObjectDestroyed callback.
            m_SimulatedObjects.Remove( objects[i] );

            if (objects[i] is UnitBehaviour)
                Units.Remove(objects[i] as UnitBehaviour);

            objects[i].SimOnRemoved( );

            if ( OnObjectDestroyed != null )
            {
                OnObjectDestroyed( objects[i] );
            }
        }

        var fixedColliders = root.GetComponents<IFixedCollider>();
        for ( int i = 0; i < fixedColliders.Length; ++i )
        {
            m_CollisionManager.RemoveCollider( fixedColliders[i] );
        }

        // Deactivated at once because UnityEngine.Object.Destroy only takes effect later in the
        // Unity frame.
        root.SetActive( false );
    }

    ////////////////////////////////////////////////////////////////
    public GameObject Spawn( GameObject sourceObject, FixVector3 position, Quaternion rotation )
    {
        // Instantiated under the dynamic objects root at the float position; the exact Fix64
        // position is then set on FixedTransform, so the simulation keeps the fixed-point value.
        GameObject newObject = GameObject.Instantiate<GameObject>( sourceObject, position.ToVector3( ), rotation, GameManager.s_Instance.m_DynamicObjectsRoot );

        FixedTransform fixedTransform = newObject.GetComponent<FixedTransform>( );
        if ( fixedTransform != null )
        {
            fixedTransform.m_Position = position;
        }

        // The object is not simulated yet; it joins at the start of the next UpdateObjects, so one
        // spawned during SimUpdate first updates on the following frame.
        m_NewSpawns.Add( newObject );

        return newObject;
    }

    ////////////////////////////////////////////////////////////////
    public void Destroy( GameObject gameObject )
    {
        // The object is removed at the end of the current or next UpdateObjects, after all
        // updates, so it stays in the simulation for the rest of that frame.
        m_DeathRow.Add( gameObject );
    }

    /// <summary>
    /// Holds an object and its remaining delay; because it is a value type, UpdateObjects must
    /// write each modified copy back into the list.
    /// </summary>
    struct DeferredDestroy
    {
        public GameObject m_GameObject;
        public Fix64 m_Delay;
        public DeferredDestroy(GameObject go, Fix64 delaySeconds)
        {
            m_GameObject = go;
            m_Delay = delaySeconds;

        }
    }
    List<DeferredDestroy> m_DeferredDestroy = new List<DeferredDestroy>( );

    ////////////////////////////////////////////////////////////////
    public void Destroy( GameObject gameObject, Fix64 delaySeconds )
    {
        // The delay is counted down in fixed simulation time, not in real time.
        m_DeferredDestroy.Add( new DeferredDestroy( gameObject, delaySeconds ) );
    }

    ////////////////////////////////////////////////////////////////
    void UpdateObjects(SimulationTick tick)
    {
        for (int i = 0, n = m_NewSpawns.Count; i < n; ++i)
        {
            GameObject spawn = m_NewSpawns[i];
            AddSimObjects(spawn);
        }
        m_NewSpawns.Clear( );


        for ( int i = 0, n = m_SimulatedObjects.Count; i < n; ++i )
        {
            var obj = m_SimulatedObjects[i];
            obj.SimUpdate( tick );
        }

        // Collision handling runs after every SimUpdate and before any SimLateUpdate.
        m_CollisionManager.Update( );

        for ( int i = 0, n = m_SimulatedObjects.Count; i < n; ++i )
        {
            var obj = m_SimulatedObjects[i];
            obj.SimLateUpdate( tick );
        }

        bool doGC = false;
        for ( int i = 0, n = m_DeferredDestroy.Count; i < n; ++i )
        {
            var deferredObj = m_DeferredDestroy[i];

            // For example, a 0.05 s delay at 1/30 s per frame drops to about 0.0167 and then below
            // zero, so the object is queued on the second frame.
            deferredObj.m_Delay = deferredObj.m_Delay - tick.m_FixedDeltaTime;

            if ( deferredObj.m_Delay <= Fix64.Zero && deferredObj.m_GameObject != null)
            {
                // This is the one-argument overload, so the object goes onto m_DeathRow and is
                // removed later in this same call.
                Destroy( deferredObj.m_GameObject );
                deferredObj.m_GameObject = null;
                doGC = true;
            }

            // Writes the modified struct copy back; without this the delay would never decrease.
            m_DeferredDestroy[i] = deferredObj;
        }

        // The list is only rebuilt when something expired this frame, and the rebuild also drops
        // entries whose object has since become null.
        if ( doGC )
        {
            List<DeferredDestroy> replacementList = new List<DeferredDestroy>( );
            foreach ( var obj in m_DeferredDestroy )
            {
                // Keep anything not null and delay not expired (i.e yet to be destroyed)
                if ( obj.m_Delay > Fix64.Zero && obj.m_GameObject != null)
                {
                    replacementList.Add( obj );
                }
            }

            m_DeferredDestroy = replacementList;
        }

        for ( int i = 0, n = m_DeathRow.Count; i < n; ++i )
        {
            GameObject deadObject = m_DeathRow[i];
            // The object leaves the simulation and the collision manager before Unity destroys it.
            RemoveSimObjects( deadObject );
            UnityEngine.Object.Destroy( deadObject );
        }
        m_DeathRow.Clear( );
    }

    /////////////////////////////////////////////////////////////////////////////////////////////
    // NETWORK
    int LocalPeer()
    {
        return (Player.GetLocalPlayer() != null) ? Player.GetLocalPlayer().PlayerID : 0;
    }

    int RemotePeer()
    {
        return (Player.GetRemotePlayer() != null) ? Player.GetRemotePlayer().PlayerID : 1;
    }

    /// <summary>
    /// Returns null before Init, without a local player, or when the PlayerID is -1; any other ID
    /// indexes m_Peers directly.
    /// </summary>
    Peer GetLocalPeer()
    {
        if (m_Peers == null)
        {
            return null;
        }

        Player localPlayer = Player.GetLocalPlayer();

        if ( localPlayer == null )
        {
            return null;
        }

        if (localPlayer.PlayerID == -1)
        {
            return null;
        }

        return m_Peers[localPlayer.PlayerID];
    }

    Peer GetRemotePeer()
    {
        if ( m_Peers == null )
        {
            return null; 
        }

        Player remotetPlayer = Player.GetRemotePlayer( );

        if ( remotetPlayer == null )
        {
            return null;
        }

        if ( remotetPlayer.PlayerID == -1 )
        {
            return null;
        }

        return m_Peers[remotetPlayer.PlayerID];
    }

    void DumpSimulationStateToLog()
    {
        foreach (var obj in m_SimulatedObjects)
        {
        }
    }

    /// <summary>
    /// Per-player queue of turn packets waiting to be executed.
    /// </summary>
    class Peer
    {
        public List<TurnPacket> m_PendingTurns = new List<TurnPacket>();

        /// <summary>
        /// Linear search that returns the first packet with this number, or null if there is none.
        /// </summary>
        public TurnPacket GetTurn(int turnNumber)
        {
            foreach (var turn in m_PendingTurns)
            {
                if (turn.m_TurnNumber == turnNumber)
                {
                    return turn;
                }
            }

            return null;
        }
    };

    /// <summary>
    /// A turn assembled for execution from packets or a recording: its commands in run order, plus
    /// the local and remote CRCs compared for desync.
    /// </summary>
    public class ReadyTurn
    {
        public int m_TurnNumber;
        public uint m_LocalSimulationCRC;
        public uint m_RemoteSimulationCRC;
        public List<UserCommand> m_UserCommands = new List<UserCommand>();
    };

    /// <summary>
    /// Plain delegate fields, each invoked only when non-null: objects added, objects removed, and
    /// commands queued by AddUserCommand.
    /// </summary>
    public SimObjectEvent OnObjectAdded;
    public SimObjectEvent OnObjectDestroyed;
    public UserCommandEvent OnUserCommandAdded;
}
