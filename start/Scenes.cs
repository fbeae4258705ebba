/*
 * Registers every scene and prefab factory with Engine and builds the boot and title scenes and
 * the block and character prefabs. Main calls RegisterAll before Engine.Start, and Start("Boot")
 * relies on the Boot registration made here. Boot creates objects used across the game, among them
 * FadeManager, which keeps itself across scene loads, and the NetworkManager, whose player prefab
 * comes from a factory registered in RegisterNetPrefabs. Every scene builder ends by adding one
 * EventSystem object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// Builds each scene's objects in place of the .unity files: only what the scripts look up or
    /// need, with the inspector fields set and the buttons connected. One file per scene group.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The project's identifier, as the player settings would give it.
        /// </summary>
        public const string Identifier = "com.example.blockpuzzle";

        public static void RegisterAll()
        {
            // The identifier is set before any scene is built, so scripts reading
            // Application.identifier get the constant.
            Application.identifier = Identifier;
            Engine.RegisterScene("Boot", Boot);
            Engine.RegisterScene("Title", Title);
            Engine.RegisterScene("StageSelect", StageSelect);
            Engine.RegisterScene("Config", Config);
            Engine.RegisterScene("NameSetting", NameSetting);
            Engine.RegisterScene("Ending", Ending);
            Engine.RegisterScene("Introduction", Introduction);
            Engine.RegisterScene("GameMain", GameMain);
            Engine.RegisterScene("Battle", Battle);
            Engine.RegisterPrefab("Objects/block", BlockPrefab);
            // This registers one prefab per character type, pairing CharObjName[i] with
            // (CharType)i.
            for (int i = 0; i < Character.CharObjName.Length; i++)
            {
                // The type is copied into a fresh local on each pass so each lambda keeps its own
                // type; capturing i would give every lambda the loop's final value.
                Character.CharType type = (Character.CharType)i;
                Engine.RegisterPrefab("Objects/" + Character.CharObjName[i], () => CharacterPrefab(type));
            }
            // The menu, game and network factories are registered after the block and character
            // prefabs.
            RegisterMenuPrefabs();
            RegisterGamePrefabs();
            RegisterNetPrefabs();
        }

        static void EventSystemObject()
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
        }

        static void Boot()
        {
            new GameObject("Global").AddComponent<Global>();

            GameObject fade = Ui.Canvas("FadeManager", 100);
            FadeManager fm = fade.AddComponent<FadeManager>();
            // The fade image is 2000 by 4000, far larger than the 640-wide layouts of the scenes.
            fm.mFadeImage = Ui.Image(fade.transform, "FadeImage", 0, 0, 2000, 4000);
            // Both fields are assigned right after AddComponent.
            fm.mLoadingIcon = Ui.Image(fade.transform, "LoadingIcon", 250, -500, 64, 64).gameObject;

            new GameObject("AdMobBanner").AddComponent<AdMobBanner>();

            GameObject net = new GameObject("NetworkManager");
            // playerPrefab is loaded by the NetPlayer name, so RegisterNetPrefabs must have run
            // first, which RegisterAll ensures.
            net.AddComponent<NetworkManager>().playerPrefab = (GameObject)Resources.Load(NetPlayerPrefab);
            net.AddComponent<Network>();
            net.AddComponent<NetDiscovery>();

            // The Boot script is the last object created apart from the EventSystem.
            new GameObject("Boot").AddComponent<global::Boot>();
            EventSystemObject();
        }

        static void Title()
        {
            GameObject canvas = Ui.Canvas("Canvas");
            global::Title title = canvas.AddComponent<global::Title>();
            // DemoBlocks is an empty container.
            Ui.Node(canvas.transform, "DemoBlocks", 0, 0, 0, 0);
            // Three title images share the same position and size.
            Ui.Image(canvas.transform, "TitleImage2", 0, 250, 560, 200);
            Ui.Image(canvas.transform, "TitleImage2en", 0, 250, 560, 200);
            Ui.Image(canvas.transform, "TitleImage2cn", 0, 250, 560, 200);
            Ui.Button(canvas.transform, "ButtonPlay", title, "OnClickPlayButton", 0, -100, 300, 90);
            Ui.Button(canvas.transform, "ButtonVS", title, "OnClickVSButton", 0, -210, 300, 90);
            Ui.Button(canvas.transform, "ButtonConfig", title, "OnClickConfigButton", 0, -320, 300, 90);
            Ui.Button(canvas.transform, "ButtonPolicy", title, "OnClickPolicyButton", 0, -480, 300, 60);
            EventSystemObject();
        }

        /// <summary>
        /// One block: its image and animator, the break pieces, and the pointer trigger that lets a
        /// floating piece be grabbed again.
        /// </summary>
        static GameObject BlockPrefab()
        {
            GameObject go = new GameObject("block");
            // The Image and Animator are added before Block.
            go.AddComponent<Image>();
            go.AddComponent<Animator>();
            Block block = go.AddComponent<Block>();
            // Pointer down and up call Block's methods, named as strings.
            Ui.Trigger(go, EventTriggerType.PointerDown, block, "OnPointerDown");
            Ui.Trigger(go, EventTriggerType.PointerUp, block, "OnPointerUp");
            GameObject broken = Ui.Node(go.transform, "BreakBlock", 0, 0, 0, 0);
            // This makes Image1 to Image3, three 40 by 40 pieces at the block's centre under
            // BreakBlock.
            for (int i = 1; i <= 3; i++)
            {
                Ui.Image(broken.transform, "Image" + i, 0, 0, 40, 40);
            }
            return go;
        }

        /// <summary>
        /// A character of the given type, with its hurry mark.
        /// </summary>
        static GameObject CharacterPrefab(Character.CharType type)
        {
            GameObject go = Ui.Image(null, "Chara", 0, 0, 128, 128).gameObject;
            go.AddComponent<Animator>();
            // The type is set right after AddComponent.
            go.AddComponent<Character>().mCharType = type;
            // HurryImage sits at (40, 60), toward the upper right of the 128 square.
            Ui.Image(go.transform, "HurryImage", 40, 60, 48, 48);
            return go;
        }
    }
}
