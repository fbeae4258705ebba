/*
 * Builds the network lobby scene and registers the player object that network matches spawn.
 * Battle makes one canvas whose Battle component is the click target of every button and toggle.
 * It fills that component's character-button and toggle arrays as it goes. SettingToggles makes
 * each three-toggle row of the settings panel. Later objects are drawn over earlier ones, so the
 * mask and the dialog are created late. RegisterNetPrefabs stores a factory under the same name
 * Boot passes to Resources.Load for the NetworkManager's player prefab.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Game
{
    public static partial class Scenes
    {
        /// <summary>
        /// Both the factory registration and Boot's Resources.Load use this string, so the two must
        /// stay equal.
        /// </summary>
        const string NetPlayerPrefab = "NetPlayer";

        /// <summary>
        /// The network lobby: names, room buttons, the settings panel (characters, block size,
        /// victory count and the mask that covers them while waiting) and the disconnect dialog.
        /// </summary>
        static void Battle()
        {
            GameObject canvas = Ui.Canvas("Canvas");
            // The Battle component sits on the canvas itself and is passed as the target of every
            // button and toggle below.
            global::Battle battle = canvas.AddComponent<global::Battle>();
            Transform c = canvas.transform;
            // Texts start empty, and scripts find them by these names; the numbers are x, y, width
            // and height in canvas units.
            Ui.Text(c, "Text", string.Empty, 0, 500, 600, 60);
            Ui.Text(c, "Text2", string.Empty, 0, 430, 600, 60);
            Ui.Text(c, "NameText1", string.Empty, 0, 340, 500, 60);
            Ui.Text(c, "NameText2", string.Empty, 0, 260, 500, 60);
            Ui.Text(c, "MessageText", string.Empty, 0, 180, 600, 100);
            // Each button calls the method named by the string on battle.
            Ui.Button(c, "ButtonMakeRoom", battle, "OnClickMakeRoomButton", 0, 40, 360, 90);
            Ui.Button(c, "ButtonFindRoom", battle, "OnClickFindRoomButton", 0, -80, 360, 90);
            Ui.Button(c, "ButtonCancel", battle, "OnClickCancelButton", 0, -200, 300, 80);

            // The panel node is centred with a size of 640 by 1136; the character row, both toggle
            // rows and the mask are its children.
            GameObject setting = Ui.Node(c, "BattleSetting", 0, 0, 640, 1136);
            GameObject select = Ui.Node(setting.transform, "SelectCharacter", 0, 120, 600, 60);
            Ui.Text(select.transform, "Text", string.Empty, 0, 0, 600, 40);
            // The array is already allocated in the Battle component, and its length sets how many
            // character buttons are made.
            for (int i = 0; i < battle.mCharButtons.Length; i++)
            {
                battle.mCharButtons[i] = CharButtonAt(select.transform, "CharButton" + i);
            }
            // The block-size row sits at y -150 and the victory row at -300; each call returns
            // three toggles whose clicks pass 0, 1 or 2.
            battle.mBlockButtons = SettingToggles(setting.transform, "ToggleBlockSize", battle, "OnClickBlockSizeButton", -150);
            battle.mVictoryButtons = SettingToggles(setting.transform, "ToggleVictory", battle, "OnClickVictoryButton", -300);
            // Only the victory toggles get captions here: index 0 reads 5, index 1 reads 10 and
            // index 2 reads 20.
            string[] victory = { "5", "10", "20" };
            for (int i = 0; i < victory.Length; i++)
            {
                // This relies on every toggle having a child named Label that carries a Text.
                battle.mVictoryButtons[i].transform.Find("Label").GetComponent<Text>().text = victory[i];
            }
            // Last in the panel, over the characters and toggles but not the Start button.
            Ui.Image(setting.transform, "RaycastMask", 0, -105, 640, 590, true);

            // The mask is centred at -105 and is 590 tall, so it spans y 190 to -400; Start, at
            // -450 and 80 tall, spans -410 to -490 and lies below it.
            Ui.Button(c, "ButtonStart", battle, "OnClickStartButton", 0, -450, 300, 80);
            Ui.Label(Ui.Button(c, "ButtonBack", battle, "OnClickBackButton", 0, -530, 200, 60), "Back");
            Ui.Button(c, "ButtonNetComTest", battle, "OnClickNetComTest", 220, -530, 180, 60);

            // Last, so it covers the screen while open.
            Image dialog = Ui.Blocker(c, "Dialog");
            // The Dialog component goes on the blocker image, so the text and OK button below are
            // children of the object it controls.
            dialog.gameObject.AddComponent<Dialog>();
            Ui.Text(dialog.transform, "DialogText", string.Empty, 0, 80, 500, 200);
            // The OK click goes to Battle's OnClickDialogButton, not to Dialog.
            Ui.Label(Ui.Button(dialog.transform, "ButtonOK", battle, "OnClickDialogButton", 0, -100, 200, 70), "OK");
            EventSystemObject();
        }

        /// <summary>
        /// A labelled group of three toggles, calling method with their index.
        /// </summary>
        static GameObject[] SettingToggles(Transform parent, string name, Object target, string method, float y)
        {
            // The row node is 600 by 120 and centred at y; its ToggleGroup is given to each
            // toggle, so only one of the three is on at a time.
            GameObject node = Ui.Node(parent, name, 0, y, 600, 120);
            ToggleGroup group = node.AddComponent<ToggleGroup>();
            Ui.Text(node.transform, "Text", string.Empty, 0, 0, 600, 40);
            GameObject[] toggles = new GameObject[3];
            for (int i = 0; i < toggles.Length; i++)
            {
                // x is (i - 1) * 180, giving -180, 0 and 180 for i = 0, 1 and 2, all 55 below the
                // row's centre; i is also the value passed to method.
                toggles[i] = Ui.Toggle(node.transform, "Toggle" + i, group, target, method, i, (i - 1) * 180, -55).gameObject;
            }
            return toggles;
        }

        /// <summary>
        /// The player object of a network match: NetworkManager spawns one per connection.
        /// </summary>
        static void RegisterNetPrefabs()
        {
            // The lambda builds a fresh object each time the name is loaded: a NetworkIdentity,
            // which UNet needs on spawned players, plus the NetPlayer script.
            Engine.RegisterPrefab(NetPlayerPrefab, () =>
            {
                GameObject go = new GameObject("NetPlayer");
                go.AddComponent<NetworkIdentity>();
                go.AddComponent<NetPlayer>();
                return go;
            });
        }
    }
}
