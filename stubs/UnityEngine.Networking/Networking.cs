// Stand-in for Unity's networking (UNet, UnityEngine.Networking). Not UNet: only the members that
// Network, NetPlayer and NetDiscovery call. (Compile surface; the loopback behaviour comes later.)
using System;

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
        public const short Command = 5;
        public const short Rpc = 2;
    }

    public struct NetworkInstanceId
    {
        public uint Value;
    }

    public class NetworkWriter
    {
        public void Write(short value) { }
        public void Write(string value) { }
        public void Write(NetworkInstanceId value) { }
        public void WritePackedUInt32(uint value) { }
    }

    public class NetworkReader
    {
        public string ReadString() { return string.Empty; }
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
        public static void RegisterBehaviour(string name, int channel) { }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        public bool isServer { get { return false; } }
        public bool isClient { get { return false; } }
        public bool isLocalPlayer { get { return false; } }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { }
        protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { }
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName) { }
        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName) { }
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public GameObject playerPrefab;
        public bool isNetworkActive;

        public void StartHost() { }
        public void StartClient() { }
        public void StopHost() { }
        public void StopClient() { }
    }

    public class NetworkDiscovery : MonoBehaviour
    {
        public int broadcastPort = 47777;
        public bool running;

        public bool Initialize() { return true; }
        public bool StartAsServer() { return true; }
        public bool StartAsClient() { return true; }
        public void StopBroadcast() { }
        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }
    }
}
