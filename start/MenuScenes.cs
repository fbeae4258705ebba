using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public static partial class Scenes
    {
        static void StageSelect()
        {
        }

        static void Config()
        {
        }

        static void NameSetting()
        {
        }

        static void Ending()
        {
        }

        static void Introduction()
        {
        }

        static void RegisterMenuPrefabs()
        {
        }
    }
}
