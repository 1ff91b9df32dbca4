/*
 * Defines the packets that carry player readiness and a NetworkManager subclass that puts the game
 * into a matchmaker match and moves packets between the two peers. CreateMatch makes the local
 * game the host (peer 1), or skips networking when playing the AI. JoinMatch makes it peer 2 and
 * runs a coroutine that lists matches by name and joins the first one found, retrying both steps.
 * Outgoing packets are wrapped in CustomMessage. OnCustomPacket, registered when the host or
 * client starts, reads them back through PacketFactory and raises the packet's static event.
 * Disconnects, errors, a destroyed match and OnDestroy all end in CloseConnections, which finishes
 * with Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.SceneManagement;
using UnityEngine.Networking.Types;

#region Networking

#region Key Structures

/// <summary>
/// Carries the sender's player details, stats and deck plus the match id. Serialise and Deserialise
/// must keep the same field order because the payload has no field tags.
/// </summary>
public class ReadyPacket : IPacket
{
	public delegate void ReadyPacketDelegate(ReadyPacket turn);

	static public event ReadyPacketDelegate OnReadyPacket;

	public string m_MatchId;
	public GameManager.PlayerDetails m_Content;

	public override PacketFactory.PacketType GetTypeEnum() { return PacketFactory.PacketType.ReadyPacket; }

	public override void Serialise(IBinarySerialiser serialiser)
	{
		serialiser.Serialise(m_Content.m_PeerId);
		serialiser.Serialise(m_Content.m_PlayerId);
		serialiser.Serialise(m_Content.m_SkillRating);
		serialiser.Serialise(m_Content.m_PlayerName);
		serialiser.Serialise(m_Content.m_AvatarId);
		serialiser.Serialise(m_MatchId);
		serialiser.Serialise(m_Content.m_Level);
		serialiser.Serialise(m_Content.m_Stats.m_EloScore);
		serialiser.Serialise(m_Content.m_Stats.m_WinCount);
		serialiser.Serialise(m_Content.m_Stats.m_LoseCount);
		serialiser.Serialise(m_Content.m_Stats.m_DrawCount);

		// The deck goes out as a count followed by one id/level pair per card, so a 3-card deck
		// adds 1 + 6 values.
		serialiser.Serialise(m_Content.m_Deck.Count);

		for (int i = 0; i < m_Content.m_Deck.Count; i++)
		{
			serialiser.Serialise(m_Content.m_Deck[i].m_Id);
			serialiser.Serialise(m_Content.m_Deck[i].m_Level);
		}

	}

	public override bool Deserialise(IBinarySerialiser serialiser)
	{
		// A fresh PlayerDetails is built on every read. If a field fails, false is returned and
		// the fields read so far stay set.
		m_Content = new GameManager.PlayerDetails();
		if (!serialiser.Deserialise(out m_Content.m_PeerId)) return false;
		if (!serialiser.Deserialise(out m_Content.m_PlayerId)) return false;
		if (!serialiser.Deserialise(out m_Content.m_SkillRating)) return false;
		if (!serialiser.Deserialise(out m_Content.m_PlayerName)) return false;
		if (!serialiser.Deserialise(out m_Content.m_AvatarId)) return false;
		if (!serialiser.Deserialise(out m_MatchId)) return false;

		if (!serialiser.Deserialise(out m_Content.m_Level)) return false;
		if (!serialiser.Deserialise(out m_Content.m_Stats.m_EloScore)) return false;
		if (!serialiser.Deserialise(out m_Content.m_Stats.m_WinCount)) return false;
		if (!serialiser.Deserialise(out m_Content.m_Stats.m_LoseCount)) return false;
		if (!serialiser.Deserialise(out m_Content.m_Stats.m_DrawCount)) return false;

		m_Content.m_Deck = new List<GameManager.PlayerDetails.Card>();
		int count = 0;
		// A count of zero or below leaves the deck empty, because the loop body never runs.
		if (!serialiser.Deserialise(out count)) return false;
		for (int i = 0; i < count; i++)
		{
			GameManager.PlayerDetails.Card cachedPlayerCardData = new GameManager.PlayerDetails.Card();
			if (!serialiser.Deserialise(out cachedPlayerCardData.m_Id)) return false;
			if (!serialiser.Deserialise(out cachedPlayerCardData.m_Level)) return false;
			m_Content.m_Deck.Add(cachedPlayerCardData);
		}

		return true;
	}

	public override void TriggerReceivedEvent()
	{
		// The event is static, so every subscriber hears every received ReadyPacket whichever
		// instance raised it. With no subscribers the packet is dropped silently.
		if (OnReadyPacket != null) OnReadyPacket(this);
	}

}

/// <summary>
/// Sends the sender's peer id and the match id, in that order on both sides.
/// </summary>
public class ReadyRequestPacket : IPacket
{
	public delegate void ReadyRequestPacketDelegate( ReadyRequestPacket readyRequest );

	static public event ReadyRequestPacketDelegate OnReadyRequestPacket;

	public int m_PeerId;
	public string m_MatchId;

	public override PacketFactory.PacketType GetTypeEnum() { return PacketFactory.PacketType.ReadyRequestPacket; }

	public override void Serialise(IBinarySerialiser serialiser)
	{
		serialiser.Serialise(m_PeerId);
		serialiser.Serialise(m_MatchId);
	}

	public override bool Deserialise(IBinarySerialiser serialiser)
	{
		if (!serialiser.Deserialise(out m_PeerId)) return false;
		if (!serialiser.Deserialise(out m_MatchId)) return false;
		return true;
	}

	 public override void TriggerReceivedEvent()
    {
        // Static event shared by all instances, and skipped when nothing has subscribed.
        if(OnReadyRequestPacket!=null) OnReadyRequestPacket(this);
    }

}

public class ConnectionManager : NetworkManager
{
	public delegate void StartMatchSuccesCallback();
	public delegate void StartMatchFailedCallback();

	/// <summary>
	/// Found lazily by Instance, which also forces NetworkManager.singleton to point at this
	/// object.
	/// </summary>
	static ConnectionManager s_Instance;

	bool m_IsVsAI = false;

	MatchInfo m_CurrentMatch = null;
	MatchInfoSnapshot m_JoiningMatch = null;
	/// <summary>
	/// Stays empty until a match has been created or joined successfully, so an empty
	/// CurrentMatchId means no live network match.
	/// </summary>
	string m_CurrentMatchId = string.Empty;

	public static ConnectionManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = GameObject.FindObjectOfType<ConnectionManager>();
			}
			// When another NetworkManager holds the singleton, that component is destroyed and
			// this one takes its place, so code that uses NetworkManager.singleton reaches this
			// class.
			if (NetworkManager.singleton != s_Instance)
			{
				ConnectionLog.Msg("Destroy existing NetworkManager singleton and replace", false);
				GameObject.Destroy(NetworkManager.singleton); // Destroy the old manager
				NetworkManager.singleton = s_Instance;          // Replace with this one            
			}
			return s_Instance;
		}
	}

	private void Awake()
	{
		ConnectionLog.Msg("ConnectionManager - OnAwake called", false);
	}

	public bool IsVsAI { get { return m_IsVsAI; } }

	public int LocalPeerId { get; private set; }

	public string CurrentMatchId { get { return m_CurrentMatchId; } }

	/// <summary>
	/// Internal method to reset relevent state without destroying object to allow colleagues to clean-up as required.
	/// </summary>

	public void Reset()
	{
		// LocalPeerId -1 means no seat. m_IsVsAI and m_JoiningMatch keep their values here.
		m_CurrentMatch = null;
		m_CurrentMatchId = string.Empty;
		LocalPeerId = -1;
	}


	// Creates or joins an existing match
	public void CreateMatch(string matchId, bool vsAI, StartMatchSuccesCallback onJoinedMatch, StartMatchFailedCallback onFailedJoinMatch)
	{
		// The host is peer 1 and a joining client is peer 2.
		LocalPeerId = 1; // Always 1 because we're the host

		m_IsVsAI = vsAI;
		m_CurrentMatchId = string.Empty;
		// I AM the host
		ConnectionLog.Msg(string.Format("CreateMatch({0}, {1})", matchId, vsAI), false);

		if (vsAI)
		{
			// Against the AI no matchmaker call is made: success is reported at once and the
			// Gameplay scene loads.
			if (onJoinedMatch != null) onJoinedMatch();

			LoadingScreen.Instance.TransitionToScene("Gameplay", true, null);
		}
		else
		{
			if (matchMaker == null) StartMatchMaker();

			int attempt = 1;
			// Both counters are only used in log text; a failed create is not retried.
			int maxAttempts = 1;

			ConnectionLog.Msg("Call CreateMatch: " + matchId, false);
			// The match is created with the id as its name, a size of 8, advertised and without a
			// password, which lets JoinMatchCoroutine find it by name.
			matchMaker.CreateMatch(matchId, 8, true, "", "", "", 0, 0, (bool success, string extendedInfo, MatchInfo matchInfo) =>
			{
				if (!success)
				{
					ConnectionLog.Msg(string.Format("CreateMatch ({0} of {1}) - Failed '{2}'", attempt, maxAttempts, extendedInfo), false);
					var ExtendedEventParams = new Dictionary<string, object>()
					{
						{ "extendedInfo", extendedInfo },
					};

					Fabric.Answers.Answers.LogCustom("Connect_FailCreateMatch", ExtendedEventParams);
					ConnectionLog.Msg(String.Format("ConnectionManager - failed to create match after {0} attempt(s)", 1), false);
					if (onFailedJoinMatch != null) onFailedJoinMatch();
					return;
				}

				Fabric.Answers.Answers.LogCustom("Connect_CreateMatch_" + attempt, null);
				ConnectionLog.Msg(String.Format("CreateMatch ({0} of {1}) - Succeeded", attempt, maxAttempts), false);
				ConnectionLog.Msg(String.Format("MatchInfo: address: {0}:{1}, networkId: {2}, usingRelay: {3}", matchInfo.address, matchInfo.port, matchInfo.networkId, matchInfo.usingRelay), false);

				m_CurrentMatch = matchInfo;
				m_CurrentMatchId = matchId;

				// StartHost runs before the success callback, so the callback already sees a
				// running host. The scene transition comes last.
				StartHost(matchInfo);
				if(onJoinedMatch != null) onJoinedMatch();

				LoadingScreen.Instance.TransitionToScene("Gameplay", true, null);
				return;
			});
		}
	}

	// Client connects to server
	public void JoinMatch(string matchId, StartMatchSuccesCallback onJoinedMatch, StartMatchFailedCallback onFailedJoinMatch)
	{
		ConnectionLog.Msg(string.Format("JoinMatch({0})", matchId), false);

		// The coroutine below clears m_CurrentMatchId on its first step, which runs inside this
		// call, and sets it again only after a successful join.
		LocalPeerId = 2;
		m_IsVsAI = false;
		m_CurrentMatchId = matchId;
		StartCoroutine(JoinMatchCoroutine(matchId, onJoinedMatch, onFailedJoinMatch));
	}

	public override void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList)
	{
		ConnectionLog.Msg("OnMatchList override called");
		base.OnMatchList(success, extendedInfo, matchList);
	}

	/// <summary>
	/// Has two phases: it lists matches up to 10 times, 3 seconds apart, then tries to join up to
	/// 10 times, 1 second apart. Yielding on each matchmaker request waits for its response, so the
	/// callback has already set m_JoiningMatch or m_CurrentMatch by the time the check after it
	/// runs.
	/// </summary>
	IEnumerator JoinMatchCoroutine(string matchId, StartMatchSuccesCallback onJoinedMatch, StartMatchFailedCallback onFailedJoinMatch)
	{
		m_JoiningMatch = null;
		m_CurrentMatch = null;
		m_CurrentMatchId = string.Empty;

		if (matchMaker == null) StartMatchMaker();

		ConnectionLog.Msg("Getting list of matches...", false);
		// Client has connected to the server, so trying to join a room
		int listMatchAttempt = 0;
		int maxListAttempts = 10;
		while (listMatchAttempt < maxListAttempts)
		{
			ConnectionLog.Msg(string.Format("Listing matches with id: {0}", matchId), false);
			// The match id is used as the name filter and the first result is taken, so a host
			// must already have created a match under that name.
			yield return matchMaker.ListMatches(0, 100, matchId, false, 0, 0, (bool success, string extendedInfo, List<MatchInfoSnapshot> matches) =>
			{
				ConnectionLog.Msg("ListMatches Response: " + success + ", info: " + extendedInfo, false);
				if (success && matches.Count >= 1)
				{
					ConnectionLog.Msg(String.Format("Success, got list of matches ({0} matches)", matches.Count), false);
					m_JoiningMatch = matches[0];
					foreach (var match in matches)
					{
						ConnectionLog.Msg(" " + match.networkId + ", size: " + match.currentSize + ", name: " + match.name, false);
					}
				}
				else
				{
					// The attempt is shown from one, so the ten listings log as 1/10 through
					// 10/10.
					ConnectionLog.Msg(String.Format("No matches yet (attempt {0}/{1})", listMatchAttempt + 1, maxListAttempts), false);
					Fabric.Answers.Answers.LogCustom("Connect_ListMatchesFailed (" + extendedInfo + ")", null);
				}
			});

			if (m_JoiningMatch != null)
				break;

			ConnectionLog.Msg("Waiting for another listing...", false);
			yield return new WaitForSeconds(3.0f);
			listMatchAttempt = listMatchAttempt + 1;
		}

		// Check we've found a set of matches
		if (m_JoiningMatch == null)
		{
			ConnectionLog.Msg("ConnectionManage: Failed to get match to join from matchmaker");
			if (onFailedJoinMatch != null) onFailedJoinMatch();
			yield break;
		}

		ConnectionLog.Msg(String.Format("Start Joining Match ({0})...", m_JoiningMatch.networkId), false);
		int joinAttempt = 0;
		int maxJoinAttempts = 10;
		while (joinAttempt < maxJoinAttempts && m_JoiningMatch != null)
		{
			ConnectionLog.Msg(String.Format("Try join match '{0}', {1}/{2}", m_JoiningMatch.networkId, joinAttempt, maxJoinAttempts), false);
			// The lambda captures joinAttempt, so the logged value is the counter at the time the
			// response arrives.
			yield return matchMaker.JoinMatch(m_JoiningMatch.networkId, "", "", "", 0, 0, (bool joinedSuccess, string joinedExtendedInfo, MatchInfo matchInfo) =>
			{
				Fabric.Answers.Answers.LogCustom("Connect_JoinMatch_" + joinAttempt, null);
				ConnectionLog.Msg(String.Format("JoinMatch result: joinedSuccess:{0}", joinedSuccess), false);
				if (joinedSuccess)
				{
					ConnectionLog.Msg("Joined Match. host: " + matchInfo.address, false);
					m_CurrentMatch = matchInfo;
				}
				else
				{
					Fabric.Answers.Answers.LogCustom("Connect_JoinMatchFailed(" + joinedExtendedInfo + ")", null);
				}
			});

			if (m_CurrentMatch != null)
				break;

			yield return new WaitForSeconds(1.0f);

			joinAttempt = joinAttempt + 1;
		}

		if (m_CurrentMatch == null)
		{
			if (onFailedJoinMatch != null) onFailedJoinMatch();

			Fabric.Answers.Answers.LogCustom("Connect_FailedJoinMatch", null);


			yield break;
		}

		m_CurrentMatchId = matchId;
		// Unlike CreateMatch, the success callback here runs before StartClient.
		if (onJoinedMatch != null) onJoinedMatch();

		StartClient(m_CurrentMatch);
		LoadingScreen.Instance.TransitionToScene("Gameplay", true, null);
	}

	// Use this for initialization
	void Start()
	{
		ConnectionLog.Msg("ConnectionManager Start()", false);

		// Detaching makes this a root object, since DontDestroyOnLoad only keeps root GameObjects
		// across scene loads.
		transform.SetParent(null); // Detaches from parent? Just make sure its the root of a scene hierarchy

		DontDestroyOnLoad(this.gameObject);

		StartMatchMaker();

	}

	enum MessageTypes
	{
		/// <summary>
		/// Placed above MsgType.Highest so it cannot clash with the networking layer's built-in
		/// message ids.
		/// </summary>
		CustomPacket = MsgType.Highest + 1,
	}

	// Sends a packet to the other game on the network
	public void SendToPeers(IPacket packet)
	{
		var message = new CustomMessage();
		message.m_Packet = packet;

		// On the host the server broadcasts to every connection. A pure client sends through each
		// of its NetworkClients to the server.
		if (NetworkServer.active)
		{
			NetworkServer.SendToAll((short)MessageTypes.CustomPacket, message);
		}
		else
		{
			foreach (var client in NetworkClient.allClients)
			{
				client.Send((short)MessageTypes.CustomPacket, message);
			}
		}
	}

	// Will close any connection that we have to other machines
	public void CloseConnections(string reasonLog)
	{
		// The match is dropped only when one is recorded with a valid network id; the drop result
		// is ignored.
		if (isActiveAndEnabled && matchMaker != null && m_CurrentMatch != null && m_CurrentMatch.networkId != NetworkID.Invalid)
		{
			ConnectionLog.Msg("Destroying Match", false);
			matchMaker.DropConnection(m_CurrentMatch.networkId, m_CurrentMatch.nodeId, 0, delegate (bool success, string extendedInfo)
			{
			});
		}
		if (isActiveAndEnabled)
		{
			 ConnectionLog.Msg("Stopping MatchMaker", false);
			StopMatchMaker();
			StopClient();
			StopHost();
		}

		// Reset runs even when the object is inactive, so the match state is cleared in every
		// case.
		Reset();
	}

	// A custom packet has been received from the other game
	void OnCustomPacket(UnityEngine.Networking.NetworkMessage netMsg)
	{

		// The wire format is one type byte, a 16-bit payload size, then the payload, as written by
		// CustomMessage.Serialize. A ReadyRequestPacket, for example, arrives with type byte 2.
		byte rawType = netMsg.reader.ReadByte();
		short rawDataSize = netMsg.reader.ReadInt16();

		var packet = PacketFactory.CreatePacket((PacketFactory.PacketType)rawType);
		// An unknown type byte yields null from PacketFactory, and the message is dropped.
		if (packet == null)
		{
			ConnectionLog.Msg("Failed to create packet of type: " + rawType, false);
			return;
		}

		IBinarySerialiser serialiser = new RawBinarySerialiser();
		serialiser.Initialise(netMsg.reader.ReadBytes(rawDataSize));

		bool success = packet.Deserialise(serialiser);
		// A packet that fails to deserialise never raises its event.
		if (!success) 
		{
			ConnectionLog.Msg(String.Format("Failed to deserialize {0} packet", rawType));
			return;
		}

		packet.TriggerReceivedEvent();
	}

	public void DestroyMatchResponse(bool success, string extendedInfo)
	{
		ConnectionLog.Msg("DestroyMatchResponse()", false);
	}


	/// <summary>
	/// Called on the server when a client spawns a player.
	/// Spawn a player for the client automatically
	/// </summary>
	/// <param name="conn">Conn.</param>
	public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
	{
		ConnectionLog.Msg("OnServerAddPlayer - spawning player prefab");

		// The prefab is spawned at the origin and replaces any player the connection already had.
		var player = GameObject.Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
		NetworkServer.ReplacePlayerForConnection(conn, player, playerControllerId);
	}


	public override void OnStartHost()
	{
		ConnectionLog.Msg("OnStartHost");
		base.OnStartHost();

		// Registered after base.OnStartHost so the server exists. Without it, packets sent to the
		// host would go unhandled.
		NetworkServer.RegisterHandler((short)MessageTypes.CustomPacket, OnCustomPacket); // Register a custom packet type for P2P transmission over the net
	}

	public override void OnStartClient(NetworkClient client)
	{
		ConnectionLog.Msg("OnStartClient()", false);
		base.OnStartClient(client);
		// Each client needs its own handler for packets coming from the host.
		client.RegisterHandler((short)MessageTypes.CustomPacket, OnCustomPacket);
	}

	public override void OnDestroyMatch(bool success, string extendedInfo)
	{
		ConnectionLog.Msg("OnDestroyMatch");
		base.OnDestroyMatch(success, extendedInfo);

		CloseConnections("OnDestroyMatch()");
	}

	/// <summary>
	/// Takes over the work the base scene-change handler would do, one second later: it marks the
	/// connection ready and adds a player when none exists or when every local player's GameObject
	/// is gone.
	/// </summary>
	IEnumerator AddPlayerAfterWait(NetworkConnection forConnection)
	{
		ConnectionLog.Msg("Waiting before adding player");
		yield return new WaitForSeconds(1.0f);


		ClientScene.Ready(forConnection);
		bool addPlayer = (ClientScene.localPlayers.Count == 0);
		bool foundPlayer = false;
		foreach (var localPlayer in ClientScene.localPlayers)
		{
			if (localPlayer.gameObject != null)
			{
				foundPlayer = true;
				break;
			}
		}
		if (!foundPlayer)
		{
			// there are players, but their game objects have all been deleted
			addPlayer = true;
		}
		if (addPlayer)
		{
			ClientScene.AddPlayer(forConnection, 0);
		}

		// When no GameManager has registered itself, any inactive root object that has one in its
		// children (inactive children included) is switched on so the game can start.
		GameManager gameManager = GameManager.s_Instance;

		if (gameManager == null)
		{
			// Get loaded scene
			Scene activeScene = SceneManager.GetActiveScene();

			// Enumerate all of its root GameObjects
			GameObject[] rootObjects = activeScene.GetRootGameObjects();

			// Iterate through array of root GameObjects to find the ones to enable
			for (var i = 0; i < rootObjects.Length; i++)
			{
				// Only disabled roots are of interest.
				if (rootObjects[i].activeSelf)
				{
					continue;
				}

				GameManager gm = rootObjects[i].GetComponentInChildren<GameManager>(true);

				// Is this our component for GameManager?
				if (gm)
				{
					// Yes it is, enable it
					rootObjects[i].SetActive(true);
				}
			}
		}
	}

	public override void OnClientSceneChanged(NetworkConnection conn)
	{
		ConnectionLog.Msg("OnClientSceneChanged: " + conn.address, false);

		// The base method is not called; the delayed coroutine handles ready and add-player
		// instead.
		StartCoroutine(AddPlayerAfterWait(conn));
	}

	public override void OnClientConnect(NetworkConnection conn)
	{
		ConnectionLog.Msg("OnClientConnect: " + conn.address);
		base.OnClientConnect(conn);
	}

	public override void OnClientDisconnect(NetworkConnection conn)
	{
		ConnectionLog.Msg("Client Disconnected: " + conn.address + ", lastError: " + conn.lastError.ToString());

		base.OnClientDisconnect(conn);

		CloseConnections("ConnectionManager.OnClientDisconnect()");
	}

	public override void OnClientError(NetworkConnection conn, int errorCode)
	{
		ConnectionLog.Msg("Client Error: " + conn.address + " - " + errorCode + ", lastError: " + conn.lastError.ToString());
		// The connection is closed before the analytics event is submitted.
		CloseConnections("ConnectionManager.OnClientError()");

		/**
			* A wrapper class to submit "Network Errors" events
			*/
		new BrickWars.Analytics.Events.network_error().Submit(BrickWars.Analytics.Events.network_error.error_type.client_error, errorCode);
	}

	public override void OnServerDisconnect(NetworkConnection conn)
	{
		ConnectionLog.Msg("OnServerDisconnect: " + conn.address + ", lastError: " + conn.lastError.ToString());
		base.OnServerDisconnect(conn);

		CloseConnections("ConnectionManager.OnServerDisonnect()");
	}

	// OnDestroy may not get called (i.e. if the object was destroyed manually during shutdown) but there is
	// nothing we can do in that situation anyway, since ios will just close the game with no further warning.
	// So instead we constantly call Reset to ensure that required resources are destoryed as appropriate.
	// For example when dropping connections between scene loads.
	void OnDestroy()
	{
		ConnectionLog.Msg("ConnectionManager OnDestroy()", false);
		CloseConnections("ConnectionManager.OnDestroy()");
	}

	#region Net Messages

	/// <summary>
	/// Used only for sending. Receiving skips Deserialize and reads the raw reader in
	/// OnCustomPacket.
	/// </summary>
	class CustomMessage : MessageBase
	{
		public IPacket m_Packet;

		public override void Deserialize(NetworkReader reader)
		{
		}

		public override void Serialize(NetworkWriter writer)
		{
			// The packet is serialised into a separate buffer first so its size is known before it
			// is written.
			RawBinarySerialiser helperSerialiser = new RawBinarySerialiser();
			m_Packet.Serialise(helperSerialiser);

			writer.Write((byte)m_Packet.GetTypeEnum());

			// Writes the payload size ahead of the bytes, which OnCustomPacket reads back as a
			// 16-bit value.
			writer.WriteBytesAndSize(helperSerialiser.GetData(), helperSerialiser.GetDataSize());
		}
	}

	#endregion
}
#endregion

#endregion
