// Stand-in for the engine's multiplayer layer (UNET: UnityEngine.Networking with .Match, .Types, .NetworkSystem):
// written from the game's calls. A host's server listens on 127.0.0.1 and clients in other processes connect to
// it over TCP; the host's own client is linked in-process. Messages are delivered to the registered handlers on
// the main thread's next frame. The matchmaking and relay service (NetworkMatch) is a plain stand-in: a folder of
// match listings that every game on this machine reads (env UNET_MATCH_REGISTRY, default <temp>/UnetMatches).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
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

	/// <summary>One end of a link between a client and the server: in this process (the host's own client) or over TCP.</summary>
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
		internal TcpClient m_Socket;

		/// <summary>Serialises the message now; the other end's handlers get it on their next frame.</summary>
		internal static bool Transmit(NetworkConnection from, short msgType, MessageBase msg)
		{
			if (from == null || !from.isConnected || (from.m_Peer == null && from.m_Socket == null)) return false;
			var writer = new NetworkWriter();
			msg.Serialize(writer);
			byte[] bytes = writer.ToArray();
			if (from.m_Socket != null) return from.Write(msgType, bytes);
			NetworkConnection to = from.m_Peer;
			EngineLoop.Post(() => to.Deliver(msgType, bytes));
			return true;
		}

		/// <summary>Hands a received message to this end's handlers: its client's, or the server's.</summary>
		void Deliver(short msgType, byte[] bytes)
		{
			if (!isConnected) return;
			var handlers = m_Client != null ? m_Client.m_Handlers : NetworkServer.s_Handlers;
			NetworkMessageDelegate handler;
			if (!handlers.TryGetValue(msgType, out handler))
			{
				Debug.LogError("Unknown message ID " + msgType + " connId:" + connectionId);
				return;
			}
			handler(new NetworkMessage { msgType = msgType, conn = this, reader = new NetworkReader(bytes) });
		}

		/// <summary>Sends one frame over the link: the length (int32), the message type (int16), the bytes.</summary>
		bool Write(short msgType, byte[] bytes)
		{
			var frame = new MemoryStream();
			var writer = new BinaryWriter(frame);
			writer.Write(bytes.Length);
			writer.Write(msgType);
			writer.Write(bytes);
			try
			{
				m_Socket.GetStream().Write(frame.GetBuffer(), 0, (int)frame.Length);
				return true;
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
			{
				lastError = NetworkError.Timeout;
				return false;
			}
		}

		/// <summary>Reads the link's frames on a thread of its own, each delivered on the main thread; when the
		/// other end goes away (not when this end closes), lost runs there.</summary>
		internal void StartReading(Action lost)
		{
			TcpClient socket = m_Socket;
			new Thread(() =>
			{
				NetworkError error = NetworkError.Ok;
				try
				{
					var reader = new BinaryReader(socket.GetStream());
					while (true)
					{
						int length = reader.ReadInt32();
						short msgType = reader.ReadInt16();
						byte[] bytes = reader.ReadBytes(length);
						if (bytes.Length < length) break;
						EngineLoop.Post(() => Deliver(msgType, bytes));
					}
				}
				catch (EndOfStreamException) { }
				catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException) { error = NetworkError.Timeout; }
				EngineLoop.Post(() =>
				{
					if (!isConnected || m_Socket != socket) return;
					Close();
					lastError = error;
					lost();
				});
			}) { IsBackground = true, Name = "UNET link " + address }.Start();
		}

		internal void Close()
		{
			isConnected = false;
			if (m_Socket != null) m_Socket.Close();
		}
	}

	/// <summary>A client: connects to the server (the host's own client in-process, any other over TCP) and sends it messages.</summary>
	public class NetworkClient
	{
		/// <summary>How long a client keeps trying to reach a host that is not listening yet.</summary>
		static readonly TimeSpan s_ConnectTimeout = TimeSpan.FromSeconds(5);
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

		/// <summary>Connects to the server of this process; the manager hears OnClientConnect next frame.</summary>
		internal void ConnectInProcess()
		{
			connection = new NetworkConnection { m_Client = this };
			var conn = connection;
			var manager = m_Manager;
			NetworkServer.Accept(conn);
			EngineLoop.Post(() => { if (manager != null && conn.isConnected) manager.OnClientConnect(conn); });
		}

		/// <summary>
		/// Connects over TCP to the host at info's address and port, trying again while nothing listens
		/// there yet; the manager hears OnClientConnect, or OnClientDisconnect (lastError Timeout) when
		/// it cannot connect, on the main thread.
		/// </summary>
		internal void ConnectRemote(MatchInfo info)
		{
			connection = new NetworkConnection { m_Client = this, address = info == null ? "" : info.address + ":" + info.port };
			var conn = connection;
			var manager = m_Manager;
			new Thread(() =>
			{
				TcpClient socket = null;
				var clock = System.Diagnostics.Stopwatch.StartNew();
				while (socket == null && info != null && clock.Elapsed < s_ConnectTimeout)
				{
					var attempt = new TcpClient { NoDelay = true };
					try { attempt.Connect(info.address, info.port); socket = attempt; }
					catch (SocketException) { attempt.Close(); Thread.Sleep(100); }
				}
				EngineLoop.Post(() =>
				{
					if (!s_AllClients.Contains(this))
					{
						if (socket != null) socket.Close();
						return;
					}
					if (socket == null)
					{
						conn.lastError = NetworkError.Timeout;
						Debug.Log("[Networking] no server at " + conn.address);
						if (manager != null) manager.OnClientDisconnect(conn);
						return;
					}
					conn.m_Socket = socket;
					conn.isConnected = true;
					conn.StartReading(() => { if (manager != null) manager.OnClientDisconnect(conn); });
					if (manager != null) manager.OnClientConnect(conn);
				});
			}) { IsBackground = true, Name = "UNET connect" }.Start();
		}

		/// <summary>Closes the link; the server's manager (if another one) hears OnServerDisconnect next frame.</summary>
		internal void Shutdown()
		{
			s_AllClients.Remove(this);
			var conn = connection;
			if (conn == null || !conn.isConnected) return;
			conn.Close();
			if (conn.m_Socket == null) NetworkServer.Dropped(conn.m_Peer, m_Manager);
		}
	}

	/// <summary>The server of this process: it listens on the host's match port; its connections and message handlers.</summary>
	public static class NetworkServer
	{
		internal static readonly Dictionary<short, NetworkMessageDelegate> s_Handlers = new Dictionary<short, NetworkMessageDelegate>();
		static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
		static NetworkManager s_Manager;
		static TcpListener s_Listener;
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

		/// <summary>Starts the server; with a match, it listens for other games' clients at the match's address and port.</summary>
		internal static void Listen(NetworkManager manager, MatchInfo info)
		{
			if (info != null && info.port > 0)
			{
				var listener = new TcpListener(IPAddress.Parse(info.address), info.port);
				listener.Start();
				s_Listener = listener;
				new Thread(() => AcceptAll(listener)) { IsBackground = true, Name = "UNET listen " + info.port }.Start();
			}
			active = true;
			s_Manager = manager;
		}

		static void AcceptAll(TcpListener listener)
		{
			try
			{
				while (true)
				{
					TcpClient socket = listener.AcceptTcpClient();
					socket.NoDelay = true;
					EngineLoop.Post(() => AcceptRemote(listener, socket));
				}
			}
			catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) { }
		}

		/// <summary>A client of another game connected: its link joins the server's connections.</summary>
		static void AcceptRemote(TcpListener listener, TcpClient socket)
		{
			if (s_Listener != listener)
			{
				socket.Close();
				return;
			}
			var serverEnd = new NetworkConnection { connectionId = s_NextConnectionId++, isConnected = true, m_Socket = socket, address = socket.Client.RemoteEndPoint.ToString() };
			s_Connections.Add(serverEnd);
			serverEnd.StartReading(() => Dropped(serverEnd, null));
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

		/// <summary>Stops listening and closes every link: an in-process client's manager (other than the stopping
		/// one) hears OnClientDisconnect next frame, a client in another game when its link closes.</summary>
		internal static void Shutdown(NetworkManager by)
		{
			if (s_Listener != null) s_Listener.Stop();
			s_Listener = null;
			foreach (var serverEnd in s_Connections.ToArray())
			{
				serverEnd.Close();
				var clientEnd = serverEnd.m_Peer;
				if (clientEnd == null) continue;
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
			try
			{
				NetworkServer.Listen(this, info);
			}
			catch (SocketException e)
			{
				Debug.LogError("StartHost: cannot listen on " + info.address + ":" + info.port + ": " + e.Message);
				return null;
			}
			OnStartHost();
			return StartClient(info);
		}

		/// <summary>Starts a client: the host's own connects in-process, any other to the match's address and port.</summary>
		public NetworkClient StartClient(MatchInfo info)
		{
			m_Client = new NetworkClient { m_Manager = this };
			OnStartClient(m_Client);
			if (NetworkServer.active) m_Client.ConnectInProcess();
			else m_Client.ConnectRemote(info);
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

	/// <summary>
	/// The engine's matchmaking and relay service client, as a plain stand-in: every game on this machine
	/// lists its matches in one folder (env UNET_MATCH_REGISTRY, default &lt;temp&gt;/UnetMatches), a file per
	/// match naming the host's address (127.0.0.1) and the free port its server is to listen on. A request
	/// is done at once and answered on the next frame.
	/// </summary>
	public class NetworkMatch : MonoBehaviour
	{
		public delegate void BasicResponseDelegate(bool success, string extendedInfo);
		public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

		const NodeID k_HostNode = (NodeID)1;

		/// <summary>A listed match, as its file holds it.</summary>
		class Listing
		{
			public string name;
			public string address;
			public int port;
			public uint size;
			public int currentSize;
		}

		static string Folder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("UNET_MATCH_REGISTRY");
				return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "UnetMatches") : folder;
			}
		}

		static string FileOf(NetworkID netId) { return Path.Combine(Folder, (ulong)netId + ".match"); }

		static Listing Read(NetworkID netId)
		{
			try { return Newtonsoft.Json.JsonConvert.DeserializeObject<Listing>(File.ReadAllText(FileOf(netId))); }
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is Newtonsoft.Json.JsonException) { return null; }
		}

		/// <summary>Replaces the match's file whole, so a reader in another game never sees half of it.</summary>
		static void Write(NetworkID netId, Listing listing)
		{
			Directory.CreateDirectory(Folder);
			string temp = FileOf(netId) + "." + Guid.NewGuid().ToString("N");
			File.WriteAllText(temp, Newtonsoft.Json.JsonConvert.SerializeObject(listing));
			File.Move(temp, FileOf(netId), true);
		}

		public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var info = new MatchInfo { address = "127.0.0.1", port = ((IPEndPoint)probe.LocalEndpoint).Port, networkId = (NetworkID)(ulong)System.Random.Shared.NextInt64(long.MaxValue), nodeId = k_HostNode };
			probe.Stop();
			Write(info.networkId, new Listing { name = matchName, address = info.address, port = info.port, size = matchSize, currentSize = 1 });
			return Answer("CreateMatch " + matchName + ": " + info.networkId, () => callback?.Invoke(true, "", info));
		}

		/// <summary>The matches whose name holds the filter, oldest first.</summary>
		public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
		{
			var matches = new List<MatchInfoSnapshot>();
			var files = Directory.Exists(Folder) ? new DirectoryInfo(Folder).GetFiles("*.match") : new FileInfo[0];
			Array.Sort(files, (x, y) => x.CreationTimeUtc.CompareTo(y.CreationTimeUtc));
			foreach (var file in files)
			{
				ulong id;
				if (!ulong.TryParse(Path.GetFileNameWithoutExtension(file.Name), out id)) continue;
				var listing = Read((NetworkID)id);
				if (listing == null || (!string.IsNullOrEmpty(matchNameFilter) && (listing.name == null || !listing.name.Contains(matchNameFilter)))) continue;
				matches.Add(new MatchInfoSnapshot { networkId = (NetworkID)id, name = listing.name, currentSize = listing.currentSize });
			}
			int from = Math.Min(matches.Count, startPageNumber * resultPageSize);
			var page = matches.GetRange(from, Math.Min(resultPageSize, matches.Count - from));
			return Answer("ListMatches " + matchNameFilter + ": " + page.Count, () => callback?.Invoke(true, "", page));
		}

		public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			var listing = Read(netId);
			string refusal = listing == null ? "match not found" : listing.currentSize >= listing.size ? "match full" : null;
			if (refusal != null) return Answer("JoinMatch " + netId + ": " + refusal, () => callback?.Invoke(false, refusal, null));
			listing.currentSize++;
			Write(netId, listing);
			var info = new MatchInfo { address = listing.address, port = listing.port, networkId = netId, nodeId = (NodeID)listing.currentSize };
			return Answer("JoinMatch " + netId + ": " + info.address + ":" + info.port, () => callback?.Invoke(true, "", info));
		}

		/// <summary>Leaves the match; the host leaving ends it (its listing goes).</summary>
		public Coroutine DropConnection(NetworkID netId, NodeID dropNodeId, int requestDomain, BasicResponseDelegate callback)
		{
			var listing = Read(netId);
			if (listing != null && dropNodeId == k_HostNode) File.Delete(FileOf(netId));
			else if (listing != null) { listing.currentSize--; Write(netId, listing); }
			bool done = listing != null;
			return Answer("DropConnection " + netId + ": " + (done ? "ok" : "match not found"), () => callback?.Invoke(done, done ? "" : "match not found"));
		}

		Coroutine Answer(string request, Action respond)
		{
			Debug.Log("[NetworkMatch] " + request);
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
