// Stand-in for the engine's multiplayer layer (UNET: UnityEngine.Networking with .Match, .Types, .NetworkSystem):
// written from the game's calls. Clients and a server in the same process exchange messages, delivered to the
// registered handlers on the next frame; the engine's matchmaking service is not rebuilt, so NetworkMatch answers
// every request with success=false.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

	/// <summary>Message type ids; the game numbers its own messages above Highest.</summary>
	public class MsgType
	{
		public const short Highest = 47;
	}

	public enum NetworkError { Ok = 0, WrongHost = 1, WrongConnection = 2, Timeout = 6 }

	/// <summary>A message that writes and reads itself.</summary>
	public abstract class MessageBase
	{
		public virtual void Deserialize(NetworkReader reader) { }
		public virtual void Serialize(NetworkWriter writer) { }
	}

	/// <summary>Writes a message's bytes (little-endian).</summary>
	public class NetworkWriter
	{
		readonly MemoryStream m_Stream = new MemoryStream();
		readonly BinaryWriter m_Writer;

		public NetworkWriter() { m_Writer = new BinaryWriter(m_Stream); }
		public void Write(byte value) { m_Writer.Write(value); }

		/// <summary>Writes count as an unsigned 16-bit length, then the first count bytes of buffer.</summary>
		public void WriteBytesAndSize(byte[] buffer, int count)
		{
			if (buffer == null || count <= 0) { m_Writer.Write((ushort)0); return; }
			if (count > ushort.MaxValue) throw new ArgumentOutOfRangeException(nameof(count), "NetworkWriter WriteBytesAndSize: buffer is too large (" + count + ") bytes. The maximum buffer size is 64K bytes.");
			m_Writer.Write((ushort)count);
			m_Writer.Write(buffer, 0, count);
		}

		public byte[] ToArray() { m_Writer.Flush(); return m_Stream.ToArray(); }
	}

	/// <summary>Reads a received message's bytes (little-endian).</summary>
	public class NetworkReader
	{
		readonly BinaryReader m_Reader;

		public NetworkReader(byte[] buffer) { m_Reader = new BinaryReader(new MemoryStream(buffer ?? new byte[0])); }
		public byte ReadByte() { return m_Reader.ReadByte(); }
		public short ReadInt16() { return m_Reader.ReadInt16(); }
		public byte[] ReadBytes(int count)
		{
			if (count < 0) throw new ArgumentOutOfRangeException(nameof(count));
			byte[] bytes = m_Reader.ReadBytes(count);
			if (bytes.Length < count) throw new IndexOutOfRangeException("NetworkReader: ReadBytes out of range (" + count + ")");
			return bytes;
		}
	}

	/// <summary>A received message: its type, the connection it came in on, and a reader over its bytes.</summary>
	public class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
		public NetworkReader reader;
	}

	/// <summary>A player object a client asked the server for.</summary>
	public class PlayerController
	{
		public short playerControllerId = -1;
		public GameObject gameObject;
		public bool IsValid { get { return playerControllerId != -1; } }
	}

	/// <summary>One end of a link between a client and the server (both in this process).</summary>
	public class NetworkConnection
	{
		public int connectionId;
		public string address = "localhost";
		public bool isReady;
		public bool isConnected;
		public NetworkError lastError;
		public readonly List<PlayerController> playerControllers = new List<PlayerController>();
		internal NetworkConnection m_Peer;
		internal NetworkClient m_Client;

		/// <summary>Serialises the message now and hands it to the other end's handlers on the next frame.</summary>
		internal static bool Transmit(NetworkConnection from, short msgType, MessageBase msg)
		{
			if (from == null || !from.isConnected || from.m_Peer == null) return false;
			var writer = new NetworkWriter();
			msg.Serialize(writer);
			byte[] bytes = writer.ToArray();
			NetworkConnection to = from.m_Peer;
			EngineLoop.Post(() =>
			{
				if (!to.isConnected) return;
				var handlers = to.m_Client != null ? to.m_Client.m_Handlers : NetworkServer.s_Handlers;
				NetworkMessageDelegate handler;
				if (!handlers.TryGetValue(msgType, out handler))
				{
					Debug.LogError("Unknown message ID " + msgType + " connId:" + to.connectionId);
					return;
				}
				handler(new NetworkMessage { msgType = msgType, conn = to, reader = new NetworkReader(bytes) });
			});
			return true;
		}
	}

	/// <summary>A client: connects to the server running in this process and sends it messages.</summary>
	public class NetworkClient
	{
		static readonly List<NetworkClient> s_AllClients = new List<NetworkClient>();
		internal readonly Dictionary<short, NetworkMessageDelegate> m_Handlers = new Dictionary<short, NetworkMessageDelegate>();
		internal NetworkManager m_Manager;

		public static List<NetworkClient> allClients { get { return s_AllClients; } }
		public static bool active { get { return s_AllClients.Count > 0; } }
		public NetworkConnection connection { get; private set; }
		public bool isConnected { get { return connection != null && connection.isConnected; } }

		public NetworkClient() { s_AllClients.Add(this); }

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { m_Handlers[msgType] = handler; }

		public bool Send(short msgType, MessageBase msg)
		{
			if (!isConnected)
			{
				Debug.LogError("NetworkClient Send when not connected to a server");
				return false;
			}
			return NetworkConnection.Transmit(connection, msgType, msg);
		}

		/// <summary>Connects to the in-process server; the manager hears OnClientConnect (or, with no server, OnClientDisconnect) next frame.</summary>
		internal void ConnectInProcess()
		{
			connection = new NetworkConnection { m_Client = this };
			var conn = connection;
			var manager = m_Manager;
			if (NetworkServer.active)
			{
				NetworkServer.Accept(conn);
				EngineLoop.Post(() => { if (manager != null && conn.isConnected) manager.OnClientConnect(conn); });
			}
			else
			{
				conn.lastError = NetworkError.Timeout;
				Debug.Log("[Networking] no server to connect to");
				EngineLoop.Post(() => { if (manager != null && connection == conn) manager.OnClientDisconnect(conn); });
			}
		}

		/// <summary>Closes the link; the server's manager (if another one) hears OnServerDisconnect next frame.</summary>
		internal void Shutdown()
		{
			s_AllClients.Remove(this);
			var conn = connection;
			if (conn == null || !conn.isConnected) return;
			conn.isConnected = false;
			NetworkServer.Dropped(conn.m_Peer, m_Manager);
		}
	}

	/// <summary>The server of this process: its connections and message handlers.</summary>
	public static class NetworkServer
	{
		internal static readonly Dictionary<short, NetworkMessageDelegate> s_Handlers = new Dictionary<short, NetworkMessageDelegate>();
		static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
		static NetworkManager s_Manager;
		static int s_NextConnectionId;

		public static bool active { get; private set; }

		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { s_Handlers[msgType] = handler; }

		public static bool SendToAll(short msgType, MessageBase msg)
		{
			bool sent = true;
			foreach (var conn in s_Connections.ToArray()) sent &= NetworkConnection.Transmit(conn, msgType, msg);
			return sent;
		}

		/// <summary>The game's scenes hold no networked objects, so there is nothing to spawn.</summary>
		public static bool SpawnObjects() { return active; }

		public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			if (conn == null) return false;
			SetPlayer(conn.playerControllers, player, playerControllerId);
			if (conn.m_Peer != null && conn.m_Peer.m_Client != null) SetPlayer(ClientScene.localPlayers, player, playerControllerId);
			return true;
		}

		static void SetPlayer(List<PlayerController> list, GameObject player, short id)
		{
			var pc = list.Find(p => p.playerControllerId == id);
			if (pc == null) list.Add(pc = new PlayerController { playerControllerId = id });
			pc.gameObject = player;
		}

		internal static NetworkManager Manager { get { return s_Manager; } }

		internal static void Listen(NetworkManager manager)
		{
			active = true;
			s_Manager = manager;
		}

		internal static void Accept(NetworkConnection clientEnd)
		{
			var serverEnd = new NetworkConnection { connectionId = s_NextConnectionId++, isConnected = true, m_Peer = clientEnd };
			clientEnd.m_Peer = serverEnd;
			clientEnd.isConnected = true;
			s_Connections.Add(serverEnd);
		}

		internal static void Dropped(NetworkConnection serverEnd, NetworkManager by)
		{
			if (serverEnd == null || !s_Connections.Remove(serverEnd)) return;
			serverEnd.isConnected = false;
			var manager = s_Manager;
			if (manager != null && manager != by) EngineLoop.Post(() => { if (manager != null) manager.OnServerDisconnect(serverEnd); });
		}

		/// <summary>Stops listening: every client's manager (other than the stopping one) hears OnClientDisconnect next frame.</summary>
		internal static void Shutdown(NetworkManager by)
		{
			foreach (var serverEnd in s_Connections.ToArray())
			{
				serverEnd.isConnected = false;
				var clientEnd = serverEnd.m_Peer;
				clientEnd.isConnected = false;
				var manager = clientEnd.m_Client.m_Manager;
				if (manager != null && manager != by) EngineLoop.Post(() => { if (manager != null) manager.OnClientDisconnect(clientEnd); });
			}
			s_Connections.Clear();
			s_Handlers.Clear();
			s_Manager = null;
			active = false;
		}
	}

	/// <summary>The client side's scene state: readiness and local players.</summary>
	public static class ClientScene
	{
		static readonly List<PlayerController> s_LocalPlayers = new List<PlayerController>();

		public static List<PlayerController> localPlayers { get { return s_LocalPlayers; } }
		public static bool ready { get; private set; }

		public static bool Ready(NetworkConnection conn)
		{
			if (conn == null) return false;
			conn.isReady = true;
			if (conn.m_Peer != null) conn.m_Peer.isReady = true;
			ready = true;
			return true;
		}

		/// <summary>Asks the server for a player: its manager's OnServerAddPlayer runs next frame.</summary>
		public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
		{
			if (readyConn == null || !readyConn.isConnected)
			{
				Debug.LogError("ClientScene AddPlayer: no connection to the server");
				return false;
			}
			if (!s_LocalPlayers.Exists(p => p.playerControllerId == playerControllerId)) s_LocalPlayers.Add(new PlayerController { playerControllerId = playerControllerId });
			var serverEnd = readyConn.m_Peer;
			var manager = NetworkServer.Manager;
			EngineLoop.Post(() => { if (manager != null && serverEnd.isConnected) manager.OnServerAddPlayer(serverEnd, playerControllerId); });
			return true;
		}
	}

	/// <summary>Base of the game's connection manager: starts the host or a client and receives their events.</summary>
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;
		public GameObject playerPrefab;
		public NetworkMatch matchMaker;
		[NonSerialized] NetworkClient m_Client;

		public void StartMatchMaker()
		{
			if (matchMaker == null) matchMaker = gameObject.AddComponent<NetworkMatch>();
		}

		public void StopMatchMaker()
		{
			if (matchMaker != null) Destroy(matchMaker);
			matchMaker = null;
		}

		/// <summary>Starts the server and a local client connected to it.</summary>
		public NetworkClient StartHost(MatchInfo info)
		{
			if (NetworkServer.active)
			{
				Debug.LogError("StartHost: a server is already running");
				return null;
			}
			NetworkServer.Listen(this);
			OnStartHost();
			return StartClient(info);
		}

		/// <summary>Starts a client; it connects to the server running in this process, the only one it can reach.</summary>
		public NetworkClient StartClient(MatchInfo info)
		{
			m_Client = new NetworkClient { m_Manager = this };
			OnStartClient(m_Client);
			m_Client.ConnectInProcess();
			return m_Client;
		}

		public void StopClient()
		{
			if (m_Client != null) m_Client.Shutdown();
			m_Client = null;
		}

		public void StopHost()
		{
			StopClient();
			if (NetworkServer.active && NetworkServer.Manager == this) NetworkServer.Shutdown(this);
		}

		public virtual void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList) { }
		public virtual void OnDestroyMatch(bool success, string extendedInfo) { }
		public virtual void OnStartHost() { }
		public virtual void OnStartClient(NetworkClient client) { }
		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) { }
		public virtual void OnServerDisconnect(NetworkConnection conn) { }
		public virtual void OnClientConnect(NetworkConnection conn) { }
		public virtual void OnClientDisconnect(NetworkConnection conn) { }
		public virtual void OnClientError(NetworkConnection conn, int errorCode) { }
		public virtual void OnClientSceneChanged(NetworkConnection conn) { }
	}
}

