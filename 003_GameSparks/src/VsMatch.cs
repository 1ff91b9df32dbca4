/*
 * Tracks one versus match across scene loads as a singleton that is found or created on first use.
 * OnStartedMatch resets the block counters and the special-block schedule, builds the match
 * analytics record, subscribes to unit placement and scoring, and asks the backend to begin the
 * game. OnBlockDestroyed and the unit events then update the counts during play. OnCompletedMatch
 * unsubscribes and reports the result to the backend; in its callback it fills and submits the
 * analytics and raises OnGameComplete. OnExitGame returns to the front end. OnStartedChallenge
 * must come before OnCompletedMatch for a result to carry a challenge id.
 */
using UnityEngine;
using System;
using TMPro;
using BrickWars.Analytics.Events;



public class VsMatch : MonoBehaviour
{
	public delegate void GameCompleteEvent();

	// Persistent state we want to keep between scenes
	static VsMatch	s_Match;

	// Configuration properties
	[Tooltip("The arena the player is currently in/entering.")]
    public ArenaDetails	m_CurrentArena;

	// Misc fields
	private string m_ChallengeInstanceId;

	public Boolean ArenaSelectOnExit = true;
	
	// State variables
	private int		m_NormalBlocksDestroyed;
	private int		m_SpecialBlocksDestroyed;
	private int		m_SpecialBlockSequence;
	/// <summary>
	/// The arena unlocked by the last completed match, or 0 for none; OnExitGame uses it.
	/// </summary>
	private int		m_UnlockedArenaId = 0;

	private match	m_MatchAnalytic;
	
	public event	GameCompleteEvent		OnGameComplete;
	
	// INITIALIZATION ==========================================================

	// Property for accessing the persistent singleton instance
	public static VsMatch	Instance
	{
		get
		{
			// Finds an existing VsMatch in the scene or creates one on a new GameObject; Start
			// then makes it persist.
			if ( s_Match == null )
			{
				s_Match = FindObjectOfType<VsMatch>();
				if ( s_Match == null )
				{
					s_Match = new GameObject("VsMatch", typeof(VsMatch)).GetComponent<VsMatch>();
				}
			}
			return s_Match;
		}
	}


	void Start()
	{
		// Make scene-persistent
		this.transform.SetParent(null);
		// DontDestroyOnLoad only works on root objects, which is why the object is unparented
		// first.
		DontDestroyOnLoad(this);
	}
	
	// ON GAME EVENTS ==========================================================
	
	public void OnEnteringArena( ArenaDetails arenaDetails )
	{
		m_CurrentArena = arenaDetails;
	}

	public void OnStartedMatch( Action onReady)
	{
		m_NormalBlocksDestroyed = 0;
		m_SpecialBlocksDestroyed = 0;
		m_SpecialBlockSequence = 0;

        // create analytics data for the match
        var localPlayerDetails = Player.GetLocalPlayer().PlayerDetails;
        var remotePlayerDetails = Player.GetRemotePlayer().PlayerDetails;
        m_MatchAnalytic = new match(localPlayerDetails, remotePlayerDetails);

        // capture events for unit cards

        Unit.OnUnitPlaced -= OnCardUsed;
        // Removing the handlers before adding them keeps one subscription each if OnStartedMatch
        // runs again without OnCompletedMatch, so cards are not counted twice.
        Unit.OnUnitScored -= OnCardScore;        
        Unit.OnUnitPlaced += OnCardUsed;
        Unit.OnUnitScored += OnCardScore;

        // Without an arena, the first arena id, 5000, is used.
        if (m_CurrentArena == null)
            m_CurrentArena = GlobalConfig.Instance.GetArenaDetails(Identifiers.ArenaId_Begin);
        if (m_CurrentArena != null)
        {
			// onReady runs only from the backend's GameBegin callback, so it is never called when
			// no arena is found.
			Backend.Instance.GameBegin(m_CurrentArena.ArenaId, () => 
			{
				if (onReady != null) 
				{
					onReady ();
				}
			});
		
			// The entry-cost analytics event is sent right away, without waiting for GameBegin to
			// answer.
			new spend_arena_entry(
				spend.currency.coins, 
				m_CurrentArena.CostOfEntry, 
				m_CurrentArena.ArenaId).Submit();
        }
    }

	public void OnStartedChallenge( string challengeId )
	{
		// Store away the challengeId allowing GameOver method to send up correctly
		m_ChallengeInstanceId = challengeId;
	}

