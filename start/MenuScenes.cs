/*
 * Builds the menu scenes (stage select, settings, name entry, ending and character introduction)
 * and registers their prefabs. Each builder makes a canvas, puts the scene's script on it and
 * creates the named children that script looks up. Buttons name the script's click methods as
 * strings. TogglePair, CharButtonAt and ScrollWindowHolders supply pieces shared between scenes.
 * RegisterMenuPrefabs stores the factories that build the CharButton, KeyButton and ScrollWindow
 * objects whenever their names are loaded.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public static partial class Scenes
    {
        static void StageSelect()
        {
            GameObject canvas = Ui.Canvas("Canvas");
            // The scene script sits on the canvas and is the target of each button below.
            global::StageSelect stage = canvas.AddComponent<global::StageSelect>();
            Ui.Text(canvas.transform, "Text", string.Empty, 0, 500);
            // CharButtons is an empty container; nothing is created under it here.
            Ui.Node(canvas.transform, "CharButtons", 0, 0, 0, 0);
            Ui.Button(canvas.transform, "ButtonStory", stage, "OnClickStoryButton", -150, -280, 260, 70);
            Ui.Button(canvas.transform, "ButtonTutorial", stage, "OnClickTutorialButton", 150, -280, 260, 70);
            // The reference is kept so the KeyIcon, 100 to the right of the button's centre,
            // becomes its child.
            Button ending = Ui.Button(canvas.transform, "ButtonEnding", stage, "OnClickEndingButton", -150, -370, 260, 70);
            Ui.Image(ending.transform, "KeyIcon", 100, 0, 40, 40);
            Ui.Button(canvas.transform, "ButtonIntroduction", stage, "OnClickIntroductionButton", 150, -370, 260, 70);
            Ui.Label(Ui.Button(canvas.transform, "ButtonBack", stage, "OnClickBackButton", 0, -480, 200, 70), "Back");
            // The holders come after the buttons, so the scroll window's back draws over them.
            ScrollWindowHolders(canvas.transform);
            EventSystemObject();
        }

        static void Config()
        {
            GameObject canvas = Ui.Canvas("Canvas");
            global::Config cfg = canvas.AddComponent<global::Config>();
            Ui.Text(canvas.transform, "Text", string.Empty, 0, 500);
            // The BGM pair sits at y 330 and the SE pair at 240, each passing 0 or 1 to its click
            // method.
            cfg.mBGMButtons = TogglePair(canvas.transform, "BGM", cfg, "OnClickBGMButton", 330);
            cfg.mSEButtons = TogglePair(canvas.transform, "SE", cfg, "OnClickSEButton", 240);
            // The five wide buttons step down by 90, from y 140 to -220.
            Ui.Button(canvas.transform, "ButtonGameConfig", cfg, "OnClickGameConfigButton", 0, 140, 400, 70);
            Ui.Button(canvas.transform, "ButtonNameSetting", cfg, "OnClickNameSettingButton", 0, 50, 400, 70);
            Ui.Button(canvas.transform, "ButtonResetBest", cfg, "OnClickResetBestScoreButton", 0, -40, 400, 70);
            Ui.Button(canvas.transform, "ButtonStoreReview", cfg, "OnClickStoreReviewButton", 0, -130, 400, 70);
            Ui.Button(canvas.transform, "ButtonOfficialPage", cfg, "OnClickOfficialPageButton", 0, -220, 400, 70);
            // TextPujia8 is given only a position, with no size.
            Ui.Text(canvas.transform, "TextPujia8", string.Empty, 0, -310);
            Ui.Label(Ui.Button(canvas.transform, "ButtonBack", cfg, "OnClickBackButton", 0, -480, 200, 70), "Back");

            // Last, so it covers the screen while open.
            Image dialog = Ui.Blocker(canvas.transform, "Dialog");
            dialog.gameObject.AddComponent<Dialog>();
            Ui.Text(dialog.transform, "DialogText", string.Empty, 0, 80, 500, 200);
            // YES and NO sit at x -120 and 120 and call separate methods on Config.
            Ui.Label(Ui.Button(dialog.transform, "ButtonYES", cfg, "OnClickDialogYESButton", -120, -100, 200, 70), "YES");
            Ui.Label(Ui.Button(dialog.transform, "ButtonNO", cfg, "OnClickDialogNOButton", 120, -100, 200, 70), "NO");
            EventSystemObject();
        }

        /// <summary>
        /// The off and on toggles of one setting, in their own group: index 0 off, 1 on.
        /// </summary>
        static GameObject[] TogglePair(Transform parent, string name, Object target, string method, float y)
        {
            // The zero-size node sits at y, and the toggles are placed relative to it, so the
            // whole row moves with y.
            GameObject node = Ui.Node(parent, name, 0, y, 0, 0);
            ToggleGroup group = node.AddComponent<ToggleGroup>();
            // The caption shows the row's name itself, such as BGM, 200 left of the node.
            Ui.Text(node.transform, "Label", name, -200, 0, 120, 60);
            // Off sits at x 0 and on at x 180; they share the group, so choosing one turns the
            // other off.
            Toggle off = Ui.Toggle(node.transform, name + "Off", group, target, method, 0, 0, 0);
            Toggle on = Ui.Toggle(node.transform, name + "On", group, target, method, 1, 180, 0);
            // Both captions are set through the Label child of each toggle.
            off.transform.Find("Label").GetComponent<Text>().text = "OFF";
            on.transform.Find("Label").GetComponent<Text>().text = "ON";
            return new GameObject[] { off.gameObject, on.gameObject };
        }

        static void NameSetting()
        {
            GameObject canvas = Ui.Canvas("Canvas");
            global::NameSetting ns = canvas.AddComponent<global::NameSetting>();
            Ui.Text(canvas.transform, "Text", string.Empty, 0, 500);
            Ui.Text(canvas.transform, "Text2", string.Empty, 0, 380, 600, 60);
            Ui.Text(canvas.transform, "InputText", string.Empty, 0, 260, 400, 70);
            // KeyButtons is an empty container; the KeyButton prefab is registered separately.
            Ui.Node(canvas.transform, "KeyButtons", 0, 0, 0, 0);
            Ui.Label(Ui.Button(canvas.transform, "ButtonDelete", ns, "OnClickDeleteButton", -200, -300, 180, 70), "Delete");
            Ui.Label(Ui.Button(canvas.transform, "ButtonSpace", ns, "OnClickSpaceButton", 0, -300, 180, 70), "Space");
            // ButtonAccept gets no caption here, unlike Delete, Space and Back.
            Ui.Button(canvas.transform, "ButtonAccept", ns, "OnClickAcceptButton", 200, -300, 180, 70);
            Ui.Label(Ui.Button(canvas.transform, "ButtonBack", ns, "OnClickBackButton", 0, -480, 200, 70), "Back");
            EventSystemObject();
        }

        static void Ending()
        {
            GameObject canvas = Ui.Canvas("Canvas");
            // This scene holds only the Ending script and the scroll window holders.
            canvas.AddComponent<global::Ending>();
            ScrollWindowHolders(canvas.transform);
            EventSystemObject();
        }

        static void Introduction()
        {
            GameObject canvas = Ui.Canvas("Canvas");
            global::Introduction intro = canvas.AddComponent<global::Introduction>();
            Ui.Text(canvas.transform, "Text", string.Empty, 0, 500);
            GameObject select = Ui.Node(canvas.transform, "SelectCharacter", 0, 0, 0, 0);
            // The character buttons fill the array the Introduction component allocated, as in the
            // lobby.
            for (int i = 0; i < intro.mCharButtons.Length; i++)
            {
                intro.mCharButtons[i] = CharButtonAt(select.transform, "CharButton" + i);
            }
            // The large 256 by 256 character button sits at x -160, and the name and introduction
            // texts sit to its right at x 150.
            Ui.Button(canvas.transform, "ButtonChar", intro, "OnClickCharaButton", -160, 0, 256, 256);
            Ui.Text(canvas.transform, "CharNameText", string.Empty, 150, 150, 300, 60);
            Ui.Text(canvas.transform, "CharIntroText", string.Empty, 150, -20, 300, 280);
            Ui.Label(Ui.Button(canvas.transform, "ButtonOK", intro, "OnClickOKButton", 0, -300, 200, 70), "OK");
            Ui.Label(Ui.Button(canvas.transform, "ButtonBack", intro, "OnClickBackButton", 0, -480, 200, 70), "Back");
            EventSystemObject();
        }

        /// <summary>
        /// A CharButton prefab instance placed in a scene under construction (its Awake runs when
        /// the scene is built).
        /// </summary>
        static CharButton CharButtonAt(Transform parent, string name)
        {
            // Resources.Load is used as game code would use it, so the object comes from the
            // factory registered under Objects/CharButton, and Instantiate copies it.
            GameObject go = (GameObject)Object.Instantiate(Resources.Load("Objects/CharButton"));
            go.name = name;
            // Passing false keeps the local position, rotation and scale instead of preserving
            // world ones.
            go.transform.SetParent(parent, false);
            return go.GetComponent<CharButton>();
        }

        /// <summary>
        /// The full-screen back and the container that StageSelect and Ending put the scroll window
        /// in.
        /// </summary>
        static void ScrollWindowHolders(Transform canvas)
        {
            // The blocker comes first and the container second, so a window placed in the
            // container draws above its back.
            Ui.Blocker(canvas, "ScrollWindowBack");
            Ui.Node(canvas, "ScrollWindowContainer", 0, 0, 0, 0);
        }

        static void RegisterMenuPrefabs()
        {
            Engine.RegisterPrefab("Objects/CharButton", CharButtonPrefab);
            // KeyButton is a bare 60 by 60 button with a null target and method, so it starts with
            // no click handler.
            Engine.RegisterPrefab("Objects/KeyButton", () => Ui.Button(null, "KeyButton", null, null, 0, 0, 60, 60).gameObject);
            Engine.RegisterPrefab("Objects/ScrollWindow", ScrollWindowPrefab);
        }

        /// <summary>
        /// A character or stage button: its own image takes the taps (CharButton turns that off when
        /// locked); children Back, Icon, Image (the frame), KeyIcon, Text and TextName.
        /// </summary>
        static GameObject CharButtonPrefab()
        {
            // The image becomes the Button's targetGraphic, which Program.Click checks for enabled
            // and raycastTarget before it allows a tap.
            Image image = Ui.Image(null, "CharButton", 0, 0, 136, 112, true);
            GameObject go = image.gameObject;
            go.AddComponent<Button>().targetGraphic = image;
            // Back starts inactive.
            Ui.Image(go.transform, "Back", 0, 0, 136, 112).gameObject.SetActive(false);
            Ui.Image(go.transform, "Icon", 0, 6, 96, 96);
            // The frame is created after Icon, so it draws over the icon.
            Ui.Image(go.transform, "Image", 0, 0, 136, 112);
            Ui.Image(go.transform, "KeyIcon", 40, 30, 40, 40);
            Ui.Text(go.transform, "Text", string.Empty, 0, 0, 136, 40);
            Ui.Text(go.transform, "TextName", string.Empty, 0, -44, 136, 30);
            // CharButton is added after all the children it uses exist.
            go.AddComponent<CharButton>();
            return go;
        }

        /// <summary>
        /// The window with the story, tutorial and ending pages under MaskImage/ScrollRect, and the
        /// OK button that the scenes connect.
        /// </summary>
        static GameObject ScrollWindowPrefab()
        {
            GameObject go = Ui.Image(null, "ScrollWindow", 0, 0, 600, 1000, true).gameObject;
            // The mask sits 40 above the window's centre, 560 by 860 inside the 600 by 1000
            // window.
            GameObject mask = Ui.Image(go.transform, "MaskImage", 0, 40, 560, 860).gameObject;
            GameObject rect = Ui.Node(mask.transform, "ScrollRect", 0, 0, 560, 860);
            // All three pages are the same size and stacked at the same spot in ScrollRect.
            Page(rect.transform, "Story", "Text0", "Text1", "Text2", "Text3", "Text4");
            GameObject tutorial = Page(rect.transform, "Tutorial", "Text0", "Text1", "Text2", "Text3", "Text4", "Text5", "Text6", "Text8", "Text9A", "Text9B");
            // Both raw images sit at y -900, well below the page's lower edge at -430.
            Ui.Node(tutorial.transform, "RawImage9J", 0, -900, 500, 300).AddComponent<RawImage>();
            Ui.Node(tutorial.transform, "RawImage9E", 0, -900, 500, 300).AddComponent<RawImage>();
            Page(rect.transform, "Ending", "Text0", "Text1", "Text2", "Text3", "Text4", "Text5");
            // OK is a child of the window, not of MaskImage, so the mask does not contain it; at y
            // -450 it sits near the window's bottom.
            Ui.Label(Ui.Button(go.transform, "OKButton", null, null, 0, -450, 200, 70), "OK");
            return go;
        }

        static GameObject Page(Transform parent, string name, params string[] texts)
        {
            GameObject page = Ui.Node(parent, name, 0, 0, 560, 860);
            for (int i = 0; i < texts.Length; i++)
            {
                // Text i goes at y 380 - i * 100, so i = 0 is at 380, i = 5 at -120 and i = 9 at
                // -520, past the page's bottom edge of -430.
                Ui.Text(page.transform, texts[i], string.Empty, 0, 380 - i * 100, 540, 100);
            }
            return page;
        }
    }
}
