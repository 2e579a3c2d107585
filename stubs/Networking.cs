// A small working replacement over TCP for Unity's networking (UnityEngine.Networking): the
// members that src/ calls. A message travels as its id, its length and the bytes that Serialize
// wrote; what has arrived is handled on Engine.Step, on the engine's one thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UnityEngine.Networking {

	public delegate void NetworkMessageDelegate (NetworkMessage netMsg);

	public class MsgType {

		public const short Connect = 32;
		public const short Disconnect = 33;
		public const short Error = 34;

	}

	public abstract class MessageBase {

		public virtual void Serialize (NetworkWriter writer) {
		}

		public virtual void Deserialize (NetworkReader reader) {
		}

	}

	public class NetworkWriter {

		internal MemoryStream stream = new MemoryStream ();
		BinaryWriter writer;

		public NetworkWriter () {
			writer = new BinaryWriter (stream);
		}

		public void Write (string value) {
			writer.Write (value);
		}

		public void Write (float value) {
			writer.Write (value);
		}

		public void Write (Color32 value) {
			writer.Write (new byte[] { value.r, value.g, value.b, value.a });
		}

		public void Write (Vector2 value) {
			writer.Write (value.x);
			writer.Write (value.y);
		}

	}

	public class NetworkReader {

		BinaryReader reader;

		public NetworkReader (byte[] data) {
			reader = new BinaryReader (new MemoryStream (data));
		}

		public string ReadString () {
			return reader.ReadString ();
		}

		public float ReadSingle () {
			return reader.ReadSingle ();
		}

		public Color32 ReadColor32 () {
			return new Color32 (reader.ReadByte (), reader.ReadByte (), reader.ReadByte (), reader.ReadByte ());
		}

		public Vector2 ReadVector2 () {
			return new Vector2 (reader.ReadSingle (), reader.ReadSingle ());
		}

	}

	public class NetworkMessage {

		public short msgType;
		public NetworkConnection conn;
		public NetworkReader reader;

		public T ReadMessage<T> () where T : MessageBase, new() {
			T message = new T ();
			message.Deserialize (reader);
			return message;
		}

	}

	/// <summary>
	/// One end of a connection: a socket, or a peer in this process for the local client.
	/// </summary>
	public class NetworkConnection {

		Socket socket;
		internal NetworkConnection peer;
		internal bool closed;
		Dictionary<short, NetworkMessageDelegate> handlers;
		List<byte> received = new List<byte> ();

		internal NetworkConnection (Socket socket, Dictionary<short, NetworkMessageDelegate> handlers) {
			this.socket = socket;
			this.handlers = handlers;
		}

		internal void Send (short msgType, MessageBase msg) {
			NetworkWriter writer = new NetworkWriter ();
			msg.Serialize (writer);
			byte[] body = writer.stream.ToArray ();
			List<byte> frame = new List<byte> (BitConverter.GetBytes (msgType));
			frame.AddRange (BitConverter.GetBytes (body.Length));
			frame.AddRange (body);
			if (socket != null) {
				socket.Send (frame.ToArray ());
			}
			else {
				peer.received.AddRange (frame);
			}
		}

		/// <summary>
		/// Handles each whole message that has arrived; false once the connection is closed.
		/// </summary>
		internal bool Pump () {
			if (socket != null && !closed) {
				if (socket.Poll (0, SelectMode.SelectRead) && socket.Available == 0) {
					closed = true;
				}
				else if (socket.Available > 0) {
					byte[] buffer = new byte[socket.Available];
					socket.Receive (buffer);
					received.AddRange (buffer);
				}
			}
			while (received.Count >= 6) {
				byte[] data = received.ToArray ();
				int length = BitConverter.ToInt32 (data, 2);
				if (data.Length < 6 + length) {
					break;
				}
				received.RemoveRange (0, 6 + length);
				Invoke (handlers, BitConverter.ToInt16 (data, 0), data[6..(6 + length)], this);
			}
			return !closed;
		}

		internal void Close () {
			closed = true;
			socket?.Close ();
			if (peer != null) {
				peer.closed = true;
			}
		}

		internal static void Invoke (Dictionary<short, NetworkMessageDelegate> handlers, short msgType, byte[] body, NetworkConnection conn) {
			if (handlers.TryGetValue (msgType, out NetworkMessageDelegate handler)) {
				handler (new NetworkMessage { msgType = msgType, conn = conn, reader = new NetworkReader (body) });
			}
		}

	}

	public class NetworkServer {

		static TcpListener listener;
		static Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate> ();
		static List<NetworkConnection> connections = new List<NetworkConnection> ();

		/// <summary>
		/// Listens on all interfaces.
		/// </summary>
		public static bool Listen (int serverPort) {
			// This stub always answers true, and a port that cannot be bound makes Start throw,
			// where Unity's Listen answers false instead.
			listener = new TcpListener (IPAddress.Any, serverPort);
			listener.Start ();
			return true;
		}

		public static void RegisterHandler (short msgType, NetworkMessageDelegate handler) {
			handlers[msgType] = handler;
		}

		public static bool SendToAll (short msgType, MessageBase msg) {
			foreach (NetworkConnection conn in connections) {
				conn.Send (msgType, msg);
			}
			return true;
		}

		public static void DisconnectAll () {
			foreach (NetworkConnection conn in connections) {
				conn.Close ();
			}
			connections.Clear ();
		}

		public static void Shutdown () {
			listener?.Stop ();
			listener = null;
			DisconnectAll ();
		}

		/// <summary>
		/// Joins a client of this process to the server, without a socket.
		/// </summary>
		internal static NetworkConnection ConnectLocal (Dictionary<short, NetworkMessageDelegate> clientHandlers) {
			NetworkConnection serverEnd = new NetworkConnection (null, handlers);
			NetworkConnection clientEnd = new NetworkConnection (null, clientHandlers);
			serverEnd.peer = clientEnd;
			clientEnd.peer = serverEnd;
			connections.Add (serverEnd);
			return clientEnd;
		}

		internal static void Pump () {
			while (listener != null && listener.Pending ()) {
				connections.Add (new NetworkConnection (listener.AcceptSocket (), handlers));
			}
			connections.RemoveAll (conn => !conn.Pump ());
		}

	}

	public class NetworkClient {

		static List<NetworkClient> clients = new List<NetworkClient> ();
		Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate> ();
		TcpClient tcp;
		Task connecting;
		NetworkConnection connection;

		public void Connect (string serverIp, int serverPort) {
			tcp = new TcpClient ();
			connecting = tcp.ConnectAsync (serverIp, serverPort);
			clients.Add (this);
		}

		internal void ConnectLocal () {
			connection = NetworkServer.ConnectLocal (handlers);
			connecting = Task.CompletedTask;
			clients.Add (this);
		}

		public void RegisterHandler (short msgType, NetworkMessageDelegate handler) {
			handlers[msgType] = handler;
		}

		/// <summary>
		/// Sends nothing and answers false before the connection is made.
		/// </summary>
		public bool Send (short msgType, MessageBase msg) {
			if (connection == null) {
				return false;
			}
			connection.Send (msgType, msg);
			return true;
		}

		public void Disconnect () {
			connection?.Close ();
			tcp?.Close ();
			clients.Remove (this);
		}

		internal static void ShutdownAll () {
			foreach (NetworkClient client in clients.ToArray ()) {
				client.Disconnect ();
			}
		}

		/// <summary>
		/// Connect runs once the connection is made, Error when it fails, Disconnect when the
		/// other end closes.
		/// </summary>
		internal static void PumpAll () {
			foreach (NetworkClient client in clients.ToArray ()) {
				if (client.connecting != null) {
					if (!client.connecting.IsCompleted) {
						continue;
					}
					if (client.connecting.IsFaulted) {
						client.Disconnect ();
						NetworkConnection.Invoke (client.handlers, MsgType.Error, new byte[0], null);
						continue;
					}
					client.connecting = null;
					client.connection = client.connection ?? new NetworkConnection (client.tcp.Client, client.handlers);
					NetworkConnection.Invoke (client.handlers, MsgType.Connect, new byte[0], client.connection);
				}
				if (!client.connection.Pump ()) {
					client.Disconnect ();
					NetworkConnection.Invoke (client.handlers, MsgType.Disconnect, new byte[0], client.connection);
				}
			}
		}

	}

	public class ClientScene {

		public static NetworkClient ConnectLocalServer () {
			NetworkClient client = new NetworkClient ();
			client.ConnectLocal ();
			return client;
		}

	}

}
