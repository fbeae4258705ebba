using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public static partial class Scenes
    {
        static void GameMain()
        {
        }

        static void RegisterGamePrefabs()
        {
        }
    }
}
