/*
 * Drives single-player matches in the in-process game. Open boots a fresh engine with its own
 * save, unlocks stages up to the one wanted and taps its StageSelect button. The tests then read
 * Main's two floors and the on-screen texts. Lay and Row write and read a floor as strings over
 * the same ".BRGYPO" alphabet, so layouts can be set and compared row by row. WinByOnePiece relies
 * on Open having just shown READY: it lays the upper floor before play starts and times its drag
 * from that point.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Matches against the computer, opened from StageSelect and played with the pointer.
    /// </summary>
    public class GameMainTests : GameTest
    {
        /// <summary>
        /// Looked up on every access, so after Open loads a new scene it returns that scene's
        /// GameMain rather than one from an earlier match.
        /// </summary>
        internal static GameMain Main
        {
            get { return UnityEngine.Object.FindObjectOfType<GameMain>(); }
        }

        /// <summary>
        /// Boots, opens the stages up to this one and taps its button: READY shows.
        /// </summary>
        internal static void Open(int stage)
        {
            GameRun.Start();
            GameRun.ToTitle();
            // Saving the stage as open makes the button with this index take taps; MenuTests shows
            // that buttons with an index up to the saved value take taps and later ones are
            // refused.
            Global.Instance.SaveStageOpen(stage);
            // The two 30-frame waits let each fade finish, first into StageSelect and then into
            // GameMain.
            GameRun.Run("click ButtonPlay", "wait 30", "click CharButton(Clone)#" + stage, "wait 30");
        }

        /// <summary>
        /// Lays a floor's bottom rows (B R G Y P O, '.' empty), empties the rest and asks for a
        /// check.
        /// </summary>
        internal static void Lay(Floor f, params string[] rows)
        {
            // Rows fill the bottom of the floor. With a height of 9 and one row given, top is 8,
            // rows 0 to 7 are emptied and row 8 reads rows[0]. With no rows the whole floor is
            // emptied. Each given row needs at least GetWidth() characters.
            int top = f.GetHeight() - rows.Length;
            for (int y = 0; y < f.GetHeight(); y++)
            {
                for (int x = 0; x < f.GetWidth(); x++)
                {
                    // The character's index in ".BRGYPO" is cast straight to Block.Type, so '.' is
                    // value 0 and 'R' is 2; Row maps back through the same string.
                    f.GetBlock(x, y).SetBlockType((Block.Type)".BRGYPO".IndexOf(y < top ? '.' : rows[y - top][x]));
                }
            }
            f.CheckRequest();
        }

        internal static string Row(Floor f, int y)
        {
            // The inverse of Lay for one row, so two floors can be compared row by row.
            return new string(Enumerable.Range(0, f.GetWidth()).Select(x => ".BRGYPO"[(int)f.GetBlock(x, y).GetBlockType()]).ToArray());
        }

        static bool Active(string name)
        {
            // activeSelf is the object's own flag and ignores its parents; MenuTests uses
            // activeInHierarchy where a parent matters.
            return Engine.FindAny(name).activeSelf;
        }

        static void WaitFor(string line)
        {
            // Output.Lines keeps every line since Start, so a line printed earlier returns at
            // once. Otherwise it polls 60 frames at a time, up to 6000 frames, before the
            // assertion fails.
            for (int i = 0; i < 100 && !Output.Lines.Contains(line); i++)
            {
                Engine.RunFrames(60);
            }
            Assert.Contains(line, Output.Lines);
        }

        /// <summary>
        /// During READY, leaves the upper floor two reds and four others; once the match starts,
        /// lifts a red from the player's column 2 up to the roof above the gap beside them.
        /// </summary>
        static void WinByOnePiece()
        {
            Floor f1 = Main.mFloor1;
            // The bottom row becomes B G B G, then empty cells, then two reds in the last two
            // columns. The floor must be at least six wide for the count of dots not to go
            // negative.
            Lay(f1, "BGBG" + new string('.', f1.GetWidth() - 6) + "RR");
            // The lower floor's row is taken with the upper floor's height; the first test's
            // matching rows show the two floors are the same size.
            Block top = Main.mFloor0.GetBlock(2, f1.GetHeight() - Global.SettingLines);
            top.SetBlockType(Block.Type.Red);
            // The block's world position is used as the pointer position; the int cast drops any
            // fraction.
            int x = (int)top.transform.position.x;
            int y = (int)top.transform.position.y;
            // wait 150 covers READY, as in the first test. The 60-pixel move starts the lift (the
            // first test sees a piece float at 57). The move to y 1100 carries it against the
            // upper floor, and up lets it go.
            GameRun.Run("wait 150", "down " + x + " " + y, "move " + x + " " + (y + 60), "move " + x + " 1100", "wait 5", "up");
            WaitFor("sound Down");
            // 181 frames is the 60 plus 121 that the first test waits from FINISH to its result
            // sound.
            GameRun.Run("wait 181");
        }

        [Fact]
        public void AStageRunsFromReadyThroughLiftedRotatedAndPlacedPiecesToYouLose()
        {
            Open(0);
            Assert.Contains("sound Whistle", Output.Lines);
            Assert.True(Active("READYImage"));
            Assert.Equal("STAGE 1-1", GameRun.TextOf("StageText"));
            Assert.Contains(">15<", GameRun.TextOf("VictoryText"));
            Assert.Equal(Global.GetMessage((int)Localize.Message.Serif1A), GameRun.TextOf("Balloon0/Text"));
            Assert.Equal(Global.GetMessage((int)Localize.Message.Serif1B), GameRun.TextOf("Balloon1/Text"));
            Assert.Equal("17 17", GameRun.TextOf("GaugeText0") + " " + GameRun.TextOf("GaugeText1"));
            Assert.Equal(8, Engine.FindAny("Gauge0").transform.childCount);
            Floor f0 = Main.mFloor0;
            Floor f1 = Main.mFloor1;
            // Before any change, the computer's floor starts as a copy of the player's for the
            // nine rows compared.
            Assert.Equal(Enumerable.Range(0, 9).Select(y => Row(f0, y)), Enumerable.Range(0, 9).Select(y => Row(f1, y)));
            Assert.Equal(f0.mCharaBase.transform, f0.GetCharacter().transform.parent);
            // Taken during READY, to show below that the computer's character moves once play
            // starts.
            Vector2 start = f1.GetCharacter().GetPos();

            // A layout where the computer wins, the same on every run.
            Lay(f0);
            // Seeding both generators sets each floor's later draws as well as InitBlock's rows.
            f0.GetXorshift().SetSeed(5);
            f1.GetXorshift().SetSeed(5);
            f0.InitBlock(Global.SettingLines);
            f1.CopyBlocks(f0);
            // 150 frames after Open, READY has ended and play has started.
            Assert.Contains("sound game", GameRun.Lines("wait 150"));
            Assert.True(Active("STARTImage") && !Active("READYImage") && !Active("Balloon0"));
            Assert.NotEqual(start, f1.GetCharacter().GetPos());

            // The second block of column 1, dragged up: the column stretches, then two blocks float.
            GameRun.Run("down 120 233", "move 120 260");
            // Dragged 27 pixels (233 to 260), the column's next block is offset by exactly that
            // distance.
            Assert.Equal(27f, f0.GetBlock(1, 5).GetOftY());
            GameRun.Run("move 120 290");
            // At 57 pixels the column stops stretching and a loose two-block piece follows the
            // pointer.
            FloatBlock piece = f0.GetFloatBlock();
            Assert.True(piece.IsActive());
            Assert.Equal(2, piece.GetSize());
            Block.Type a = piece.GetBlockType(0);
            Block.Type b = piece.GetBlockType(1);

            // A tap as it is let go, and one on the loose piece, each rotate its colours.
            Assert.Contains("sound change", GameRun.Lines("up", "wait 1"));
            // Letting go swaps the two colours; the second tap swaps them back, so index 0 holds a
            // again.
            Assert.Equal(new[] { b, a }, new[] { piece.GetBlockType(0), piece.GetBlockType(1) });
            Assert.Contains("sound change", GameRun.Lines("down 120 290", "up", "wait 1"));
            Assert.Equal(a, piece.GetBlockType(0));

            // Dragged against the upper floor and let go, it sticks there.
            Assert.Contains("sound Hit", GameRun.Lines("down 120 290", "move 120 500", "move 120 700", "up", "wait 2"));
            Assert.False(piece.IsActive());
            // The player's gauge falls from 17 to 15 once the piece sticks.
            Assert.Equal("15", GameRun.TextOf("GaugeText0"));

            // Left alone, the computer clears the player's floor down to 15.
            WaitFor("sound Down");
            Assert.True(Active("FINISHImage"));
            GameRun.Run("wait 60");
            Assert.True(f0.GetBlock(0, 8).GetOftY() < -100);
            Assert.True(f0.GetCharacter().GetOftY() < -100);
            Assert.Contains("sound lose", GameRun.Lines("wait 121"));
            Assert.True(Active("YOULOSEImage") && Active("ButtonReturn") && !Active("ButtonNext"));
            Assert.Contains("log HandleOnAdFailedToLoad event received", GameRun.Lines("click ButtonReturn", "wait 30"));
            Assert.Equal("StageSelect", Engine.ActiveScene);
        }

        [Fact]
        public void AWinSavesTheNextStageAndANewRowFirstShowsItsCharacter()
        {
            // Stage index 2 reads 1-3 by StageSelect's numbering, and it has no opening balloon.
            Open(2);
            Assert.False(Active("Balloon0"));
            WinByOnePiece();
            Assert.True(Active("YOUWINImage") && Active("ButtonNext") && !Active("ButtonReturn"));
            Assert.Contains("sound win", Output.Lines);
            Assert.Equal("CLEAR BONUS 3000", GameRun.TextOf("BonusText"));
            // The score of 3300 is the 3000 clear bonus plus 300, and the saved best holds that
            // 300; the open stage moves from 2 to 3.
            Assert.Equal(3300, Global.Score);
            Assert.Equal(3, PlayerPrefs.GetInt("sibakyu_StageOpen"));
            Assert.Equal(300, PlayerPrefs.GetInt("sibakyu_BestScore"));

            Assert.Contains("sound charaadd", GameRun.Lines("click ButtonNext"));
            // Message 38 is also the name MenuTests reads for character button 2 (36 plus 2).
            Assert.Equal("CharSelect_2", Engine.FindAny("Dialog/Icon").GetComponent<Image>().sprite.name);
            Assert.Contains(Global.GetMessage(38), GameRun.TextOf("DialogText"));
            Assert.Contains("log HandleOnAdFailedToLoad event received", GameRun.Lines("click ButtonOK", "wait 30"));
            // Stage index 3 reads 2-1: 3 / 3 + 1 = 2 and 3 % 3 + 1 = 1.
            Assert.Equal("STAGE 2-1", GameRun.TextOf("StageText"));
            Assert.Equal(Global.GetMessage((int)Localize.Message.Serif2A), GameRun.TextOf("Balloon0/Text"));
        }

        [Fact]
        public void NextAfterTheLastStageOpensTheEnding()
        {
            Open(17);
            WinByOnePiece();
            // Winning index 17, the last of the eighteen buttons, saves STAGE_MAX, the value that
            // unlocks Ending in MenuTests.
            Assert.Equal(Global.STAGE_MAX, PlayerPrefs.GetInt("sibakyu_StageOpen"));
            GameRun.Run("click ButtonNext", "wait 30");
            Assert.Equal("Ending", Engine.ActiveScene);
        }

        [Fact]
        public void TheGaugeFollowsTheStageTypeTheIPhoneXLayoutTheScreenAndBackLeaves()
        {
            Open(6);
            Assert.Equal("STAGE 3-1", GameRun.TextOf("StageText"));
            // Stage index 6 reads 3-1 and its gauge has 9 children, against 8 for index 0 and 10
            // for index 12.
            Assert.Equal(9, Engine.FindAny("Gauge0").transform.childCount);
            Assert.False(Active("GaugeMaskIPhoneX"));
            // Set before Open(12), which restarts the engine with this screen size; stage 6 above
            // ran without it.
            Environment.SetEnvironmentVariable("SCREEN_SIZE", "1125x2436");
            try
            {
                Open(12);
                Assert.Equal(10, Engine.FindAny("Gauge0").transform.childCount);
                Assert.True(Active("GaugeMaskIPhoneX") && !Active("GaugeMaskU"));
                Assert.Equal(616f, Engine.FindAny("Gauge0").transform.localPosition.y);
                Assert.Equal(280f, Engine.FindAny("GaugeText1").transform.localPosition.x);
                Assert.Equal(1200f, Engine.FindAny("MaskU").transform.localPosition.y);
                // wait 200 lets READY pass before Back is tapped.
                GameRun.Run("wait 200", "click ButtonBack", "wait 30");
                Assert.Equal("StageSelect", Engine.ActiveScene);
            }
            finally
            {
                // Cleared in finally, so later tests start with no screen size even when an
                // assertion fails.
                Environment.SetEnvironmentVariable("SCREEN_SIZE", null);
            }
        }
    }
}
