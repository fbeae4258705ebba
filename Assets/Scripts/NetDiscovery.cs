/*
 * On a client, the first discovery broadcast heard while no session is active sets the sender's
 * address and starts a client.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetDiscovery : NetworkDiscovery
{
    private NetworkManager GetNetworkManager()
    {
        return NetworkManager.singleton;
    }

    public override void OnReceivedBroadcast(string fromAddress, string data)
    {
        if (GetNetworkManager().isNetworkActive)
        {
            return;
        }
        GetNetworkManager().networkAddress = fromAddress;
        GetNetworkManager().StartClient();
    }
}
