// Stand-in for Unity's networking (UNet, UnityEngine.Networking). Not UNet: only the members that
// Network, NetPlayer and NetDiscovery call, at the level NetPlayer's generated code uses
// (../shared/design.md, "Networking"): NetworkManager host and client over TCP on loopback, one
// player object per connection at both ends, commands and RPCs carried as the writer's bytes, and
// NetworkDiscovery announcing a room over UDP on loopback. Both channels ride the one TCP stream.
// Network threads only queue what they read; it is handled on the main thread once a frame.
// Settings: NET_PORT (default 7777) and BROADCAST_PORT (default 47777), Unity's defaults.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public int channel;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    public class MsgType
    {
        public const short ObjectDestroy = 1;
        public const short Rpc = 2;
        public const short ObjectSpawn = 3;
        public const short Command = 5;
    }

    public struct NetworkInstanceId
    {
        public uint Value;
    }

    /// <summary>
    /// A message is a 16-bit size (of what follows the type), a 16-bit type, then its body; numbers
    /// are little-endian, strings a 16-bit byte count and UTF-8.
    /// </summary>
    public class NetworkWriter
    {
        private MemoryStream mStream = new MemoryStream();

        public void Write(byte value)
        {
            mStream.WriteByte(value);
        }

        public void Write(bool value)
        {
            Write((byte)(value ? 1 : 0));
        }

        public void Write(short value)
        {
            Write((byte)value);
            Write((byte)(value >> 8));
        }

        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            Write((short)bytes.Length);
            mStream.Write(bytes, 0, bytes.Length);
        }

        public void Write(NetworkInstanceId value)
        {
            WritePackedUInt32(value.Value);
        }

        /// <summary>
        /// One byte up to 240, two up to 2287, three up to 67823, else a marker and 3 or 4 bytes.
        /// </summary>
        public void WritePackedUInt32(uint value)
        {
            if (value <= 240)
            {
                Write((byte)value);
            }
            else if (value <= 2287)
            {
                Write((byte)((value - 240) / 256 + 241));
                Write((byte)((value - 240) % 256));
            }
            else if (value <= 67823)
            {
                Write((byte)249);
                Write((byte)((value - 2288) / 256));
                Write((byte)((value - 2288) % 256));
            }
            else
            {
                int count = value <= 0xFFFFFF ? 3 : 4;
                Write((byte)(247 + count));
                for (int i = 0; i < count; i++)
                {
                    Write((byte)(value >> (8 * i)));
                }
            }
        }

        public void StartMessage(short msgType)
        {
            Write((short)0);
            Write(msgType);
        }

        /// <summary>
        /// Fills in the size that the message's first two bytes hold a place for.
        /// </summary>
        public void FinishMessage()
        {
            byte[] bytes = mStream.GetBuffer();
            int size = (int)mStream.Length - 4;
            bytes[0] = (byte)size;
            bytes[1] = (byte)(size >> 8);
        }

        public byte[] ToArray()
        {
            return mStream.ToArray();
        }
    }

    public class NetworkReader
    {
        private byte[] mBytes;
        private int mPos;

        public NetworkReader(byte[] bytes)
        {
            mBytes = bytes;
        }

        public byte ReadByte()
        {
            return mBytes[mPos++];
        }

        public bool ReadBoolean()
        {
            return ReadByte() != 0;
        }

        public short ReadInt16()
        {
            return (short)(ReadByte() | ReadByte() << 8);
        }

        public string ReadString()
        {
            int count = (ushort)ReadInt16();
            mPos += count;
            return Encoding.UTF8.GetString(mBytes, mPos - count, count);
        }

        public NetworkInstanceId ReadNetworkId()
        {
            NetworkInstanceId id;
            id.Value = ReadPackedUInt32();
            return id;
        }

        public uint ReadPackedUInt32()
        {
            byte a0 = ReadByte();
            if (a0 < 241)
            {
                return a0;
            }
            byte a1 = ReadByte();
            if (a0 <= 248)
            {
                return (uint)(240 + 256 * (a0 - 241) + a1);
            }
            byte a2 = ReadByte();
            if (a0 == 249)
            {
                return (uint)(2288 + 256 * a1 + a2);
            }
            uint value = (uint)(a1 | a2 << 8 | ReadByte() << 16);
            return a0 == 250 ? value : value | (uint)ReadByte() << 24;
        }
    }

    public static class NetworkServer
    {
        public static bool active;
    }

    public static class NetworkClient
    {
        public static bool active;
    }

    public static class NetworkCRC
    {
        /// <summary>
        /// Empty in this stub. UNet records each behaviour's channel settings here, so that client
        /// and server can compare script configurations when they connect. No such check is made
        /// here.
        /// </summary>
        public static void RegisterBehaviour(string name, int channel)
        {
        }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        /// <summary>
        /// These are plain fields that only this stub's NetworkManager sets, when it creates a
        /// player. In UNet they are read-only properties kept by the spawn system.
        /// </summary>
        public NetworkInstanceId netId;
        public bool isServer;
        public bool isClient;
        public bool isLocalPlayer;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        /// <summary>
        /// Handlers by function hash, with the class whose component they are called on.
        /// </summary>
        internal static Dictionary<int, KeyValuePair<Type, CmdDelegate>> sCommands = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();
        internal static Dictionary<int, KeyValuePair<Type, CmdDelegate>> sRpcs = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();

        private NetworkIdentity Identity
        {
            get { return GetComponent<NetworkIdentity>(); }
        }

        public bool isServer { get { return Identity.isServer; } }
        public bool isClient { get { return Identity.isClient; } }
        public bool isLocalPlayer { get { return Identity.isLocalPlayer; } }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
        {
            sCommands[cmdHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func);
        }

        protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
        {
            sRpcs[cmdHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func);
        }

        /// <summary>
        /// A client's local player sends to the host.
        /// </summary>
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
        {
            NetworkManager manager = NetworkManager.singleton;
            // On a host mServer stays null, so a command from the host's own player is logged as
            // an error and never runs. UNet instead delivers such a command to the server through
            // the host's local client. channelId is ignored.
            if (!isLocalPlayer || manager == null || manager.mServer == null)
            {
                Debug.LogError("Send command attempted with no client running: " + cmdName);
                return;
            }
            writer.FinishMessage();
            manager.mServer.Send(writer.ToArray());
        }

        /// <summary>
        /// The host sends to every client: the ones connected to it and its own.
        /// </summary>
        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
        {
            if (!isServer || NetworkManager.singleton == null)
            {
                Debug.LogError("ClientRpc call on un-spawned object: " + rpcName);
                return;
            }
            writer.FinishMessage();
            // Goes to every connection and to the host's own client, with no observer or ready
            // check. UNet sends only to the object's ready observers.
            NetworkManager.singleton.SendToClients(writer.ToArray());
        }

        /// <summary>
        /// Reads the function hash and netId after the message header and calls the handler on that
        /// object; a message for an object that is gone is dropped.
        /// </summary>
        internal static void Invoke(Dictionary<int, KeyValuePair<Type, CmdDelegate>> handlers, NetworkReader reader, Dictionary<uint, NetworkIdentity> objects)
        {
            int hash = (int)reader.ReadPackedUInt32();
            NetworkIdentity target;
            KeyValuePair<Type, CmdDelegate> handler;
            // A message for an unknown netId or hash is dropped without any log, where UNet logs a
            // warning or error.
            if (objects.TryGetValue(reader.ReadNetworkId().Value, out target) && target && handlers.TryGetValue(hash, out handler))
            {
                handler.Value((NetworkBehaviour)target.GetComponent(handler.Key), reader);
            }
        }

        /// <summary>
        /// Nothing in this stub calls OnSerialize or OnDeserialize, so no state is sent at spawn or
        /// afterwards. UNet uses them for the spawn payload and for dirty updates.
        /// </summary>
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            return false;
        }

        public virtual void OnDeserialize(NetworkReader reader, bool initialState)
        {
        }
    }

    /// <summary>
    /// One TCP connection. A background thread reads whole messages and queues them, then its
    /// closing, for the main thread.
    /// </summary>
    internal class Connection
    {
        private TcpClient mClient;
        private NetworkStream mStream;
        internal NetworkIdentity mPlayer;

        public Connection(TcpClient client, ConcurrentQueue<Action> queue, Action<Connection, byte[]> onMessage, Action<Connection> onClose)
        {
            mClient = client;
            mClient.NoDelay = true;
            mStream = client.GetStream();
            Thread thread = new Thread(() => Read(queue, onMessage, onClose));
            thread.IsBackground = true;
            thread.Start();
        }

        void Read(ConcurrentQueue<Action> queue, Action<Connection, byte[]> onMessage, Action<Connection> onClose)
        {
            try
            {
                byte[] head = new byte[4];
                while (true)
                {
                    mStream.ReadExactly(head, 0, 4);
                    byte[] message = new byte[4 + (head[0] | head[1] << 8)];
                    Array.Copy(head, message, 4);
                    mStream.ReadExactly(message, 4, message.Length - 4);
                    queue.Enqueue(() => onMessage(this, message));
                }
            }
            catch (Exception)
            {
            }
            queue.Enqueue(() => onClose(this));
        }

        public void Send(byte[] message)
        {
            try
            {
                mStream.Write(message, 0, message.Length);
            }
            catch (Exception)
            {
                // The reading thread sees the connection close.
            }
        }

        public void Close()
        {
            mClient.Close();
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        public int networkPort = Setting("NET_PORT", 7777);
        public GameObject playerPrefab;
        public bool isNetworkActive;

        private ConcurrentQueue<Action> mQueue = new ConcurrentQueue<Action>();
        private TcpListener mListener;
        private List<Connection> mClients = new List<Connection>();
        internal Connection mServer;
        private Dictionary<uint, NetworkIdentity> mObjects = new Dictionary<uint, NetworkIdentity>();
        private uint mNextNetId = 1;

        internal static int Setting(string name, int value)
        {
            int port;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out port) ? port : value;
        }

        /// <summary>
        /// While anything is open, frames keep real time, so two copies' waits overlap.
        /// </summary>
        static bool IsOpen()
        {
            return NetworkServer.active || NetworkClient.active || NetworkDiscovery.sRunning > 0;
        }

        void Awake()
        {
            singleton = this;
            Engine.FrameHook += Pump;
            Engine.QuitHook += Shutdown;
            Engine.RealTime = IsOpen;
        }

        void Pump()
        {
            Action action;
            while (mQueue.TryDequeue(out action))
            {
                action();
            }
        }

        void Shutdown()
        {
            StopHost();
            StopClient();
        }

        /// <summary>
        /// Listens on loopback and spawns the host's own player.
        /// </summary>
        public void StartHost()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, networkPort);
            try
            {
                listener.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError("StartServer listen failed: " + e.Message);
                return;
            }
            mListener = listener;
            Thread thread = new Thread(() => Accept(listener));
            thread.IsBackground = true;
            thread.Start();
            NetworkServer.active = true;
            NetworkClient.active = true;
            isNetworkActive = true;
            // The host's player exists as soon as StartHost returns, without the ready and
            // add-player steps that UNet takes first.
            Spawn(null);
        }

        void Accept(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    mQueue.Enqueue(() => OnAccept(listener, client));
                }
            }
            catch (Exception)
            {
            }
        }

        void OnAccept(TcpListener listener, TcpClient client)
        {
            if (listener != mListener)
            {
                client.Close();
                return;
            }
            Connection connection = new Connection(client, mQueue, OnServerMessage, OnServerClose);
            mClients.Add(connection);
            Spawn(connection);
        }

        /// <summary>
        /// A player for the host (owner null) or for a client's connection. Each client learns of
        /// a new player; the new client learns of its own first, then of the others.
        /// </summary>
        void Spawn(Connection owner)
        {
            NetworkIdentity player = Create(mNextNetId++, owner == null);
            foreach (Connection c in mClients)
            {
                c.Send(SpawnMessage(player.netId, c == owner));
            }
            if (owner != null)
            {
                owner.mPlayer = player;
                foreach (NetworkIdentity other in mObjects.Values)
                {
                    if (other != player)
                    {
                        owner.Send(SpawnMessage(other.netId, false));
                    }
                }
            }
        }

        /// <summary>
        /// The message holds only the netId and the local-player flag, and the receiver always
        /// builds playerPrefab. UNet's spawn message also carries the asset id, the position and
        /// the serialized state.
        /// </summary>
        static byte[] SpawnMessage(NetworkInstanceId netId, bool local)
        {
            NetworkWriter writer = new NetworkWriter();
            writer.StartMessage(MsgType.ObjectSpawn);
            writer.Write(netId);
            writer.Write(local);
            writer.FinishMessage();
            return writer.ToArray();
        }

        NetworkIdentity Create(uint netId, bool local)
        {
            NetworkIdentity player = ((GameObject)Instantiate(playerPrefab)).GetComponent<NetworkIdentity>();
            player.netId.Value = netId;
            player.isServer = NetworkServer.active;
            player.isClient = true;
            player.isLocalPlayer = local;
            mObjects[netId] = player;
            return player;
        }

        void Unspawn(uint netId)
        {
            NetworkIdentity player;
            if (mObjects.TryGetValue(netId, out player))
            {
                mObjects.Remove(netId);
                Destroy(player.gameObject);
            }
        }

        void OnServerMessage(Connection connection, byte[] message)
        {
            NetworkReader reader = new NetworkReader(message);
            reader.ReadInt16();
            if (mClients.Contains(connection) && reader.ReadInt16() == MsgType.Command)
            {
                // Runs a command on any object named by its netId, whichever client sent it. UNet
                // checks that the sending connection owns the object.
                NetworkBehaviour.Invoke(NetworkBehaviour.sCommands, reader, mObjects);
            }
        }

        /// <summary>
        /// A client that leaves takes its player with it, here and at the other clients.
        /// </summary>
        void OnServerClose(Connection connection)
        {
            if (!mClients.Remove(connection))
            {
                return;
            }
            connection.Close();
            Unspawn(connection.mPlayer.netId.Value);
            NetworkWriter writer = new NetworkWriter();
            writer.StartMessage(MsgType.ObjectDestroy);
            writer.Write(connection.mPlayer.netId);
            writer.FinishMessage();
            SendToClients(writer.ToArray());
        }

        internal void SendToClients(byte[] message)
        {
            foreach (Connection c in mClients)
            {
                c.Send(message);
            }
            OnClientMessage(null, message);
        }

        /// <summary>
        /// Connects to networkAddress, which must be a loopback address (NetDiscovery gives
        /// 127.0.0.1); any other name stands for 127.0.0.1.
        /// </summary>
        public void StartClient()
        {
            IPAddress address;
            if (!IPAddress.TryParse(networkAddress, out address) || !IPAddress.IsLoopback(address))
            {
                address = IPAddress.Loopback;
            }
            NetworkClient.active = true;
            isNetworkActive = true;
            TcpClient client = new TcpClient(address.AddressFamily);
            try
            {
                // Connect blocks the main thread until the host answers or refuses. UNet connects
                // in the background and reports the outcome through callbacks such as
                // OnClientConnect.
                client.Connect(address, networkPort);
            }
            catch (SocketException e)
            {
                Debug.LogError("Client connect failed: " + e.Message);
                client.Close();
                StopClient();
                return;
            }
            mServer = new Connection(client, mQueue, OnClientMessage, OnClientClose);
        }

        /// <summary>
        /// From the host (connection null: the host's own client).
        /// </summary>
        void OnClientMessage(Connection connection, byte[] message)
        {
            if (connection != mServer)
            {
                return;
            }
            NetworkReader reader = new NetworkReader(message);
            reader.ReadInt16();
            short type = reader.ReadInt16();
            if (type == MsgType.ObjectSpawn)
            {
                uint netId = reader.ReadNetworkId().Value;
                Create(netId, reader.ReadBoolean());
            }
            else if (type == MsgType.ObjectDestroy)
            {
                Unspawn(reader.ReadNetworkId().Value);
            }
            else if (type == MsgType.Rpc)
            {
                NetworkBehaviour.Invoke(NetworkBehaviour.sRpcs, reader, mObjects);
            }
        }

        void OnClientClose(Connection connection)
        {
            if (connection == mServer)
            {
                StopClient();
            }
        }

        void DestroyAll()
        {
            foreach (NetworkIdentity player in mObjects.Values)
            {
                Destroy(player.gameObject);
            }
            mObjects.Clear();
        }

        public void StopHost()
        {
            if (mListener != null)
            {
                mListener.Stop();
                mListener = null;
            }
            foreach (Connection c in mClients)
            {
                c.Close();
            }
            mClients.Clear();
            DestroyAll();
            NetworkServer.active = false;
            NetworkClient.active = false;
            isNetworkActive = false;
        }

        public void StopClient()
        {
            if (mServer != null)
            {
                mServer.Close();
                mServer = null;
            }
            DestroyAll();
            NetworkClient.active = false;
            isNetworkActive = false;
        }
    }

    /// <summary>
    /// A server announces broadcastData every broadcastInterval ms to 127.0.0.1:broadcastPort; a
    /// client listens there and hears each announcement, from 127.0.0.1, in OnReceivedBroadcast.
    /// </summary>
    public class NetworkDiscovery : MonoBehaviour
    {
        internal static int sRunning;

        public int broadcastPort = NetworkManager.Setting("BROADCAST_PORT", 47777);
        public int broadcastInterval = 1000;
        public string broadcastData = "HELLO";
        public bool running;
        public bool isClient;

        private UdpClient mSocket;
        private ConcurrentQueue<KeyValuePair<string, string>> mHeard = new ConcurrentQueue<KeyValuePair<string, string>>();

        void Awake()
        {
            Engine.FrameHook += Pump;
            Engine.QuitHook += StopBroadcast;
        }

        void Pump()
        {
            KeyValuePair<string, string> heard;
            while (mHeard.TryDequeue(out heard))
            {
                if (running && isClient)
                {
                    OnReceivedBroadcast(heard.Key, heard.Value);
                }
            }
        }

        /// <summary>
        /// Returns true without preparing anything, and StartAsServer and StartAsClient work
        /// without it. In UNet the start methods fail until Initialize has been called.
        /// </summary>
        public bool Initialize()
        {
            return true;
        }

        public bool StartAsServer()
        {
            if (running)
            {
                return false;
            }
            UdpClient socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            byte[] data = Encoding.UTF8.GetBytes(broadcastData);
            IPEndPoint to = new IPEndPoint(IPAddress.Loopback, broadcastPort);
            int interval = broadcastInterval;
            Run(socket, () =>
            {
                while (true)
                {
                    try
                    {
                        socket.Send(data, data.Length, to);
                    }
                    catch (SocketException)
                    {
                    }
                    Thread.Sleep(interval);
                }
            });
            return true;
        }

        public bool StartAsClient()
        {
            if (running)
            {
                return false;
            }
            UdpClient socket;
            try
            {
                socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, broadcastPort));
            }
            catch (SocketException e)
            {
                Debug.LogError("NetworkDiscovery StartAsClient: " + e.Message);
                return false;
            }
            Run(socket, () =>
            {
                while (true)
                {
                    IPEndPoint from = null;
                    byte[] data = socket.Receive(ref from);
                    mHeard.Enqueue(new KeyValuePair<string, string>(from.Address.ToString(), Encoding.UTF8.GetString(data)));
                }
            });
            isClient = true;
            return true;
        }

        /// <summary>
        /// The loop ends when StopBroadcast closes the socket.
        /// </summary>
        void Run(UdpClient socket, Action loop)
        {
            mSocket = socket;
            Thread thread = new Thread(() =>
            {
                try
                {
                    loop();
                }
                catch (Exception)
                {
                }
            });
            thread.IsBackground = true;
            thread.Start();
            running = true;
            sRunning++;
        }

        public void StopBroadcast()
        {
            if (!running)
            {
                return;
            }
            mSocket.Close();
            mSocket = null;
            running = false;
            isClient = false;
            sRunning--;
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data)
        {
        }
    }
}