	public void OnCompletedMatch( Constants.Result result )
	{
        Unit.OnUnitPlaced -= OnCardUsed;
        Unit.OnUnitScored -= OnCardScore;

        if (m_CurrentArena == null)
			m_CurrentArena = GlobalConfig.Instance.GetArenaDetails(Identifiers.ArenaId_Begin);

		// The opponent id is empty when there is no remote player, the player id for a human, and
		// the persona id as text for an AI.
		string opponentId = "";
		Player remotePlayer = Player.GetRemotePlayer();
		if (remotePlayer != null && !remotePlayer.m_IsAI)
		{
			opponentId = remotePlayer.PlayerDetails.m_PlayerId;
		}
		if (remotePlayer != null && remotePlayer.m_IsAI)
		{
			opponentId = remotePlayer.m_AI.PersonaID.ToString();
		}

        int skillRating = remotePlayer.SkillRating;
		
		// The challenge id is passed now, so clearing the field after this call does not affect
		// this report.
		Backend.Instance.GameComplete(m_CurrentArena.ArenaId, m_NormalBlocksDestroyed, m_SpecialBlocksDestroyed, result, opponentId, skillRating, m_ChallengeInstanceId, 
			( PlayerRewardUpdate reward ) => 
			{
                switch(result)
                {
                    case Constants.Result.Win:
                        m_MatchAnalytic.player.wins++;
                        m_MatchAnalytic.opponent.losses++;
                        break;
                    case Constants.Result.Lose:
                        m_MatchAnalytic.player.losses++;
                        m_MatchAnalytic.opponent.wins++;
                        break;
                    case Constants.Result.Draw:
                        m_MatchAnalytic.player.draws++;
                        m_MatchAnalytic.opponent.draws++;
                        break;
                }

                m_UnlockedArenaId = reward.m_UnlockedArenaId;

                var coinCount = reward.GetCurrencyCount(Constants.CoinId);
                var gemCount = reward.GetCurrencyCount(Constants.GemsId);

                // Earn events are sent only for currencies whose count is nonzero.
                if (coinCount != 0)
                {
                    new earn_arena(Constants.CoinId, coinCount, m_CurrentArena.ArenaId).Submit();
                }
                if (gemCount != 0)
                {
                    new earn_arena(Constants.GemsId, gemCount, m_CurrentArena.ArenaId).Submit();
                }

                m_MatchAnalytic.SetResult(result);
                m_MatchAnalytic.arena_xp_earn = reward.m_ArenaXP;
                m_MatchAnalytic.normal_bricks_earn = reward.GetItemCount(Constants.NormalBlockInventoryId);
                m_MatchAnalytic.mana_bricks_earn = reward.GetItemCount(Constants.ManaBlockInventoryId);
                m_MatchAnalytic.Submit();

                if (OnGameComplete != null)
                {
                    OnGameComplete();
                }
            });
		
		// Reset the challenge ID if this was a challenge game
		// If it was, this doesn't get reset and future games (e.g. Arena) will get submitted against that challengeId erroneously		
		m_ChallengeInstanceId = String.Empty;
	}

	public void OnExitGame()
	{
		LoadingScreen.Instance.TransitionToScene("FrontEnd/scn_FrontEnd", true, ()=>
		{
			// With ArenaSelectOnExit false, the front end loads but no screen is opened.
			if(ArenaSelectOnExit == false)
				return;

			BattleScreen battle_screen = FindObjectOfType<BattleScreen>();
			if (battle_screen != null)
			{
				battle_screen.UI_ArenaSelect();
                // Only a nonzero unlocked arena starts the unlock sequence, after arena select
                // opens.
                if (m_UnlockedArenaId != 0)
                {
                    battle_screen.TriggerUnlockArenaSequence(m_UnlockedArenaId);
                }
			}
		});
	}

    public void OnCardScore( Unit unit )
    {
        // Ownership compares the unit's owner with the local player's id. m_MatchAnalytic must
        // already exist from OnStartedMatch.
        bool isOwnCard = unit.m_Owner == Player.GetLocalPlayer().PlayerID;
        m_MatchAnalytic.AddCardWin(isOwnCard, unit.m_CardId, unit.m_CardLevel);
	}

    public void OnCardUsed( Unit unit )
    {
        bool isOwnCard = unit.m_Owner == Player.GetLocalPlayer().PlayerID;
        m_MatchAnalytic.AddCardUsed(isOwnCard, unit.m_CardId, unit.m_CardLevel);
    }

    public void OnBlockDestroyed( Deck.Card card, int destroyedByPlayerId )
	{
		// Only count the blocks destroyed by the local player
		if ( destroyedByPlayerId != Player.GetLocalPlayer().PlayerID )
		{
			return;
		}
		
		// Mana blocks count as special and move the special-block schedule on by one.
		if ( card.CardId == Constants.ManaBlockId )
		{
			// Special block
			++m_SpecialBlocksDestroyed;
			AdvanceSpecialBlockSequence();
		}
		else
		{
			// Normal block
			++m_NormalBlocksDestroyed;
		}
	}

	/// <summary>
	/// Compares elapsed game time with the schedule entry at the current sequence index. For
	/// example, schedule [30, 90] at index 1, with 180 total and 80 remaining, gives 100 elapsed,
	/// so a block is due. Past the end of the schedule the target is Int32.MaxValue, so nothing is
	/// ever due.
	/// </summary>
	public Boolean IsSpecialBlockDue()
	{
		// Get game config
		GameConfig	gameConfig = GlobalConfig.Instance.GetGameConfig();

		// Work out relevant times
		Int32 timeForNextSpecial = Int32.MaxValue;
		// Both times are converted to whole Int32 values before elapsed time is worked out.
		Int32 totalGameTime = (Int32)(long)gameConfig.GameTime;
		Int32 gameTimeRemaining = (Int32)(long)GameManager.s_Instance.m_Simulation.GetGameTimeRemaining();
		Int32 elapsedTime = totalGameTime - gameTimeRemaining;
		if ( m_SpecialBlockSequence < gameConfig.SpecialBlockSchedule.Length )
		{
			timeForNextSpecial = gameConfig.SpecialBlockSchedule[m_SpecialBlockSequence];
		}

		// Have we reached it yet?
		return elapsedTime >= timeForNextSpecial;
	}

	// Call when the special block is placed
	public void AdvanceSpecialBlockSequence()
	{
		++m_SpecialBlockSequence;
	}

}
