/*
 * Builds the match scene and registers the prefabs the match code loads by name. GameMain makes
 * the GameMain component, two floors with their floating pieces and gauges, then texts, telop
 * images, buttons and a dialog. At the end it hands both floors to GameMain. FloorObject,
 * PieceObjects and GaugeObject fill the mParent back-references and the floor's own references, so
 * floors must exist before their pieces and gauges. The two floors are linked to each other as
 * opponents. Creation order sets drawing order, which is why masks, UI, telops and the dialog
 * follow the floors.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public static partial class Scenes
    {
        /// <summary>
        /// One match: the player's floor below, the computer's (or the opponent's) above. Every
        /// floor part sits at the canvas centre, as the floor code places blocks, characters and
        /// effects in canvas units from there. The floating pieces come after both floors so an
        /// active one draws above them.
        /// </summary>
        static void GameMain()
        {
            // GameMain lives on its own object outside the canvas and is the click target of every
            // button in this scene.
            global::GameMain main = new GameObject("GameMain").AddComponent<global::GameMain>();
            GameObject canvas = Ui.Canvas("Canvas");
            Transform c = canvas.transform;
            // The backgrounds are created first, so everything else draws over them.
            Ui.Image(c, "GameBG1A", 0, 314, 640, 420);
            Ui.Image(c, "GameBG1B", 0, -314, 640, 420);
            // Floor1, the upper floor that gets mReverse below, is created before Floor0 and so
            // sits beneath it in drawing order.
            Floor floor1 = FloorObject(c, "Floor1", main);
            Floor floor0 = FloorObject(c, "Floor0", main);
            // The link goes both ways: each floor reaches the other through mOpponent.
            floor0.mOpponent = floor1;
            floor1.mOpponent = floor0;
            // A private inspector field: the upper floor's FloatBlock reads it in its Awake.
            typeof(Floor).GetField("mReverse", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(floor1, true);

            // This is a zero-size node at the centre, so pieces keep the same canvas coordinates
            // as the floors.
            Transform pieces = Ui.Node(c, "FloatBlocks", 0, 0, 0, 0).transform;
            // The upper floor's pieces come first, with suffix 1 and reverse true to match
            // floor1's mReverse; floor0's pieces follow, so they draw on top.
            PieceObjects(pieces, floor1, "1", true);
            PieceObjects(pieces, floor0, "0", false);

            // The masks are created after both floors and pieces, so they draw over them. MaskU
            // spans y 550 to 850 (700 plus or minus 150), and GaugeMaskU spans 522 to 568.
            GameObject mask = Ui.Node(c, "Mask", 0, 0, 0, 0);
            Ui.Image(mask.transform, "MaskU", 0, 700, 640, 300);
            Ui.Image(mask.transform, "GaugeMaskU", 0, 545, 640, 46);
            // This mask is not under the Mask node, so deactivating that node leaves it showing.
            Ui.Image(c, "GaugeMaskIPhoneX", 0, 616, 640, 60);

            // The UI node is created after the masks, so scores, gauges and their texts draw above
            // them.
            Transform ui = Ui.Node(c, "UI", 0, 0, 0, 0).transform;
            Ui.Text(ui, "ScoreText", string.Empty, -200, -556, 240, 24);
            Ui.Text(ui, "BestText", string.Empty, 40, -556, 240, 24);
            Ui.Text(ui, "VSText", string.Empty, 0, 0, 640, 40);
            // Gauges sit at x -160 for floor0 and 160 for floor1, both at y 545 set in
            // GaugeObject; their texts sit outside them at -280 and 280.
            floor0.mGauge = GaugeObject(ui, "Gauge0", -160, floor0);
            floor1.mGauge = GaugeObject(ui, "Gauge1", 160, floor1);
            floor0.mGaugeText = Ui.Text(ui, "GaugeText0", string.Empty, -280, 545, 80, 40);
            floor1.mGaugeText = Ui.Text(ui, "GaugeText1", string.Empty, 280, 545, 80, 40);

            for (int i = 0; i < 2; i++)
            {
                // This makes Balloon0 and Balloon1, each an image at the centre with a text child
                // 280 by 90 inside its 300 by 100.
                Ui.Text(Ui.Image(c, "Balloon" + i, 0, 0, 300, 100).transform, "Text", string.Empty, 0, 0, 280, 90);
            }
            Ui.Text(c, "StageText", string.Empty, 0, 120, 600, 60);
            Ui.Text(c, "VictoryText", string.Empty, 0, -120, 600, 60);
            // All five telops are 480 by 140 at the centre; when several show at once, later names
            // in this list draw over earlier ones.
            foreach (string telop in new string[] { "READYImage", "STARTImage", "FINISHImage", "YOUWINImage", "YOULOSEImage" })
            {
                Ui.Image(c, telop, 0, 0, 480, 140);
            }
            // BonusText shares VictoryText's spot at y -120, just as NEXT and RETURN share y -250.
            Ui.Text(c, "BonusText", string.Empty, 0, -120, 600, 60);
            Ui.Label(Ui.Button(c, "ButtonNext", main, "OnClickNextButton", 0, -250, 240, 80), "NEXT");
            Ui.Label(Ui.Button(c, "ButtonReturn", main, "OnClickReturnButton", 0, -250, 240, 80), "RETURN");
            Ui.Label(Ui.Button(c, "ButtonBack", main, "OnClickBackButton", 260, -556, 120, 24), "BACK");

            // The dialog is created after everything else, so its blocker covers the whole match
            // while it is open.
            Image dialog = Ui.Blocker(c, "Dialog");
            dialog.gameObject.AddComponent<Dialog>();
            Ui.Text(dialog.transform, "DialogText", string.Empty, 0, 40, 560, 200);
            // The icon sits at y 230, above the dialog text centred at 40.
            Ui.Image(dialog.transform, "Icon", 0, 230, 160, 160);
            Ui.Label(Ui.Button(dialog.transform, "ButtonOK", main, "OnClickDialogButton", 0, -160, 200, 80), "OK");

            // The floors are handed to GameMain last, after their gauges, texts and pieces are
            // attached.
            main.mFloor0 = floor0;
            main.mFloor1 = floor1;
            EventSystemObject();
        }

        /// <summary>
        /// A floor with its computer player and the bases of its blocks, character (over its
        /// shadow) and effects. The block base is named BlockBase, where a character puts its lose
        /// block.
        /// </summary>
        static Floor FloorObject(Transform canvas, string name, global::GameMain main)
        {
            GameObject go = Ui.Node(canvas, name, 0, 0, 0, 0);
            Floor floor = go.AddComponent<Floor>();
            floor.mParent = main;
            // mCanvas comes from the parent passed in, so canvas must be the transform of the
            // object Ui.Canvas made; GetComponent returns null otherwise.
            floor.mCanvas = canvas.GetComponent<Canvas>();
            // Each floor, the player's included, gets a Com on its own object.
            floor.mCom = go.AddComponent<Com>();
            floor.mBlockBase = Ui.Node(go.transform, "BlockBase", 0, 0, 0, 0);
            floor.mCharaBase = Ui.Node(go.transform, "CharaBase", 0, 0, 0, 0);
            floor.mShadow = Ui.Image(floor.mCharaBase.transform, "Shadow", 0, 0, 96, 32);
            // EffectBase is created after the block and character bases, so effects draw over
            // both.
            floor.mEffectBase = Ui.Node(go.transform, "EffectBase", 0, 0, 0, 0);
            return floor;
        }

        /// <summary>
        /// A floor's floating piece and the frame that marks a pushed or floating column.
        /// </summary>
        static void PieceObjects(Transform parent, Floor floor, string suffix, bool reverse)
        {
            // The frame's node sits under parent, not under the floor, so it draws above both
            // floors.
            BlockRect rect = Ui.Node(parent, "BlockRect" + suffix, 0, 0, 0, 0).AddComponent<BlockRect>();
            rect.mParent = floor;
            rect.mReverse = reverse;
            // There are three frames for different widths: Rect64 has one image, Rect128 has
            // Image_a and Image_b, and Rect192 has Image_a, Image_b and Image_c.
            rect.mRect64 = Ui.Node(rect.transform, "Rect64", 0, 0, 0, 0);
            Ui.Image(rect.mRect64.transform, "Image", 0, 0, 80, 84);
            rect.mRect128 = Ui.Node(rect.transform, "Rect128", 0, 0, 0, 0);
            rect.mRect192 = Ui.Node(rect.transform, "Rect192", 0, 0, 0, 0);
            foreach (string part in new string[] { "Image_a", "Image_b", "Image_c" })
            {
                // Image_c is skipped only for Rect128, which gives it two parts against Rect192's
                // three.
                if (part != "Image_c")
                {
                    Ui.Image(rect.mRect128.transform, part, 0, 0, 80, 84);
                }
                Ui.Image(rect.mRect192.transform, part, 0, 0, 80, 84);
            }
            // The piece is created after its frame, so it draws over it; its 80 by 84 size matches
            // the block images used elsewhere.
            FloatBlock piece = Ui.Node(parent, "FloatBlock" + suffix, 0, 0, 80, 84).AddComponent<FloatBlock>();
            piece.mParent = floor;
            piece.mBlockRect = rect;
            // The floor gets both the frame and the piece, which completes the three-way links
            // between floor, frame and piece.
            floor.mBlockRect = rect;
            floor.mFloatBlock = piece;
        }

        static Gauge GaugeObject(Transform ui, string name, float x, Floor floor)
        {
            // Only x differs between the two gauges; y 545, width 240 and height 40 are fixed.
            Gauge gauge = Ui.Node(ui, name, x, 545, 240, 40).AddComponent<Gauge>();
            gauge.mParent = floor;
            return gauge;
        }

        static void RegisterGamePrefabs()
        {
            // Each factory builds a new object whenever its path is loaded; the paths are the
            // names the game code asks for.
            Engine.RegisterPrefab("Objects/Effect", () =>
            {
                GameObject go = Ui.Node(null, "Effect", 0, 0, 80, 84);
                Ui.Image(go.transform, "Image", 0, 0, 80, 84);
                go.AddComponent<Effect>();
                return go;
            });
            Engine.RegisterPrefab("Objects/MiniScore", () =>
            {
                Text t = Ui.Text(null, "MiniScore", string.Empty, 0, 0, 120, 40);
                t.gameObject.AddComponent<MiniScore>();
                return t.gameObject;
            });
            Engine.RegisterPrefab("Objects/GaugeItem", () =>
            {
                Image image = Ui.Image(null, "GaugeItem", 0, 0, 22, 30);
                image.gameObject.AddComponent<GaugeItem>();
                return image.gameObject;
            });
            // LoseBlock is just an 80 by 84 image with no script of its own.
            Engine.RegisterPrefab("Objects/LoseBlock", () => Ui.Image(null, "LoseBlock", 0, 0, 80, 84).gameObject);
            // The interstitial ad object carries only its AdMob script.
            Engine.RegisterPrefab("AdMobInterstitial", () =>
            {
                GameObject go = new GameObject("AdMobInterstitial");
                go.AddComponent<AdMobInterstitial>();
                return go;
            });
        }
    }
}
