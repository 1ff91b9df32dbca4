/*
 * Runs one two-player match from scene start to results as a state machine over GameState,
 * advanced in FixedUpdate. Awake copies match tuning from the global game config. Start resets the
 * shared player slots, seeds the simulation, starts a VCR recording and instantiates prefabs to
 * warm them; the next FixedUpdate destroys those instances. FixedUpdate then builds the local
 * player, and an AI opponent unless the match is explicit PvP or a replay, and exchanges
 * ReadyRequest and Ready packets until every PlayerDetails slot is ready. It then shows the intro
 * and ticks the Simulation each step until hit points or the clock end the match. m_PlayerDetails
 * and m_Players share one index per player, with peer id equal to index plus one, and both the
 * loop and the packet handlers read and write them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using GameSparks.Core;
using BrickWars;

using FixMath.NET;


public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Handlers receive the state just assigned through CurrentGamestate. They are called on every
    /// assignment, including one that repeats the current state.
    /// </summary>
    public delegate void GameStatechangedEvent(GameState newState);

    /// <summary>
    /// Declaration order matters. OnPlayerReadyRequestPacket compares states as integers and
    /// ignores anything below WAIT_FOR_PLAYERS_TO_READY, which today is only LOADING (value 0), so
    /// reordering members changes which states answer ready requests.
    /// </summary>
    public enum GameState
    {
        LOADING,
        WAIT_FOR_PLAYERS_TO_READY,
        OPPONENT_TIMED_OUT,
        WARMUP,
        GAME,
        PAUSED,
        GAME_OVER,
    }

    public enum UnitPlacedOnOccupiedCellBehaviour
    {
        SpawnWherePlaced,
        DenySpawn,
        JoinEndOfQueue,
    }

    /// <summary>
    /// Per-player record sent as ReadyPacket.m_Content, written into the VCR before a replay is
    /// saved and read back by BeginReplay. When a peer's ready packet arrives, its slot in
    /// m_PlayerDetails is replaced whole rather than merged.
    /// </summary>
    public class PlayerDetails
    {
        /// <summary>
        /// Card id and level pair. The local list is built from the user's current deck slot in
        /// LOADING, and an AI list is copied from its Player's deck once all players are ready.
        /// </summary>
        public struct Card
        {
            public int m_Id;
            public int m_Level;
        }
        /// <summary>
        /// For the local player, m_EloScore is filled from the same SkillRating value as
        /// m_SkillRating.
        /// </summary>
        public struct Stats {
            public int m_EloScore;
            public int m_WinCount;
            public int m_LoseCount;
            public int m_DrawCount;
        }

        /// <summary>
        /// -1 marks an unassigned slot, but Start overwrites it with index plus one, so slot 0 is
        /// peer 1 and slot 1 is peer 2 until a ready packet or SetupAIPlayer changes it.
        /// </summary>
        public int m_PeerId = -1;
        public bool m_IsAI;
        /// <summary>
        /// Gate for leaving WAIT_FOR_PLAYERS_TO_READY: the loop stays there until every slot has
        /// this set. OnPlayerReadyPacket also drops packets for a slot that already has it set.
        /// </summary>
        public bool m_IsReady;
        public string m_PlayerId = string.Empty;
        public string m_PlayerName = string.Empty;
        public int m_SkillRating;
        public int m_AvatarId;
        public Stats m_Stats;
        public List<Card> m_Deck;
        public int m_Level;
    }

    [Header("GameObject Links")]
    public BlockPlaceIndictor m_BlockPlacementIndicator;
    public UnitPlaceIndictor m_UnitPlacementIndicator;
    public UIFormationLayout m_CurrentFormationLayout;
    public Transform m_DynamicObjectsRoot;

    public GameObject m_PlayerPrefab;

    public GameObject   m_TopCanvasRoot;
    public GameObject   m_BottomCanvasRoot;

    public UnitButton[] m_UnitButtons;
    public UnitButton   m_NextUnit;

    /// <summary>
    /// One-shot flags so the rush UI and the 30-second warning each fire once per match. The
    /// LOADING state resets them.
    /// </summary>
    bool m_HasSentRushBeginEvent;
    bool m_HasSendFinalTimeWarningEvent;

    /// <summary>
    /// Indexed by player id (0 or 1), the same index as m_Players. Start fills the slots; LOADING,
    /// ready packets, SetupAIPlayer and BeginReplay overwrite them.
    /// </summary>
    PlayerDetails[]     m_PlayerDetails = new PlayerDetails[2];

    /// <summary>
    /// Player objects by id. The local one is created in LOADING, the AI always in slot 1 by
    /// SetupAIPlayer, and a network peer in OnPlayerReadyPacket. The GAME state and TakeDamage read
    /// both slots, so both must exist by then.
    /// </summary>
    [HideInInspector]
    public Player[]     m_Players = new Player[2];



    [Space][Header ("Gameplay")]
    public bool m_Simulate = true;
    /// <summary>
    /// Ticked only in the GAME state and only while m_Simulate is on. Start initialises it and
    /// seeds it with 0.
    /// </summary>
    public Simulation   m_Simulation = new Simulation();

    [Space][Header ("Networking")]
    [Tooltip("The amount of time (in seconds) before we consider an opponent 'timed out' while waiting for them to be ready")]
    public float            m_waitingTimeout = 5f;

    /// <summary>
    /// Countdown, in fixed-step seconds, to the next round of ReadyRequest packets. LOADING sets it
    /// to 0 so the first round goes out on the first waiting step, and each round resets it to 0.5.
    /// </summary>
    float                   m_ReadyMessageDelay;

    [Space][Header ("GameObject Links - UI")]
    public GameObject       m_ActivateRushUIElement;
    public GameObject       m_ActivateTimeWarningUIElement;
    public GameObject       m_VsResultsScreen;
    public GameObject       m_NetworkErrorScreen;
    public AvatarImage      m_OpponentAvatar;

    /// <summary>
    /// Array index of the local player, set by CreateLocalPlayer to local peer id minus one. The UI
    /// setup, the camera and RemoveDeployMarker all use this index.
    /// </summary>
    [HideInInspector]
    public static int       s_LocalPlayerID;

    /// <summary>
    /// Cache behind s_Instance.
    /// </summary>
    static GameManager _Instance;

    /// <summary>
    /// Instances made by PreloadAsset. UnloadWarmupAssets destroys them together at the top of
    /// FixedUpdate.
    /// </summary>
    List<GameObject> m_LoadedWarmupAssets = new List<GameObject>();

    [Header("UI Indicator Types")]
    public GenericIndicatorBehaviour m_NotEnoughMana;
    public GenericIndicatorBehaviour m_TooSoonToPlace;
    public GenericIndicatorBehaviour m_CannotPlaceHere;
    public SpendManaIndicatorBehaviour m_SpendMana;
    public WallDamageIndicatorBehaviour m_WallDamage;
    public Canvas m_IndicatorCanvas;


    [HideInInspector]
    public GameState    m_gameState;
    public GameStatechangedEvent OnGameStateChanged;

    /// <summary>
    /// Assigning through this property, not m_gameState directly, is what raises
    /// OnGameStateChanged. Every state change in this class goes through it.
    /// </summary>
    public GameState CurrentGamestate
    {
        get
        {
            return m_gameState;
        }
        set
        {
            m_gameState = value;
            if (OnGameStateChanged != null)
            {
                OnGameStateChanged(m_gameState);
            }
        }
    }

    /// <summary>
    /// Recorder passed to each Simulation tick. Start creates a recording one and BeginReplay swaps
    /// in a playback one. SetupAIPlayer checks its Playing flag to skip creating the AI.
    /// </summary>
    private VCR m_VCR;

    /// <summary>
    /// Seconds left before the opponent counts as timed out. It starts from m_waitingTimeout when
    /// LOADING ends.
    /// </summary>
    private float m_waitingTimer;


    //GAME CONFIG

    Fix64 m_GameTime;
    /// <summary>
    /// Remaining-time threshold. At or below it the GAME state shows the rush UI; strictly below it
    /// RechargeMultiplier returns m_RushRechargeSpeedMultiplier.
    /// </summary>
    Fix64 m_RushPeriodTime;
    Fix64 m_RushRechargeSpeedMultiplier;
    Fix64 m_StartingMana;
    Fix64 m_MaxMana;
    Fix64 m_BaseUnitMoveSpeed;
    Fix64 m_FormationTime;
    /// <summary>
    /// Copied from the config's ManaRechargeRate, not from a field of the same name.
    /// </summary>
    Fix64 m_TimePerPoint;
    int   m_StartingPlayerHitPoints;

    /// <summary>
    /// These getters hold config values only after Awake has copied them.
    /// </summary>
    public Fix64 GameTime                 { get { return m_GameTime; } }
    public Fix64 RushPeriodTime           { get { return m_RushPeriodTime; } }
    public Fix64 RushRechargeSpeedMultiplier { get { return m_RushRechargeSpeedMultiplier;} }
    public Fix64 StartingMana             { get { return m_StartingMana;} }
    public Fix64 MaxMana                  { get { return m_MaxMana;} }
    public Fix64 BaseUnitMoveSpeed        { get { return m_BaseUnitMoveSpeed;} }
    public Fix64 FormationTime            { get { return m_FormationTime; } }
    public Fix64 TimePerPoint             { get { return m_TimePerPoint; } }
    public int StartingPlayerHitPoints    { get { return m_StartingPlayerHitPoints; } }


    [Space][Header ("Game Options")]
    [Tooltip("Make Units queue in their lane behind other friendly units?")]
    public bool m_MakeUnitsQueue;
    [Tooltip("Allow the player to place Block formations that overlap existing blocks?")]
    public bool m_AllowBlockOverlap;
    [Tooltip("What should happen when a Unit is placed on an occupied cell?")]
    public UnitPlacedOnOccupiedCellBehaviour m_UnitPlacedOnOccupiedCellBehaviour = UnitPlacedOnOccupiedCellBehaviour.SpawnWherePlaced;
    [Tooltip("When placing Units, should blocks make the cell 'occupied'?")]
    public bool m_BlocksMakeCellsOccupiedForUnitPlacement;
    [Tooltip("Upgrade all blocks in a row when the player completes the row?")]
    public bool m_UpgradeBlocksWhenCompleteRow = false;
    [Tooltip("Upgrade all blocks in a column when the player completes the column?")]
    public bool m_UpgradeBlocksWhenCompleteColumn = false;

    [Tooltip("When enabled, Units will stop to attack their own blocks instead of passing through")]
    public bool m_AttackOwnBlocks;


    [Space][Header ("Screen Links")]
    public GameCamera m_GameCamera;
    public TextMeshProUGUI m_OpponentNameText;
    public TextMeshProUGUI m_OpponentLevelText;

    public TauntController m_TauntController;

    public GameObject       m_VsIntroScreen;
    public GameObject       m_VsWaitingOpponentScreen;
    public GameObject       m_OpponentTimedOutPopup;

    [Space][Header ("Preload Prefabs")]
    public GameObject[] m_RegisterPrefabs;

    [Space][Header ("Audio")]
    public ISound           m_PlayerTakeDamageSound;



    /// <summary>
    /// Reads the config once, so later config changes do not reach these fields. It shows the
    /// waiting screen and hides the intro and results screens until WARMUP and EndGame swap them.
    /// </summary>
    private void Awake()
    {
        GameConfig gc = GlobalConfig.Instance.GetGameConfig();

        m_GameTime = gc.GameTime;
        m_RushPeriodTime = gc.RushPeriodTime;
        m_RushRechargeSpeedMultiplier = gc.RushRechargeSpeedMultiplier;
        m_StartingMana = gc.StartingMana;
        m_MaxMana = gc.MaxMana;
        m_BaseUnitMoveSpeed = gc.BaseUnitMoveSpeed;
        m_FormationTime = gc.FormationTime;
        m_TimePerPoint = gc.ManaRechargeRate;
        m_StartingPlayerHitPoints = gc.StartingPlayerHitPoints;

        m_VsIntroScreen.SetActive(false);
        m_VsWaitingOpponentScreen.SetActive(true);
        m_VsResultsScreen.SetActive(false);

    }

    /// <summary>
    /// Unsubscribes from the static packet events so they stop calling into a destroyed manager,
    /// and clears Player's cached references.
    /// </summary>
    void OnDestroy()
    {
        Player.ClearCachedPlayerReferences();

        ReadyPacket.OnReadyPacket -= OnPlayerReadyPacket;
        ReadyRequestPacket.OnReadyRequestPacket -= OnPlayerReadyRequestPacket;
    }

    /// <summary>
    /// Removing each handler before adding it keeps a single subscription even if this runs more
    /// than once on the same instance.
    /// </summary>
    void RegisterCallbacks()
    {
        ReadyPacket.OnReadyPacket -= OnPlayerReadyPacket;
        ReadyPacket.OnReadyPacket += OnPlayerReadyPacket;
        ReadyRequestPacket.OnReadyRequestPacket -= OnPlayerReadyRequestPacket;
        ReadyRequestPacket.OnReadyRequestPacket += OnPlayerReadyRequestPacket;
    }

    void Start()
    {
        // Set through the property so listeners see the first state.
        CurrentGamestate = GameState.LOADING;

        Player.ClearCachedPlayerReferences();

        RegisterCallbacks();

        BlockControl.s_Instance.LoadConfig();

        // Player details are a persistent structure, filled in as the player is loaded.
        for(int i=0, l = m_PlayerDetails.Length; i<l; i++)
        {
            m_PlayerDetails[i] = new PlayerDetails();

            // Set the default peer ID by id
            m_PlayerDetails[i].m_PeerId = i+1;
        }

        m_BlockPlacementIndicator.gameObject.SetActive(false);
        m_UnitPlacementIndicator.gameObject.SetActive(false);

        m_HasSentRushBeginEvent = false;
        m_HasSendFinalTimeWarningEvent = false;

        m_Simulation.Init();

        // set the initial random seed
        m_Simulation.SetRandomSeed(0);

        // A fresh VCR starts recording here, before any FixedUpdate, so the first GAME-state tick
        // already receives a recording VCR.
        m_VCR = new VCR();
        m_VCR.BeginRecording();

        // load initial prefabs so we don't get a big hit the first time we use them
        foreach(GameObject prefab in m_RegisterPrefabs)
            PreloadAsset(prefab);

        // preload player cards
        {
            // Warms both the preview and full prefab of each card in the local user's current deck
            // slot. Ids with no card assets are skipped.
            BrickWarsUser user = BrickWarsUser.GetLocalUser();
            {
                int[] deck = user.GetDeckCards(user.GetCurrentDeckSlot());
                foreach(int c in deck)
                {
                    var card = GlobalConfig.Instance.GetCardAssets(c);
                    if(card == null)
                        continue;
                    PreloadAsset(card.m_PreviewPrefab);
                    PreloadAsset(card.m_Prefab);
                }
            }
        }

    }

    /// <summary>
    /// Swaps in a playback VCR and overwrites both detail slots from it. If this runs before
    /// LOADING, SetupAIPlayer skips the AI, but LOADING still rewrites the local slot's fields from
    /// the current user.
    /// </summary>
    void BeginReplay( string replayName )
    {
        m_VCR = new VCR();
        m_VCR.BeginPlayback(replayName);

        m_PlayerDetails[0] = m_VCR.GetPlayerDetails(0);
        m_PlayerDetails[1] = m_VCR.GetPlayerDetails(1);
    }


    /// <summary>
    /// Writes the match just recorded, with both players' details, to a file of its own under the
    /// persistent data folder (one per match, named by its end time in UTC), which VCR.LoadRecording
    /// reads back from its full path.
    /// </summary>
    void SaveReplay()
    {
        // Both slots go into the VCR before saving, so the file carries the players' details,
        // which BeginReplay reads back through GetPlayerDetails.
        m_VCR.SetPlayerDetails(0, m_PlayerDetails[0]);
        m_VCR.SetPlayerDetails(1, m_PlayerDetails[1]);
        m_VCR.SaveRecording("Replay_" + DateTime.UtcNow.ToString("yyyyMMdd_HHmmss") + ".replay");
    }


    // getters
    public PlayerDetails GetPlayerDetailsWithPeerId(int peerId)
    {
        // Linear search over both slots. It returns the first slot with the given peer id, or null
        // when none matches.
        foreach(PlayerDetails d in m_PlayerDetails)
        {
            if(d.m_PeerId == peerId)
            {
                return d;
            }
        }
        return null;
    }


    /// <summary>
    /// Replaces the matching slot with the given object itself and marks that object ready, so the
    /// caller's instance becomes the slot. If no slot matches, nothing changes.
    /// </summary>
    public void SetPlayerDetailsByPeerId(int peerId, PlayerDetails details)
    {
        for(int index=0; index<m_PlayerDetails.Length; index++)
        {
            if(m_PlayerDetails[index].m_PeerId == peerId)
            {
                m_PlayerDetails[index] = details;
                m_PlayerDetails[index].m_IsReady = true;
                return;
            }
        }
    }


    /// <summary>
    /// Direct index, not a search: playerId must be 0 or 1, otherwise the array access throws
    /// IndexOutOfRangeException.
    /// </summary>
    public PlayerDetails GetPlayerDetailsWithPlayerId(int playerId)
    {
        return m_PlayerDetails[playerId];
    }

    /// <summary>
    /// Instantiating the prefab once up front is what warms it. Null prefabs, such as a card
    /// without a preview, are skipped.
    /// </summary>
    private void PreloadAsset(GameObject prefab)
    {
        if(prefab == null)
            return;

        m_LoadedWarmupAssets.Add( Instantiate(prefab) );
    }

    /// <summary>
    /// Runs at the top of every FixedUpdate, so preloaded instances last only until the first fixed
    /// step. The empty check keeps the later calls cheap.
    /// </summary>
    private void UnloadWarmupAssets()
    {
        if(m_LoadedWarmupAssets.Count == 0)
            return;

        foreach(GameObject go in m_LoadedWarmupAssets)
        {
            Destroy(go);
        }
        m_LoadedWarmupAssets.Clear();
    }

    /// <summary>
    /// attackingPlayer 0 damages player 1; any other value damages player 0, and the attacker
    /// scores the same amount. With DisableEndGame set, hit points are left alone but the board
    /// flash, shake, sound and wall indicator still play. A negative fromLane skips all of these
    /// effects.
    /// </summary>
    public void TakeDamage(int amountOfDamage, int attackingPlayer, int fromLane)
    {

        if(GlobalConfig.Debug.DisableEndGame == false)
        {
            if (attackingPlayer == 0)
            {
                m_Players[1].TakeDamage(amountOfDamage);
                m_Players[0].ScoreDamage(amountOfDamage);
            }
            else
            {
                m_Players[0].TakeDamage(amountOfDamage);
                m_Players[1].ScoreDamage(amountOfDamage);
            }
        }
        if (fromLane >= 0)
        {
            BoardScoreController.s_Instance.FlashBoard(attackingPlayer, fromLane);

            // Picks the wall row on the defender's side. Attacker 0 marks the last row (for
            // example, 10 rows gives row 9); attacker 1 marks row 0.
            int row = attackingPlayer == 0 ? GameBoard.s_Instance.TotalRows - 1 : 0;

            ScreenShake();
            if (m_PlayerTakeDamageSound != null)
                m_PlayerTakeDamageSound.Play(AudioManager.Instance, transform.position);


            var cell = GameBoard.s_Instance.GetCell(fromLane, row);
            // The indicator is parented under m_DynamicObjectsRoot and spawned at the cell's world
            // position with the damage amount.
            WallDamageIndicatorBehaviour indicator = Instantiate(GameManager.s_Instance.m_WallDamage, GameManager.s_Instance.m_DynamicObjectsRoot);
            
            indicator.Spawn(cell.transform.position, amountOfDamage);
        }


    }

    /// <summary>
    /// Records playerId as s_LocalPlayerID and uses that one index for the m_Players slot, the
    /// Player's id and the camera's viewpoint. The deck is built from the local user's current
    /// deck.
    /// </summary>
    Player CreateLocalPlayer(int playerId)
    {
        ConnectionLog.Msg(string.Format("CreateLocalPlayer({0})", playerId));

        BrickWarsUser user = BrickWarsUser.GetLocalUser();
        Deck deck = user.CreateCurrentDeck();

        s_LocalPlayerID = playerId;
        m_Players[s_LocalPlayerID] = Instantiate(m_PlayerPrefab).GetComponent<Player>();
        m_Players[s_LocalPlayerID].name = "Player [Local]";
        m_Players[s_LocalPlayerID].Init(s_LocalPlayerID, deck, true);
        m_GameCamera.SetPlayer(s_LocalPlayerID);
        return m_Players[s_LocalPlayerID];
    }

    /// <summary>
    /// Creates the Player in slot playerId with no deck and the non-local flag. It serves both
    /// network peers and the AI, which SetupAIPlayer converts afterwards.
    /// </summary>
    Player CreateRemotePlayer(int playerId)
    {
        ConnectionLog.Msg(string.Format("CreateRemotePlayer({0})", playerId));

        m_Players[playerId] = Instantiate(m_PlayerPrefab).GetComponent<Player>();
        m_Players[playerId].name = "Player [Remote]";
        m_Players[playerId].Init(playerId, null, false);
        return m_Players[playerId];
    }

    /// <summary>
    /// An AI is created unless ConnectionManager exists and reports a non-AI match, or a replay is
    /// playing. An offline scene with no ConnectionManager therefore gets one. The AI always takes
    /// slot 1 and peer id 2, and its persona comes from the local user's skill rating.
    /// </summary>
    void SetupAIPlayer()
    {
        bool isPlayingReplay = m_VCR != null && m_VCR.Playing;
        bool isExplicitPvp = ConnectionManager.Instance != null && ConnectionManager.Instance.IsVsAI == false;
        bool shouldMakeAI = !isExplicitPvp && !isPlayingReplay;

        if(shouldMakeAI)
        {
            Player ai = CreateRemotePlayer(1);
            ai.MakeAI();
            m_Players[1].m_IsAI = true;
            m_Players[1].name = "Player [AI]";
            m_PlayerDetails[1].m_IsAI = true;
            m_PlayerDetails[1].m_IsReady = false;
            m_PlayerDetails[1].m_PeerId = 2;

            BrickWarsUser user = BrickWarsUser.GetLocalUser();
            ai.m_AI.SetPersonaFromServer(user.SkillRating);
        }
    }

    /// <summary>
    /// With no ConnectionManager this falls back to peer 1, which maps the local player to slot 0
    /// and leaves slot 1 for the AI.
    /// </summary>
    int LocalPeerId
    {
        get
        {
            if (ConnectionManager.Instance != null)
            {
                return ConnectionManager.Instance.LocalPeerId;
            }
            else
            {
                Debug.Log("using 1 as peer id. should be in AI game. todo: assert");
                return 1;
            }
        }
    }

    /// <summary>
    /// The whole match loop runs on fixed steps. The HUD canvases follow the debug flags on every
    /// step.
    /// </summary>
    void FixedUpdate()
    {

        UnloadWarmupAssets();


        m_TopCanvasRoot.SetActive(GlobalConfig.Debug.ShowHUDTop);
        m_BottomCanvasRoot.SetActive(GlobalConfig.Debug.ShowHUDBottom);

        switch(CurrentGamestate)
        {
            case GameState.LOADING:
            {
                ConnectionLog.Msg("GameManager in GameState.LOADING");

                //Ensure this is reset per new LOADING cycle
                m_HasSentRushBeginEvent = false;
                m_HasSendFinalTimeWarningEvent = false;

                // An invalid peer id of -1 exits the game before any player is created.
                if (LocalPeerId == -1)
                {
                    ConnectionLog.Msg("Connection issue, Invalid local peer id in Game Loading State.");
                    ExitGame();
                    break;
                }

                // Peer ids start at 1 and slots at 0, so peer 2 becomes slot 1.
                CreateLocalPlayer(LocalPeerId - 1);

                BrickWarsUser user = BrickWarsUser.GetLocalUser();
                // Fills the local slot from the signed-in user and marks it ready, so only the
                // other slot can hold the wait state open.
                PlayerDetails playerDetails = GetPlayerDetailsWithPeerId(LocalPeerId);
                playerDetails.m_AvatarId = user.AvatarId;
                playerDetails.m_IsReady = true;
                playerDetails.m_PlayerId = user.PlayerId;
                playerDetails.m_SkillRating = user.SkillRating;
                playerDetails.m_PlayerName = user.DisplayName;
                playerDetails.m_Level = user.CurrentLevel;
                playerDetails.m_Stats.m_WinCount = user.WinCount;
                playerDetails.m_Stats.m_LoseCount = user.LoseCount;
                playerDetails.m_Stats.m_DrawCount = user.DrawCount;
                playerDetails.m_Stats.m_EloScore = user.SkillRating;

                // A new list on each LOADING pass, with one entry per deck id carrying the user's
                // level for that card.
                playerDetails.m_Deck = new List<GameManager.PlayerDetails.Card>();
                int[] decklistIds = user.GetDeckCards(user.GetCurrentDeckSlot());
                foreach(int id in decklistIds)
                {
                    playerDetails.m_Deck.Add( new PlayerDetails.Card{m_Id=id, m_Level=user.GetCardLevel(id)} );
                }

                //In this game mode we always want an extra player for the AI
                //This will only happen if we are running a LocalGame that does not have both players - ie running Single Player
                SetupAIPlayer();

                // A delay of 0 sends the first ReadyRequest round on the next step, and the
                // timeout starts counting from here.
                CurrentGamestate = GameState.WAIT_FOR_PLAYERS_TO_READY;
                m_ReadyMessageDelay = 0.0f;
                m_waitingTimer = m_waitingTimeout;

                ConnectionLog.Msg(string.Format("GameManager change to {0}", CurrentGamestate.ToString()));
            }
            break;

            case GameState.WAIT_FOR_PLAYERS_TO_READY:
            {
                // Start a timeout for waiting on the other player to boot
                m_waitingTimer -= Time.fixedDeltaTime;

                // If we've maxed the timer, then we've lost the opponent
                if(m_waitingTimer <= 0.0f)
                {
                    // OPPONENT_TIMED_OUT has an empty case, so the loop stops advancing here. With
                    // the default 5 s timeout and a 0.02 s fixed step, this happens after 250
                    // steps.
                    OnOpponentTimeOut();
                    break;
                }

                // If we're a network match then we need to do some more stuff here.
                if (ConnectionManager.Instance != null)
                {
                    // With no ConnectionManager, no requests are sent, and the wait relies on the
                    // slots being ready already.
                    m_ReadyMessageDelay -= Time.fixedDeltaTime;

                    // Otherwise spam everyone who isn't ready and ask them to get ready
                    if (m_ReadyMessageDelay <= 0.0f)
                    {
                        // Sends one ReadyRequest per unready, non-AI slot, addressed by that
                        // slot's peer id and the current match id. Receivers ignore requests not
                        // addressed to their own peer id.
                        for(int index=0, l=m_PlayerDetails.Length; index<l; index++)
                        {
                            if (m_PlayerDetails[index].m_IsReady == false)
                            {
                                //Don't send this to the AI - they are always ready
                                if(m_PlayerDetails[index].m_IsAI == true)
                                    continue;

                                ReadyRequestPacket packet = new ReadyRequestPacket();
                                packet.m_PeerId = m_PlayerDetails[index].m_PeerId;
                                packet.m_MatchId = ConnectionManager.Instance.CurrentMatchId;

                                ConnectionManager.Instance.SendToPeers(packet);
                                ConnectionLog.Msg(string.Format("GameManager - Sending readyRequst to peer {0} (matchId '{1}')", m_PlayerDetails[index].m_PeerId, ConnectionManager.Instance.CurrentMatchId));
                            }
                        }

                        // Half a second between rounds, so ten rounds fit in the default 5 s
                        // timeout.
                        m_ReadyMessageDelay = 0.5f;
                    }
                }


                // Scan for anyone that's not ready even after these messages
                foreach(PlayerDetails playerDetail in m_PlayerDetails)
                {
                    // This return leaves FixedUpdate entirely, so nothing below runs until a later
                    // step finds every slot ready.
                    if (playerDetail.m_IsReady == false)
                    {
                        return;
                    }
                }

                // Everyone is in the game, so do synchronisation arrangements from here
                ConnectionLog.Msg("GameManager - All players ready");

                // Set the AI deck list

                foreach(Player p in m_Players)
                {
                    // An AI slot gets no deck from LOADING or from a ready packet, so its list is
                    // copied here from the AI Player's current cards, using that Player's id as
                    // the slot index.
                    if(p.m_IsAI == true)
                    {
                        PlayerDetails enemyDetails = m_PlayerDetails[p.PlayerID];
                        enemyDetails.m_Deck = new List<PlayerDetails.Card>();
                        foreach(Deck.Card card in p.CurrentDeck.m_Cards)
                        {
                            enemyDetails.m_Deck.Add( new PlayerDetails.Card{m_Id=card.CardId, m_Level=card.Level} );
                        }
                    }
                }

                // Both players' block generators get the same seed, 0.
                m_Players[0].SetBlockRandomSeed(0);
                m_Players[1].SetBlockRandomSeed(0);

                {
                    // The local hand fills the unit buttons and the next-unit slot. The opponent's
                    // avatar and level come from the remote Player, so a remote or AI Player must
                    // exist by this point.
                    Player localPlayer = m_Players[s_LocalPlayerID];

                    // Populate the UI
                    localPlayer.CurrentHand.PopulateUI(ref m_UnitButtons, ref m_NextUnit);

                    {
                        Player remotePlayer = Player.GetRemotePlayer();

                        m_OpponentAvatar.AvatarId = remotePlayer.PlayerAvatarId;

                        m_OpponentLevelText.text = "Level " + remotePlayer.PlayerLevel;

                        CurrentGamestate = GameState.WARMUP;

                        ConnectionLog.Msg(string.Format("GameManager change to {0}", CurrentGamestate.ToString()));
                    }
                }
            }
            break;

            case GameState.WARMUP:
            {
                // The first arena's id is used when no arena is set.
                int arenaId = Identifiers.ArenaId_Begin;
                if (VsMatch.Instance.m_CurrentArena != null)
                {
                     arenaId = VsMatch.Instance.m_CurrentArena.ArenaId;
                }

                // Reports the game-start analytics event with the arena id chosen above.
                new BrickWars.Analytics.Events.matchmaking().Submit(BrickWars.Analytics.Events.matchmaking.event_type.game_start, arenaId);

                m_VsIntroScreen.SetActive(true);
                m_VsWaitingOpponentScreen.SetActive(false);
                // Keeps the screen awake for the match; EndGame restores the system setting.
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                VsMatch.Instance.OnStartedMatch (() => { });
                // WARMUP lasts a single fixed step before GAME.
                CurrentGamestate = GameState.GAME;
                ConnectionLog.Msg(string.Format("GameManager change to {0}", CurrentGamestate.ToString()));
            }
            break;

            case GameState.GAME:

                // The debug SimulationTimeScale scales the delta passed to the tick; for example,
                // 2 passes twice the fixed step.
                if(m_Simulate)
                   m_Simulation.Tick(m_VCR, Time.fixedDeltaTime * GlobalConfig.Debug.SimulationTimeScale);

                // With DisableEndGame set, none of the end or warning checks below run, so the
                // match never ends by itself.
                if(GlobalConfig.Debug.DisableEndGame == false)
                {
                    // Hit points are checked before the clock. EndGame decides the result from hit
                    // points whichever check triggers it.
                    if (m_Players[0].HitPoints <= 0 || m_Players[1].HitPoints <= 0)
                    {
                        EndGame();
                        break;
                    }

                    Fix64 timeRemaining = m_Simulation.GetGameTimeRemaining();

                    if (timeRemaining <= Fix64.Zero)
                    {
                        EndGame();
                        break;
                    }

                    // For example, with a rush period of 60, the rush UI fires on the first step
                    // at or below 60 s left and the final warning at or below 30 s. A rush period
                    // under 30 reverses their order.
                    if (m_HasSentRushBeginEvent == false && timeRemaining <= m_RushPeriodTime)
                    {
                        TriggerRushPeriodUI();
                        m_HasSentRushBeginEvent = true;
                    }

                    if (m_HasSendFinalTimeWarningEvent == false && timeRemaining <= (Fix64)30L)
                    {
                        TriggerTimeWarningUI();
                        m_HasSendFinalTimeWarningEvent = true;
                    }
                }
                break;

            case GameState.PAUSED:
                break;

            case GameState.GAME_OVER:
                break;

            case GameState.OPPONENT_TIMED_OUT:
                break;
        }

    }

    /// <summary>
    /// Closes network connections first, then leaves through VsMatch when it exists, otherwise
    /// loads the front end scene directly. The state is set to GAME_OVER last, after which
    /// FixedUpdate's case does nothing.
    /// </summary>
    public void ExitGame()
    {
        ConnectionLog.Msg("GameManager - ExitGame()");

        if(ConnectionManager.Instance != null)
            ConnectionManager.Instance.CloseConnections("ExitGame()");

        if (VsMatch.Instance != null)
        {
            VsMatch.Instance.OnExitGame ();
        }
        else
        {
            LoadingScreen.Instance.TransitionToScene("FrontEnd/scn_FrontEnd", true);
        }

        CurrentGamestate = GameState.GAME_OVER;
    } // ExitGame

    /// <summary>
    /// Stops the match loop, since the OPPONENT_TIMED_OUT case is empty, and shows the popup.
    /// </summary>
    void OnOpponentTimeOut()
    {
        CurrentGamestate = GameState.OPPONENT_TIMED_OUT;
        m_OpponentTimedOutPopup.SetActive(true);
    }

    /// <summary>
    /// Lazy lookup, cached after the first success. If no GameManager exists it returns null and
    /// searches again on the next access.
    /// </summary>
    public static GameManager s_Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<GameManager>();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Direct index like GetPlayerDetailsWithPlayerId; the slot may be null before that player is
    /// created.
    /// </summary>
    public Player GetPlayerWithId( int playerId )
    {
        return m_Players[playerId];
    }

    /// <summary>
    /// Sets the Simulation's clock, the same one the GAME-state end checks and RechargeMultiplier
    /// read.
    /// </summary>
    public void SetGameTime(Fix64 secondsLeft)
    {
        m_Simulation.SetGameTimeRemaining(secondsLeft);
    }

    Fix64 GetGameTime()
    {
        return m_Simulation.GetGameTimeRemaining();
    }

    /// <summary>
    /// With DisableEndGame set this returns false even after ExitGame or EndGame has set GAME_OVER.
    /// </summary>
    public bool IsGameOver()
    {
        if(GlobalConfig.Debug.DisableEndGame)
            return false;

        return CurrentGamestate == GameState.GAME_OVER;
    }

    /// <summary>
    /// Only strictly below the rush period returns the boost. With a rush period of 60, 59.9 s left
    /// gives m_RushRechargeSpeedMultiplier, while exactly 60 still gives 1.
    /// </summary>
    public Fix64 RechargeMultiplier
    {
        get
        {
            if( GetGameTime() < m_RushPeriodTime )
            {
                return m_RushRechargeSpeedMultiplier;
            }
            return Fix64.One;
        }
    }

    /// <summary>
    /// -1 means no leader: either slot is missing, or hit points are equal, for example 3 and 3.
    /// </summary>
    public int GetPlayerInLead()
    {
        if (m_Players[0] == null || m_Players[1] == null) {
            return -1;
        }

        if (m_Players [0].HitPoints > m_Players [1].HitPoints) {
            return 0;
        }
        else if (m_Players [0].HitPoints < m_Players [1].HitPoints) {
            return 1;
        }

        return -1;
    }

    /// <summary>
    /// Restores the sleep setting and sets GAME_OVER, tells every Unit OnGameEnd (receivers are
    /// optional), saves the replay, then shows the results screen and reports the result to
    /// VsMatch.
    /// </summary>
    private void EndGame()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        CurrentGamestate = GameState.GAME_OVER;

        // Broadcast that the game is over
        Unit [] units = FindObjectsOfType<Unit>();
        foreach (Unit unit in units)
        {
            unit.BroadcastMessage("OnGameEnd", SendMessageOptions.DontRequireReceiver);
        }

        SaveReplay();
        {
            int leadingPlayerIndex = GetPlayerInLead();

            {
                // Draw unless someone leads. A leader equal to the local Player's id gives Win;
                // one equal to the remote Player's id gives Lose.
                Constants.Result result = Constants.Result.Draw;

                if (leadingPlayerIndex != -1 && leadingPlayerIndex == Player.GetLocalPlayer().PlayerID)
                {
                    result = Constants.Result.Win;
                }
                if (leadingPlayerIndex != -1 && leadingPlayerIndex == Player.GetRemotePlayer().PlayerID)
                {
                    result = Constants.Result.Lose;
                }

                MusicPlayer.Instance.StopPlayback(1.0f);
                m_VsResultsScreen.gameObject.SetActive(true);
                VsResultsManager screenMan =  m_VsResultsScreen.GetComponent<VsResultsManager>();
                screenMan.Play(result);
                VsMatch.Instance.OnCompletedMatch (result);
            }
        }
    }

    /// <summary>
    /// Only activates the element and does nothing when none is assigned. Nothing here hides it
    /// again.
    /// </summary>
    public void TriggerRushPeriodUI()
    {
        if (m_ActivateRushUIElement)
            m_ActivateRushUIElement.SetActive(true);
    }

    public void TriggerTimeWarningUI()
    {
        if (m_ActivateTimeWarningUIElement)
            m_ActivateTimeWarningUIElement.SetActive(true);
    }

    /// <summary>
    /// Incoming turns go straight to the Simulation, whatever the current state.
    /// </summary>
    public void OnTurnPacket(TurnPacket turnPacket)
    {
        m_Simulation.OnRecvTurn(turnPacket);
    }

    // Client is requesting that we send out our player details to all clients

    // Event Called by clients
    public void OnPlayerReadyRequestPacket(ReadyRequestPacket readyRequestPacket)
    {
        // Checks run in this order: addressed to this peer, past LOADING, same match, local Player
        // exists. Because the packet's peer id must equal the local one, the slot looked up below
        // is the local player's own, and it is broadcast to all peers.
        ConnectionLog.Msg(string.Format("GameManager - Received readyRequestPacket from peerId '{0}'", readyRequestPacket.m_PeerId));

        // Only handle packets that are for us
        if (readyRequestPacket.m_PeerId != ConnectionManager.Instance.LocalPeerId)
        {
            return;
        }

        if ((int)CurrentGamestate < (int)GameState.WAIT_FOR_PLAYERS_TO_READY)
        {
            ConnectionLog.Msg(string.Format("GameManager - Ignore readyRequest, currenty in state '{0}'", CurrentGamestate));
            return;
        }

        if (readyRequestPacket.m_MatchId != ConnectionManager.Instance.CurrentMatchId)
        {
            ConnectionLog.Msg(string.Format("Ignore ReadyRequest, wrong match ({0} != {1}", readyRequestPacket.m_MatchId, ConnectionManager.Instance.CurrentMatchId));
            return;
        }

        // Encapsulate our player details about us, because we are asked
        PlayerDetails thisPlayerDetails = GetPlayerDetailsWithPeerId(readyRequestPacket.m_PeerId);

        // If we don't have a local player then we can't reply to this packet yet - just ignore it
        if (Player.GetLocalPlayer() == null)
        {
            ConnectionLog.Msg("Ignore ReadyRequest, have no local player for " + thisPlayerDetails.m_PlayerName + " (GameState: " + CurrentGamestate + ")");
            return;
        }

        // We should also tell all the peers that we are ready too, in case they missed that memo
        ReadyPacket readyPacket = new ReadyPacket();
        readyPacket.m_Content = thisPlayerDetails;
        readyPacket.m_MatchId = ConnectionManager.Instance.CurrentMatchId;

        ConnectionLog.Msg(string.Format("GameManager - Local ({0}) responding to ReadyRequest (peer {1}, match {2}", thisPlayerDetails.m_PlayerName, readyPacket.m_Content.m_PeerId, ConnectionManager.Instance.CurrentMatchId));
        ConnectionManager.Instance.SendToPeers(readyPacket);
    }

    // Event Called by clients
    public void OnPlayerReadyPacket(ReadyPacket readyPacket)
    {
        // Award this player details to an existing player
        PlayerDetails peerPlayerDetails = GetPlayerDetailsWithPeerId(readyPacket.m_Content.m_PeerId);
        // The slot is looked up before the match check, but a packet for another match changes
        // nothing.
        if (readyPacket.m_MatchId != ConnectionManager.Instance.CurrentMatchId)
        {
            ConnectionLog.Msg(string.Format("Ignore Ready Packet, wrong match id ({0} != {1}", readyPacket.m_MatchId, ConnectionManager.Instance.CurrentMatchId));
            return;
        }


        //Don't overwrite the user data with their own data
        //Don't ignore it either in case we missed the initial notification of their readiness
        if (peerPlayerDetails.m_IsReady == true)
        {
            ConnectionLog.Msg(string.Format("Ignore ready packet from {0}({1}), already ready", peerPlayerDetails.m_PeerId, peerPlayerDetails.m_PlayerName));
            return;
        }

        // The sender's record replaces the slot and is marked ready, then a remote Player is
        // created in slot peer id minus one. The already-ready check above keeps repeated replies
        // from creating a second Player.
        SetPlayerDetailsByPeerId(readyPacket.m_Content.m_PeerId, readyPacket.m_Content);

        CreateRemotePlayer(peerPlayerDetails.m_PeerId-1);

        ConnectionLog.Msg(string.Format("GameManager - {0} ({1}) is now ready", readyPacket.m_Content.m_PeerId, readyPacket.m_Content.m_PlayerName));
    }

    /// <summary>
    /// Does nothing when the main camera has no Shake component.
    /// </summary>
    public void ScreenShake()
    {
        Shake cameraShake = Camera.main.GetComponent<Shake>();
        if (cameraShake)
            cameraShake.Begin();
    }

    public void RemoveDeployMarker(int playerId, int markerId)
    {
        // Only objects tagged "UnitDeployMarker" are searched. Markers are made only for the local
        // player's own deploys and numbered by this game alone, so the opponent's marker ids (from the
        // other game) name none of them.
        if (playerId != s_LocalPlayerID)
            return;

        // Every tagged object whose marker has this id is destroyed, not just the first. Objects
        // without a UnitDeployMarker component are skipped.
        GameObject[] markers = GameObject.FindGameObjectsWithTag("UnitDeployMarker");
        foreach (GameObject go in markers)
        {
            UnitDeployMarker deploy = go.GetComponent<UnitDeployMarker>();
            if (deploy && deploy.MarkerID == markerId)
            {
                Destroy(go);
            }
        }
    }

    public TauntController GetTauntController()
    {
        return m_TauntController;
    }

   /// <summary>
   /// The cancel analytics event is sent only when an arena is known; ExitGame runs either way.
   /// </summary>
   public void UI_CancelWaitForOpponent()
    {
        if (VsMatch.Instance && VsMatch.Instance.m_CurrentArena != null)
        {
            new BrickWars.Analytics.Events.matchmaking().Submit(BrickWars.Analytics.Events.matchmaking.event_type.cancel, VsMatch.Instance.m_CurrentArena.ArenaId);
        }
        ExitGame();
    }
}