namespace UnityEngine.Networking.Types
{
	public enum NetworkID : ulong { Invalid = ulong.MaxValue }
	public enum NodeID : ushort { Invalid = 0 }
}

namespace UnityEngine.Networking.NetworkSystem
{
	/// <summary>A message with no content (the game imports this namespace without naming a type from it).</summary>
	public class EmptyMessage : MessageBase { }
}

namespace UnityEngine.Networking.Match
{
	using UnityEngine.Networking.Types;

	/// <summary>A match the service created or joined.</summary>
	public class MatchInfo
	{
		public string address;
		public int port;
		public NetworkID networkId = NetworkID.Invalid;
		public NodeID nodeId = NodeID.Invalid;
		public bool usingRelay;
	}

	/// <summary>A match as listed by the service.</summary>
	public class MatchInfoSnapshot
	{
		public NetworkID networkId = NetworkID.Invalid;
		public string name;
		public int currentSize;
	}

	/// <summary>The engine's matchmaking service client. The service is not rebuilt: every request answers
	/// success=false ("no match service") on the next frame.</summary>
	public class NetworkMatch : MonoBehaviour
	{
		public delegate void BasicResponseDelegate(bool success, string extendedInfo);
		public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

		const string k_NoService = "no match service";

		public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			return Answer("CreateMatch " + matchName, () => callback?.Invoke(false, k_NoService, null));
		}

		public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
		{
			return Answer("ListMatches " + matchNameFilter, () => callback?.Invoke(false, k_NoService, null));
		}

		public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			return Answer("JoinMatch " + netId, () => callback?.Invoke(false, k_NoService, null));
		}

		public Coroutine DropConnection(NetworkID netId, NodeID dropNodeId, int requestDomain, BasicResponseDelegate callback)
		{
			return Answer("DropConnection " + netId, () => callback?.Invoke(false, k_NoService));
		}

		Coroutine Answer(string request, Action respond)
		{
			Debug.Log("[NetworkMatch] " + request + ": " + k_NoService);
			if (gameObject.activeInHierarchy) return StartCoroutine(AnswerNextFrame(respond));
			EngineLoop.Post(respond);
			return null;
		}

		static IEnumerator AnswerNextFrame(Action respond)
		{
			yield return null;
			respond();
		}
	}
}
