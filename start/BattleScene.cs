using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Game
{
    public static partial class Scenes
    {
        const string NetPlayerPrefab = "NetPlayer";

        static void Battle()
        {
        }

        static void RegisterNetPrefabs()
        {
        }
    }
}
