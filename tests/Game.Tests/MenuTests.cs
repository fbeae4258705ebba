/*
 * Taps through the menu scenes of the in-process game, checking the active scene, which objects
 * show and what each tap printed. Go and Refusal split taps into those that must land and those
 * that must be turned down. When a tap cannot reach its button, the engine prints a line starting
 * "refused" with a reason, and Go fails on any such line. ToTitle returns the save-file path, so
 * SavedSettingsOutliveARestart can boot again on the same file. Values saved through Global before
 * a tap decide what the next screen shows.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The menu screens: Title, StageSelect, Ending, Introduction, Config and NameSetting, tapped
    /// through the start's commands.
    /// </summary>
    public class MenuTests : GameTest
    {
        /// <summary>
        /// Taps a button that must take the tap, then lets the fade finish; returns what was printed.
        /// </summary>
        static string[] Go(string button)
        {
            // The 30-frame wait lets any fade finish, so Engine.ActiveScene already names the new
            // scene when Go returns.
            string[] lines = GameRun.Lines("click " + button, "wait 30");
            Assert.DoesNotContain(lines, l => l.StartsWith("refused"));
            return lines;
        }

        static string Refusal(string button)
        {
            // Single() also fails the test if the tap printed anything besides its one refusal
            // line, such as a sound.
            return GameRun.Lines("click " + button).Single();
        }

        static GameObject Obj(string name, int index = 0)
        {
            // index picks among objects of the same name, as the "#n" suffix does in click
            // commands; past the last one it yields null.
            return Engine.FindAny(name, index);
        }

        static string ToTitle(string culture = "en-US", string prefs = null)
        {
            // A null prefs makes Start create a new save file; passing back a returned path boots
            // on the old one.
            prefs = GameRun.Start(culture, prefs);
            GameRun.ToTitle();
            return prefs;
        }

        [Fact]
        public void TitleButtonsOpenTheirScreens()
        {
            ToTitle();
            // Policy only prints a url line and leaves Title in place.
            Assert.Contains("url " + Global.URLPolicyAndEN, GameRun.Lines("click ButtonPolicy"));
            Assert.True(Obj("TitleImage2en").activeSelf);
            Go("ButtonPlay");
            Assert.Equal("StageSelect", Engine.ActiveScene);
            Go("ButtonBack");
            Go("ButtonConfig");
            Assert.Equal("Config", Engine.ActiveScene);
            Go("ButtonBack");
            Go("ButtonVS");
            Assert.Equal("NameSetting", Engine.ActiveScene);
            Go("ButtonBack");
            Assert.Equal("Title", Engine.ActiveScene);
            // With a name saved, VS skips NameSetting and opens Battle.
            Global.Instance.SaveNetworkName("AB");
            Go("ButtonVS");
            Assert.Equal("Battle", Engine.ActiveScene);
        }

        [Fact]
        public void TitlePolicyAndPicturesFollowTheLanguage()
        {
            // The culture set before Boot picks the button texts, the policy link and the
            // pictures, here the J tutorial image over the E one.
            ToTitle("ja-JP");
            Assert.Equal(Localize.MessageJP[1], GameRun.TextOf("ButtonPlay/Text"));
            Assert.Equal(Localize.MessageJP[62], GameRun.TextOf("ButtonPolicy/Text"));
            Assert.Contains("url " + Global.URLPolicyAndJP, GameRun.Lines("click ButtonPolicy"));
            Go("ButtonPlay");
            Go("ButtonTutorial");
            Assert.True(Obj("RawImage9J").activeSelf);
            Assert.False(Obj("RawImage9E").activeSelf);

            ToTitle("zh-CN");
            Assert.True(Obj("TitleImage2cn").activeSelf);
            Assert.False(Obj("TitleImage2").activeSelf || Obj("TitleImage2en").activeSelf);
        }

        [Fact]
        public void StageSelectOpensStagesUpToTheSavedOne()
        {
            ToTitle();
            // With stage 4 saved as open, buttons 0 to 4 take taps and 5 to 17 show a key.
            Global.Instance.SaveStageOpen(4);
            Assert.Contains("sound demo", Go("ButtonPlay"));
            for (int i = 0; i < 18; i++)
            {
                GameObject b = Obj("CharButton(Clone)", i);
                // Buttons come in groups of three. i = 4 reads "2-2" (4 / 3 + 1 and 4 % 3 + 1).
                // Only the first of each group has a name: message 37 for i = 0, 38 for i = 3.
                Assert.Equal((i / 3 + 1) + "-" + (i % 3 + 1), b.transform.Find("Text").GetComponent<Text>().text);
                Assert.Equal(i % 3 == 0 ? Global.GetMessage(37 + i / 3) : string.Empty, b.transform.Find("TextName").GetComponent<Text>().text);
                Assert.Equal(i <= 4, b.GetComponent<Image>().raycastTarget);
                Assert.Equal(i > 4, b.transform.Find("KeyIcon").gameObject.activeSelf);
                // The highest open button gets its own colour: below 4 is unlocked, exactly 4 is
                // the top colour, above 4 is locked.
                Color c = i < 4 ? CharButton.COLOR_UNLOCK : i == 4 ? CharButton.COLOR_UNLOCK_TOP : CharButton.COLOR_LOCK;
                Assert.Equal(c, b.GetComponent<Button>().colors.normalColor);
            }
            // Eighteen buttons exist, so index 18 finds nothing.
            Assert.Null(Obj("CharButton(Clone)", 18));
            Assert.EndsWith("does not take taps", Refusal("CharButton(Clone)#5"));
            Assert.EndsWith("not interactable", Refusal("ButtonEnding"));
            Assert.True(Obj("ButtonEnding/KeyIcon").activeSelf);

            Go("ButtonStory");
            Assert.True(Obj("Story").activeInHierarchy);
            Assert.Equal(Global.GetMessage(43), GameRun.TextOf("Story/Text1"));
            // While Story shows, it covers the stage buttons, so taps on them are refused.
            Assert.Contains("covered by", Refusal("CharButton(Clone)#0"));
            Go("OKButton");
            Assert.False(Obj("ScrollWindow(Clone)").activeSelf);
            Go("ButtonTutorial");
            Assert.True(Obj("Tutorial").activeInHierarchy);
            // Opening Tutorial turns Story off, so the two never show together here.
            Assert.False(Obj("Story").activeSelf);
            Assert.True(Obj("RawImage9E").activeSelf);
            Go("OKButton");

            // Go asserts no refusal, so this also confirms that button 4, the saved one, takes
            // taps.
            Go("CharButton(Clone)#4");
            Assert.Equal("GameMain", Engine.ActiveScene);
            Assert.Equal(new[] { 4, 0, 2, 5, 10 }, new[] { Global.SettingStage, Global.SettingChar0, Global.SettingChar1, Global.SettingLines, Global.SettingVictory });
            // The stage type comes from StageSelect.mTypes at the tapped index.
            Assert.Equal(StageSelect.mTypes[4], Global.Instance.GetStageType());
            Assert.False(Global.IsNetwork());
        }

        [Fact]
        public void EndingOpensOnceEveryStageIsClearedAndReturnsWhereItCameFrom()
        {
            ToTitle();
            // With STAGE_MAX saved, the Ending button loses its key and takes taps.
            Global.Instance.SaveStageOpen(Global.STAGE_MAX);
            Go("ButtonPlay");
            Assert.False(Obj("ButtonEnding/KeyIcon").activeSelf);
            Assert.Contains("sound ending", Go("ButtonEnding"));
            Assert.Equal("Ending", Engine.ActiveScene);
            // Text0 to Text5 show these message numbers in order.
            int[] messages = { 12, 47, 48, 49, 50, 51 };
            for (int i = 0; i < messages.Length; i++)
            {
                Assert.Equal(Global.GetMessage(messages[i]), GameRun.TextOf("Ending/Text" + i));
            }
            // Opened from StageSelect, OK goes back to StageSelect.
            Go("OKButton");
            Assert.Equal("StageSelect", Engine.ActiveScene);

            Go("ButtonBack");
            // Loaded from Title through the same fade call, Ending's OK returns to Title instead.
            FadeManager.Instance.LoadLevel("Ending", Global.FADE_TIME);
            GameRun.Run("wait 30");
            Go("OKButton");
            Assert.Equal("Title", Engine.ActiveScene);
        }

        [Fact]
        public void IntroductionShowsTheOpenCharactersAndStepsTheirAnimations()
        {
            ToTitle();
            // With 3 stages open, character buttons 0 to 2 are open and 3 to 6 show a key.
            Global.Instance.SaveStageOpen(3);
            Go("ButtonPlay");
            Assert.Contains("sound demo2", Go("ButtonIntroduction"));
            for (int i = 0; i < 7; i++)
            {
                Assert.Equal(i > 2, Obj("CharButton" + i + "/KeyIcon").activeSelf);
                // Button i shows message 36 + i, so button 2 reads message 38, the name shown for
                // CharaBoo below.
                Assert.Equal(Global.GetMessage(36 + i), GameRun.TextOf("CharButton" + i + "/TextName"));
            }
            Assert.EndsWith("does not take taps", Refusal("CharButton3"));

            // Opening a character hides the chooser and creates its CharaBoo(Clone) model.
            Go("CharButton2");
            Assert.False(Obj("SelectCharacter").activeSelf);
            Character chara = Obj("CharaBoo(Clone)").GetComponent<Character>();
            Assert.Equal(Character.CharType.boo, chara.mCharType);
            Assert.Equal("boo_150", chara.GetShadowSprite().name);
            Assert.Equal(Global.GetMessage(38), GameRun.TextOf("CharNameText"));
            Assert.Equal(Global.GetMessage(78), GameRun.TextOf("CharIntroText"));
            Animator anim = chara.GetComponent<Animator>();
            // Each ButtonChar tap steps the animation: after thirteen taps the state is Lose, and
            // the fourteenth gives RunDown.
            GameRun.Run(Enumerable.Repeat("click ButtonChar", 13).ToArray());
            Assert.Equal("Lose", anim.State);
            Go("ButtonChar");
            Assert.Equal("RunDown", anim.State);

            // OK destroys the model, brings back the chooser and hides ButtonChar.
            Go("ButtonOK");
            Assert.True(Obj("SelectCharacter").activeSelf);
            Assert.False(Obj("ButtonChar").activeSelf);
            Assert.Null(Obj("CharaBoo(Clone)"));
            Go("ButtonBack");
            Assert.Equal("StageSelect", Engine.ActiveScene);
        }

        [Fact]
        public void ConfigResetsTheBestScoreOpensLinksAndNameSetting()
        {
            ToTitle();
            Global.Instance.SaveBestScore(42);
            Go("ButtonConfig");
            Go("ButtonResetBest");
            // The dialog shows message 35, a blank line and the best score padded to seven digits,
            // 42 as 0000042.
            Assert.Equal(Global.GetMessage(35) + "\n\nBEST 0000042", GameRun.TextOf("DialogText"));
            // While the dialog is open it covers the screen's other buttons.
            Assert.Contains("covered by", Refusal("ButtonBack"));
            Go("ButtonNO");
            Assert.False(Obj("Dialog").activeSelf);
            // NO keeps the score; YES below resets it to 0.
            Assert.Equal(42, Global.Instance.GetBestScore());
            Go("ButtonResetBest");
            Go("ButtonYES");
            Assert.Equal(0, Global.Instance.GetBestScore());

            // The review link is built from Scenes.Identifier.
            Assert.Contains("url market://details?id=" + Scenes.Identifier, Go("ButtonStoreReview"));
            Assert.Contains("url " + Global.URLOfficialPage, Go("ButtonOfficialPage"));

            Go("ButtonNameSetting");
            Assert.Equal("NameSetting", Engine.ActiveScene);
            // NameSetting opened from Config returns to Config on both Back and Accept; Config's
            // own Back then reaches Title.
            Go("ButtonBack");
            Assert.Equal("Config", Engine.ActiveScene);
            Go("ButtonNameSetting");
            // Key 20 types "A", which Accept saves as the name.
            Go("KeyButton(Clone)#20");
            Go("ButtonAccept");
            Assert.Equal("Config", Engine.ActiveScene);
            Assert.Equal("A", Global.Instance.GetNetworkName());
            Go("ButtonBack");
            Assert.Equal("Title", Engine.ActiveScene);
        }

        [Fact]
        public void SoundTogglesShowTheSavedValueAndOffSilences()
        {
            ToTitle();
            // Saved before Config opens, so the toggles start from the saved value.
            Global.Instance.SaveBGM(0);
            Go("ButtonConfig");
            Assert.True(Obj("BGMOff").GetComponent<Toggle>().isOn);
            Assert.False(Obj("BGMOn").GetComponent<Toggle>().isOn);
            Assert.True(Obj("SEOn").GetComponent<Toggle>().isOn);
            // With music off, returning to Title starts no title track.
            Assert.DoesNotContain("sound title", Go("ButtonBack"));
            Go("ButtonConfig");
            Go("BGMOn");
            Assert.Equal(1, Global.Instance.GetBGM());
            Assert.False(Obj("BGMOff").GetComponent<Toggle>().isOn);
            Go("SEOff");
            Assert.Equal(0, Global.Instance.GetSE());
            // With effects off, SEPlay prints no sound line.
            Global.Instance.SEPlay("Hit");
            Assert.DoesNotContain("sound Hit", Output.Lines);
            // Turning music on makes Title play its track again on return.
            Assert.Contains("sound title", Go("ButtonBack"));
        }

        [Fact]
        public void NameSettingTypesUpToEightLettersAndGoesOnToBattle()
        {
            ToTitle();
            Go("ButtonVS");
            Transform keys = Obj("KeyButtons").transform;
            Assert.Equal(40, keys.childCount);
            // Four of the forty keys never take taps, and key 29 is one of them.
            Assert.Equal(4, Enumerable.Range(0, 40).Count(i => !keys.GetChild(i).GetComponent<Button>().interactable));
            Assert.EndsWith("not interactable", Refusal("KeyButton(Clone)#29"));
            // Accept refuses while the text is empty, and Delete on an empty text leaves it empty.
            Assert.EndsWith("not interactable", Refusal("ButtonAccept"));
            Go("ButtonDelete");
            Assert.Equal(string.Empty, GameRun.TextOf("InputText"));
            // Keys 10 to 18 are nine taps, yet the text ends with eight letters.
            for (int i = 10; i < 19; i++)
            {
                Go("KeyButton(Clone)#" + i);
            }
            Assert.Equal("QWERTYUO", GameRun.TextOf("InputText"));
            Go("ButtonDelete");
            // Delete removes the last letter and Space adds a trailing space, which Accept saves
            // as part of the name.
            Go("ButtonSpace");
            Assert.Equal("QWERTYU ", GameRun.TextOf("InputText"));
            Go("ButtonAccept");
            Assert.Equal("Battle", Engine.ActiveScene);
            Assert.Equal("QWERTYU ", Global.Instance.GetNetworkName());
        }

        [Fact]
        public void SavedSettingsOutliveARestart()
        {
            string prefs = ToTitle();
            Go("ButtonConfig");
            Go("BGMOff");
            Go("SEOff");
            Go("ButtonNameSetting");
            Go("KeyButton(Clone)#20");
            Go("ButtonAccept");
            Global.Instance.SaveStageOpen(7);
            Global.Instance.SaveBestScore(1234);

            // A second Start resets the engine but keeps the file, so everything saved above is
            // read back.
            ToTitle("en-US", prefs);
            // Start cleared Output.Lines, so this checks the second boot alone: the music stays
            // off.
            Assert.DoesNotContain("sound title", Output.Lines);
            Global g = Global.Instance;
            Assert.Equal(new object[] { "A", 7, 1234, 0, 0 }, new object[] { g.GetNetworkName(), g.GetStageOpen(), g.GetBestScore(), g.GetBGM(), g.GetSE() });
            Go("ButtonConfig");
            Assert.True(Obj("SEOff").GetComponent<Toggle>().isOn);
        }
    }
}
