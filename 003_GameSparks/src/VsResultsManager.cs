/*
 * Fills the end-of-match results screen and keeps its timeline in step with the reward data. Play
 * subscribes to reward updates, clears the stored reward, fills names, avatars, clamped scores,
 * win markers and the result label, and plays a win or lose sting. The timeline calls
 * AnimEventCallback_WaitForResults, which pauses it if no reward has arrived. OnGetReward stores
 * the reward, fills the reward panel and resumes the timeline. OnDone leaves the game.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Playables;
using TMPro;

public class VsResultsManager : MonoBehaviour 
{
    [Header("Local Player")]
    public GameObject            m_LocalPlayerWinObject;
    public TextMeshProUGUI       m_LocalPlayerName;
    public AvatarImage           m_LocalPlayerAvatar;
    public TextMeshProUGUI       m_LocalPlayerScore;

    [Header("Remote Player")]
    public GameObject            m_RemotePlayerWinObject;
    public TextMeshProUGUI       m_RemotePlayerName;
    public AvatarImage           m_RemotePlayerAvatar;
    public TextMeshProUGUI       m_RemotePlayerScore;

    [Header("Common")]
    public TextMeshProUGUI       m_ResultText;
    public TextMeshProUGUI       m_CoinAwardText;
    public TextMeshProUGUI       m_ArenaXPAwardedText;
    public TextMeshProUGUI       m_SpecialBlocksAwardedText;
    public TextMeshProUGUI       m_NormalBlocksAwardedText;
    public TextMeshProUGUI       m_MainRewardNameText;
    public Image                 m_MainRewardIcon;
    public Image                 m_MainRewardIconLose;
    public GameObject            m_RewardGlowObject;
    public PlayableDirector      m_ScreenAnimationDirector;

    [Header("Audio")]
    public ISound                m_PlayerWinSting;
    public ISound                m_PlayerLoseSting;

    [Header("GameObject Links")]
    public GameObject            m_ChestSlotsFullObject;
    public GameObject            m_MainRewardContainerObject;
    public GameObject            m_MainRewardLoseObject;

    /// <summary>
    /// Null from Play until a reward arrives; the pause callback checks it.
    /// </summary>
    private PlayerRewardUpdate  m_Reward;
    /// <summary>
    /// Set only when the timeline was paused, so OnGetReward resumes only a timeline that it
    /// stopped; a reward that arrives early leaves the running timeline alone.
    /// </summary>
    private bool                m_WaitingForReward;

    /// <summary>
    /// Set by Play and read by PopulateUI to choose the panel when no chest was won.
    /// </summary>
    private Constants.Result     m_Result;

    public void AnimEventCallback_WaitForResults()
    {
        // If the reward is already here, the timeline keeps running.
        if(m_Reward == null)
        {
            m_ScreenAnimationDirector.Pause();
            m_WaitingForReward = true;
        }
    }

    void OnGetReward(PlayerRewardUpdate reward)
    {
        m_Reward = reward;

        PopulateUI(reward);

        if(m_WaitingForReward)
        {
            m_WaitingForReward = false;
            m_ScreenAnimationDirector.Resume();
        }
    }

    void OnDestroy()
    {
        // Unsubscribes from the static event so that it no longer calls into this destroyed
        // component.
        PlayerRewardUpdate.OnRewardUpdated -= OnGetReward;
    }

    void PopulateUI(PlayerRewardUpdate showReward)
    {    
        m_CoinAwardText.text = "+" + showReward.GetCurrencyCount(Constants.CoinId).ToString();

        // Zero or negative XP gets no plus sign: 0 shows "0" and -5 shows "-5".
        m_ArenaXPAwardedText.text = (showReward.m_ArenaXP <= 0 ? "" : "+") + showReward.m_ArenaXP.ToString();

        m_SpecialBlocksAwardedText.text = "+" + showReward.GetItemCount(Constants.ManaBlockInventoryId).ToString();
        m_NormalBlocksAwardedText.text = "+" + showReward.GetItemCount(Constants.NormalBlockInventoryId).ToString();

        if(m_RewardGlowObject != null)
        {
            m_RewardGlowObject.SetActive( showReward.m_ChestId > 0 );
        }

        // There are three cases. A chest ID above zero shows the chest's name and side sprite. No
        // chest after a loss or draw shows the lose object. No chest after a win shows the
        // chest-slots-full object.
        if(showReward.m_ChestId > 0)
        {
            ChestDetails    chestDetails = GlobalConfig.Instance.GetChestDetails(showReward.m_ChestId);
            m_MainRewardNameText.text = chestDetails.Name ;
            m_MainRewardIcon.sprite = chestDetails.SpriteSide ;

            m_MainRewardIcon.gameObject.SetActive(true);
            m_MainRewardIconLose.gameObject.SetActive(false);
            
            m_MainRewardNameText.gameObject.SetActive(true);

            m_ChestSlotsFullObject.SetActive(false);
            m_MainRewardContainerObject.SetActive(true); 
            m_MainRewardLoseObject.SetActive(false);
        }
        else if(m_Result == Constants.Result.Lose ||  m_Result == Constants.Result.Draw)
        {
         

            m_MainRewardIcon.gameObject.SetActive(false);
            m_MainRewardIconLose.gameObject.SetActive(false);
            
            m_MainRewardNameText.gameObject.SetActive(false);

            m_ChestSlotsFullObject.SetActive(false);
            m_MainRewardContainerObject.SetActive(true);

            //Show lose/draw
            m_MainRewardLoseObject.SetActive(true);
        }
        else
        {
            m_MainRewardIcon.gameObject.SetActive(false);
            m_MainRewardIconLose.gameObject.SetActive(false);
            
            m_MainRewardNameText.gameObject.SetActive(false);

            m_ChestSlotsFullObject.SetActive(true);
            m_MainRewardContainerObject.SetActive(false);
            m_MainRewardLoseObject.SetActive(false);
        }
    }

	public void Play(Constants.Result result)
	{
        // Removing the handler before adding it keeps a single subscription when Play runs more
        // than once.
        PlayerRewardUpdate.OnRewardUpdated -= OnGetReward;
        PlayerRewardUpdate.OnRewardUpdated += OnGetReward;

        m_Result = result;
        // Clearing the reward makes the pause callback wait for a new update for this match.
        m_Reward = null;

        int winNumber = GameManager.s_Instance.GetPlayerInLead();

        Player localPlayer = Player.GetLocalPlayer();
		Player remotePlayer = Player.GetRemotePlayer();
		
		m_LocalPlayerName.text = localPlayer.PlayerName;
		
		m_LocalPlayerAvatar.AvatarId = localPlayer.PlayerAvatarId;
		m_RemotePlayerAvatar.AvatarId = remotePlayer.PlayerAvatarId;
		
		m_LocalPlayerWinObject.SetActive( winNumber == localPlayer.PlayerID );
		m_RemotePlayerWinObject.SetActive( winNumber == remotePlayer.PlayerID );
		
		int startingHitPoints = GameManager.s_Instance.StartingPlayerHitPoints;
		
		// Scores are clamped to 0..starting hit points; for example, -2 hit points shows 0.
		m_LocalPlayerScore.text = Mathf.Clamp(localPlayer.HitPoints, 0, startingHitPoints).ToString();
		m_RemotePlayerScore.text = Mathf.Clamp(remotePlayer.HitPoints, 0, startingHitPoints).ToString();

		// The result label is written to the reward name text and copied to the result text;
		// PopulateUI later overwrites the reward name with a chest name when a chest is won.
		if(m_ResultText != null && m_MainRewardNameText != null)
		{
            switch(result)
            {
				case Constants.Result.Win:
					m_MainRewardNameText.text = "Victory!";
					break;
				case Constants.Result.Lose:
					m_MainRewardNameText.text = "Defeated";
					break;
				case Constants.Result.Draw:
					m_MainRewardNameText.text = "Draw!";
					break;
				default:
					break;

			}
            m_ResultText.text = m_MainRewardNameText.text;
		}

		// Any lead value other than the local ID plays the lose sting, including -1, which
		// LocalPlayerResultDisplay treats as a draw.
		if(winNumber == localPlayer.PlayerID)
		{
			if(m_PlayerWinSting != null)
			{
				m_PlayerWinSting.Play(AudioManager.Instance, Vector3.zero);
			}
		}
		else
		{
			if(m_PlayerLoseSting != null)
			{
				m_PlayerLoseSting.Play(AudioManager.Instance, Vector3.zero);
			}
		}
		
	}

	public void OnDone()
	{
        GameManager.s_Instance.ExitGame();
	}

}
