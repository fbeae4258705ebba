/*
 * Connects two devices and passes text messages between them. Connect either starts a host with a
 * discovery broadcast or listens for one as a client, and NetPlayer objects register themselves
 * here as local and opponent. Send prefixes each message with an 8-digit sequence number and a
 * 3-letter command. Incoming strings are queued by NetPlayer through AddRecevedData, and game code
 * polls Receive, Find and the Flush methods by command or by number. Disconnect tears the session
 * down and empties the queue.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

public class Network : SingletonMonoBehaviour<Network>
{
	/// <summary>
	/// Every command is exactly three characters because Receive2Command takes characters 8 to 10;
	/// a longer code would spill into the data part.
	/// </summary>
	public const string COMMAND_SEND_NAME = "SNM";
	public const string COMMAND_BATTLE_BLOCKS = "BSB";
	public const string COMMAND_BATTLE_VICTORY = "BSV";
	public const string COMMAND_BATTLE_CHARACTER = "BSC";
	public const string COMMAND_BATTLE_READY = "BSR";
	public const string COMMAND_BATTLE_SEED = "BRS";

    public const string COMMAND_GAME_SYNC = "GSN";
	public const string COMMAND_GAME_NOWCLICK = "GNC";
    public const string COMMAND_GAME_EXTENTSET = "GES";
    public const string COMMAND_GAME_EXTENTDRAG = "GED";
    public const string COMMAND_GAME_EXTENTCUT = "GEC";
    public const string COMMAND_GAME_ADDLINE = "GAL";
    public const string COMMAND_GAME_CNTSYNC = "GCO";
    public const string COMMAND_GAME_LOSE = "GLO";
    public const string COMMAND_GAME_FLOORSYNC = "GFS";
    public const string COMMAND_GAME_FLOATDRAG = "GFD";
    public const string COMMAND_GAME_FLOATTAP = "GFT";
    public const string COMMAND_GAME_FLOATFIX = "GFF";

    private NetPlayer mLocalObject = null;
    private NetPlayer mOpponentObject = null;
    private NetDiscovery mNetDiscovery;

    private bool mIsStart = false;
    private bool mIsHost = false;
    private bool mIsConnect = false;
    /// <summary>
    /// mSendNumber counts messages sent since Connect; mReceiveNumber is the sequence number of the
    /// last message taken by Receive.
    /// </summary>
    private int mSendNumber = 0;
    private int mReceiveNumber = 0;
    
    private bool mIsServer = false;
    public string serverIPAdress = "localhost";

    /// <summary>
    /// Messages wait here in arrival order until Receive or a Flush removes them.
    /// </summary>
    private List<string> mReceiveBuffer = new List<string>();
    private string mReceivedData = null;

    private NetworkManager GetNetworkManager()
    {
        return NetworkManager.singleton;
    }

    /// <summary>
    /// Becoming connected stops the discovery broadcast so no further peer picks up this session.
    /// </summary>
    public void SetIsConnect(bool flg)
    {
        mIsConnect = flg;

        if (flg)
        {
            mNetDiscovery.StopBroadcast();
        }
    }

    /// <summary>
    /// The first registered object is kept; later calls are ignored.
    /// </summary>
    public void SetLocalObject(NetPlayer local)
    {
        if (mLocalObject != null)
        {
            return;
        }
        mLocalObject = local;
    }

    public void SetOpponentObject(NetPlayer opponent)
    {
        if (mOpponentObject != null)
        {
            return;
        }
        mOpponentObject = opponent;
    }

    public bool IsServer()
    {
        return mIsServer;
    }

    public string GetReceivedData()
    {
        return mReceivedData;
    }

    public int GetReceivedNumber()
    {
        return mReceiveNumber;
    }

    private void Awake()
    {
        if (this != SingletonMonoBehaviour<Network>.Instance)
        {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(this.gameObject);

        mIsServer = false;
        mIsStart = false;
        mIsHost = false;

        mNetDiscovery = GetComponent<NetDiscovery>();
    }

    private void Start()
    {
    }
    
    private void Update()
    {
    }

    private void OnDestroy()
    {
    }
    
    /// <summary>
    /// A client does not connect here; NetDiscovery starts the client when a broadcast arrives.
    /// Either role clears the queue and restarts both counters at 0.
    /// </summary>
    public void Connect(bool server)
    {
        mIsServer = server;

        if (mIsServer)
        {
            GetNetworkManager().StartHost();
            mNetDiscovery.Initialize();
            mNetDiscovery.StartAsServer();
            mIsStart = true;
            mIsHost = true;
        }
        else
        {
            mNetDiscovery.Initialize();
            mNetDiscovery.StartAsClient();
            mIsStart = true;
            mIsHost = false;
        }

        mReceiveBuffer.Clear();

        mSendNumber = 0;
        mReceiveNumber = 0;
    }

    public bool IsConnect()
    {
        return mIsConnect;
    }

    /// <summary>
    /// Example: the sixth message (mSendNumber 5) with command BSB and data 12 becomes
    /// 00000005BSB12. The counter advances even when no local object exists yet, so such a message
    /// is lost but its number is still used.
    /// </summary>
    public void Send(string command, string data)
    {
        string str = mSendNumber.ToString("D8") + command + data;

        if (mLocalObject != null)
        {
            mLocalObject.Send(str, true);
        }
        mSendNumber++;
    }
    
    /// <summary>
    /// Takes the oldest queued message with the given command, removes it and records its data and
    /// number. It returns null when none matches, and a matched message with no payload returns an
    /// empty string, not null.
    /// </summary>
    public string Receive(string command)
    {
        string str = null;
        string data = string.Empty;

        mReceivedData = null;

        for (int i = 0; i < mReceiveBuffer.Count; i++)
        {
            str = mReceiveBuffer[i];
            if (Receive2Command(str) == command)
            {
                mReceiveBuffer.RemoveAt(i);

                data = Receive2Data(str);
                mReceivedData = data;

                mReceiveNumber = Receive2Number(str);

                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Strings shorter than 8 characters give -1; int.Parse throws FormatException if the first
    /// eight characters are not a number.
    /// </summary>
    public static int Receive2Number(string str)
    {
        if (str.Length < 8)
        {
            return -1;
        }
        return int.Parse(str.Substring(0, 8));
    }

    /// <summary>
    /// Strings shorter than 11 characters have no command and give an empty string.
    /// </summary>
    public static string Receive2Command(string str)
    {
        if(str.Length < 11)
        {
            return string.Empty;
        }
        return str.Substring(8, 3);
    }

    public static string Receive2Data(string str)
    {
        if(str.Length <= 11)
        {
            return string.Empty;
        }
        return str.Substring(11);
    }
    
    public void AddRecevedData(string data)
    {
        mReceiveBuffer.Add(data);
    }
    
    public void Flush()
    {
        mReceiveBuffer.Clear();
    }

    /// <summary>
    /// The scan restarts after each removal so shifting indexes cannot skip a match; it ends once a
    /// full pass removes nothing, leaving no message with that command.
    /// </summary>
    public void Flush(string command)
    {
        string str = string.Empty;
        while (true)
        {
            bool flg = false;
            for (int i = 0; i < mReceiveBuffer.Count; i++)
            {
                str = mReceiveBuffer[i];
                if (Receive2Command(str) == command)
                {
                    mReceiveBuffer.RemoveAt(i);
                    flg = true;
                    break;
                }
            }
            if (!flg)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Removes every message numbered below the given one; strings too short to carry a number
    /// count as -1 and are removed for any number above -1.
    /// </summary>
    public void Flush(int number)
    {
        string str = string.Empty;
        while (true)
        {
            bool flg = false;
            for (int i = 0; i < mReceiveBuffer.Count; i++)
            {
                str = mReceiveBuffer[i];
                if (Receive2Number(str) < number)
                {
                    mReceiveBuffer.RemoveAt(i);
                    flg = true;
                    break;
                }
            }
            if (!flg)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Only checks for a message; unlike Receive it removes nothing and leaves the received data
    /// unchanged.
    /// </summary>
    public bool Find(string command)
    {
        string str = string.Empty;
        for (int i = 0; i < mReceiveBuffer.Count; i++)
        {
            str = mReceiveBuffer[i];
            if (Receive2Command(str) == command)
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Networking stops only if Connect ran; the host stops hosting and a client stops its client.
    /// The queue and server flag are reset in every case.
    /// </summary>
    public void Disconnect()
    {
        if (mIsStart)
        {
            if (mNetDiscovery.running)
            {
                mNetDiscovery.StopBroadcast();
            }

            if (mIsHost)
            {
                GetNetworkManager().StopHost();
            }
            else
            {
                GetNetworkManager().StopClient();
            }
            mIsStart = false;
            mIsHost = false;
        }
        mReceiveBuffer.Clear();
        mIsServer = false;
    }
}
