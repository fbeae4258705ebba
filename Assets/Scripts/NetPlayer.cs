/*
 * Carries string messages between the two players' copies of the networked player object. Start
 * records whether this copy is client, server and local, then registers it with the Network
 * component as the local object, or as the opponent, which also marks the link connected. Send
 * works only on the local copy: the host broadcasts with an RPC and a pure client sends a command
 * to the server. Each receiving side appends the string to Network's receive buffer. The static
 * constructor binds the command and RPC ids to the Invoke methods that unpack incoming strings.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetPlayer : NetworkBehaviour
{
    bool mIsClient;
    bool mIsServer;
    bool mIsLocal;

    public bool IsClient()
    {
        return mIsClient;
    }

    public bool IsServer()
    {
        return mIsServer;
    }

    /// <summary>
    /// The host is the one copy that is both client and server at once.
    /// </summary>
    public bool IsHost()
    {
        if (mIsClient && mIsServer)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool IsLocal()
    {
        return mIsLocal;
    }

    private NetworkManager GetNetworkManager()
    {
        return NetworkManager.singleton;
    }

    /// <summary>
    /// Requires the Network component to sit on the same GameObject as the active NetworkManager.
    /// </summary>
    private Network GetNetwork()
    {
        GameObject obj = GetNetworkManager().gameObject;
        return obj.GetComponent<Network>();
    }

    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);

        mIsClient = false;
        mIsServer = false;
        mIsLocal = false;
    }

    /// <summary>
    /// The suffixes only label the object name, for example NetObj_CL_SV_LO for the host's own
    /// player.
    /// </summary>
    private void Start()
    {
        string str = "NetObj";

        if (isClient)
        {
            str += "_CL";
            mIsClient = true;
        }
        if (isServer)
        {
            str += "_SV";
            mIsServer = true;
        }
        if (isLocalPlayer)
        {
            str += "_LO";
            GetNetwork().SetLocalObject(this.GetComponent<NetPlayer>());
            mIsLocal = true;
        }
        else
        {
            // The other player's object appearing is what marks the link connected, which also
            // stops the discovery broadcast.
            GetNetwork().SetOpponentObject(this.GetComponent<NetPlayer>());
            GetNetwork().SetIsConnect(true);
        }
        this.name = str;
    }

    /// <summary>
    /// Runs on the server copy, so a client's message lands in the host's receive buffer.
    /// </summary>
    [Command]
    void CmdCommand(string command)
    {
        if (isServer)
        {
            GetNetwork().AddRecevedData(command);
        }
    }

    [Command(channel = 1)]
    void CmdCommand1(string command)
    {
        if (isServer)
        {
            GetNetwork().AddRecevedData(command);
        }
    }

    /// <summary>
    /// The host sends through this RPC too, so the isServer check keeps it from queueing its own
    /// messages.
    /// </summary>
    [ClientRpc]
    void RpcCommand(string command)
    {
        if (!isServer)
        {
            GetNetwork().AddRecevedData(command);
        }
    }

    private void Update()
    {
        if (!isLocalPlayer)
        {
            return;
        }
    }

    /// <summary>
    /// The NetworkManager check skips the disconnect flag when no manager singleton exists any
    /// more.
    /// </summary>
    private void OnDestroy()
    {
        if (GetNetworkManager() != null)
        {
            GetNetwork().SetIsConnect(false);
        }
    }
    
    /// <summary>
    /// Non-local copies return at once, so only the player's own object can send. On the host every
    /// message goes out by RPC; a client picks command channel 0 when safe is true and channel 1
    /// otherwise.
    /// </summary>
    public void Send(string data, bool safe = true)
    {
        if (!isLocalPlayer)
        {
            return;
        }

        if (isServer)
        {
            CallRpcCommand(data);
        }
        else
        {
            if (safe)
            {
                CallCmdCommand(data);
            }
            else
            {
                CallCmdCommand1(data);
            }
        }
    }

    private void UNetVersion()
    {
    }

    protected static void InvokeCmdCmdCommand(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdCommand called on client.");
            return;
        }
        ((NetPlayer)obj).CmdCommand(reader.ReadString());
    }

    protected static void InvokeCmdCmdCommand1(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdCommand1 called on client.");
            return;
        }
        ((NetPlayer)obj).CmdCommand1(reader.ReadString());
    }

    /// <summary>
    /// On the host the command body runs directly; otherwise the writer holds a header, the message
    /// type, the command id, this object's netId and the string, in the order the receiving side
    /// expects.
    /// </summary>
    public void CallCmdCommand(string command)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdCommand called on server.");
            return;
        }

        if (isServer)
        {
            CmdCommand(command);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Command);
        writer.WritePackedUInt32((uint)kCmdCmdCommand);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(command);
        SendCommandInternal(writer, 0, "CmdCommand");
    }

    static int kCmdCmdCommand = -886859923;
    public void CallCmdCommand1(string command)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdCommand1 called on server.");
            return;
        }

        if (isServer)
        {
            CmdCommand1(command);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Command);
        writer.WritePackedUInt32((uint)kCmdCmdCommand1);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(command);
        SendCommandInternal(writer, 1, "CmdCommand1");
    }

    static int kCmdCmdCommand1 = -1722853788;
    protected static void InvokeRpcRpcCommand(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcCommand called on server.");
            return;
        }
        ((NetPlayer)obj).RpcCommand(reader.ReadString());
    }

    public void CallRpcCommand(string command)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcCommand called on client.");
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Rpc);
        writer.WritePackedUInt32((uint)kRpcRpcCommand);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(command);
        SendRPCInternal(writer, 0, "RpcCommand");
    }

    static int kRpcRpcCommand = 1882429143;

    /// <summary>
    /// The ids registered here must equal the ones written by the Call methods, or incoming
    /// messages will not reach the Invoke methods.
    /// </summary>
    static NetPlayer()
    {
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetPlayer), kCmdCmdCommand, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdCommand));
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetPlayer), kCmdCmdCommand1, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdCommand1));
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetPlayer), kRpcRpcCommand, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcCommand));
        NetworkCRC.RegisterBehaviour("NetPlayer", 0);
    }

    /// <summary>
    /// No state is synchronised for this object; all data travels as command or RPC strings.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return false;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
}
