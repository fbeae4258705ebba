/*
 * Each test opens a match through Quiet and writes rows onto a floor with Lay. It then steps
 * frames with wait commands and reads the outcome back as row strings, sound lines, effect
 * objects, gauge sprites and texts. Lay puts its last row on the floor's bottom row, which the
 * tests read as row 8, with the rows above it numbered upward from there. Rows are read left to
 * right as one letter per column, where '.' is an empty cell.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.GameMainTests;

namespace Game.Tests
{
    /// <summary>
    /// The floor rules a match rests on, on laid-out floors of stage 1-1 with victory 0, so that no
    /// floor runs out. The computer is stopped unless the test is about it.
    /// </summary>
    public class FloorTests : GameTest
    {
        /// <summary>
        /// Opens the match with Open(0) and lets 200 frames pass. It then switches floor 1's
        /// computer on or off as com says, sets victory 0, and returns floor 0, which the tests
        /// treat as the player's floor.
        /// </summary>
        static Floor Quiet(bool com = false)
        {
            Open(0);
            GameRun.Run("wait 200");
            Main.mFloor1.GetCom().Active(com);
            Global.SettingVictory = 0;
            return Main.mFloor0;
        }

        /// <summary>
        /// Returns the texts of the objects under the floor's effect base that carry a MiniScore,
        /// in the order Engine.Walk yields them.
        /// </summary>
        static string[] MiniScores(Floor f)
        {
            return Engine.Walk(f.mEffectBase, true).Where(g => g.GetComponent<MiniScore>() != null).Select(g => g.GetComponent<Text>().text).ToArray();
        }

        /// <summary>
        /// Returns the sprite name of the Image on the item-th child of the named gauge.
        /// </summary>
        static string Sprite(string gauge, int item)
        {
            return Engine.FindAny(gauge).transform.GetChild(item).GetComponent<Image>().sprite.name;
        }

        [Fact]
        public void LinesOfThreeClearInEveryDirectionAndTheFullGaugeRaisesARowOpposite()
        {
            Floor f0 = Quiet();
            Floor f1 = Main.mFloor1;
            string[] upper = Enumerable.Range(5, 4).Select(y => Row(f1, y)).ToArray();
            // Red down column 0, blue along the bottom, green and yellow on the two diagonals.
            Lay(f0, "R.G....Y", "R.PG..YB", "RBBBGYOP");
            // Twelve blocks clear in one frame with a single break sound. They are column 0 in
            // rows 6 to 8, row 8 in columns 1 to 3, green at (2,6) (3,7) (4,8), and yellow at
            // (7,6) (6,7) (5,8).
            string[] lines = GameRun.Lines("wait 1");
            Assert.Equal(new[] { "sound break1" }, lines);
            Assert.Equal(12, Engine.Walk(f0.mEffectBase, true).Count(g => g.GetComponent<Effect>() != null));
            Assert.Equal("gauge_3", Sprite("Gauge0", 0));
            Assert.Contains("sound upblock", GameRun.Lines("wait 40"));
            // From row 7 only P at column 2 and B at column 7 survive. The P falls into row 8,
            // while the B stays on the P that row 8 keeps at column 7.
            Assert.Equal(new[] { "........", ".......B", "..P...OP" }, new[] { Row(f0, 6), Row(f0, 7), Row(f0, 8) });
            // Every row of floor 1 moves up one, so old rows 5 to 8 now read as rows 4 to 7, and
            // row 8 holds a block in every column.
            Assert.Equal(upper, Enumerable.Range(4, 4).Select(y => Row(f1, y)));
            Assert.DoesNotContain('.', Row(f1, 8));
            GameRun.Run("wait 30");
            Assert.Equal(new[] { "gauge_0", "gauge_0", "gauge_0", "gauge_0", "gauge_1" }, Enumerable.Range(0, 5).Select(i => Sprite("Gauge0", i)));
        }

        [Fact]
        public void ARowWithAGapBelowIsCountedWholeAndDoesNotEndTheMatch()
        {
            Floor f0 = Quiet();
            Global.SettingVictory = 2;
            // RGB sits over an empty bottom row. Thirty frames later it is the bottom row itself,
            // so it fell into the gap without ending the match.
            Lay(f0, "RGB.....", "........");
            GameRun.Run("wait 1");
            Assert.Equal("01", GameRun.TextOf("GaugeText0"));
            GameRun.Run("wait 30");
            Assert.False(Main.IsGameOver());
            Assert.Equal("RGB.....", Row(f0, f0.GetHeight() - 1));
        }

        [Fact]
        public void AClearDropsTheBlocksAboveIntoAChainScoredByChainOnTheComputersFloor()
        {
            Quiet();
            Floor f1 = Main.mFloor1;
            Lay(f1, ".G......", ".B......", ".B......", "GBG..YPY");
            // The vertical BBB in column 1 clears first, for 3 x 100. The G above it then falls
            // into row 8, making GGG in columns 0 to 2, which clears for 3 x 200, so the total is
            // 900.
            string[] lines = GameRun.Lines("wait 38");
            Assert.Equal(new[] { "sound break1", "sound break2" }, lines);
            Assert.Equal(900, Global.Score);
            Assert.Equal(new[] { "100", "100", "100", "200", "200", "200" }, MiniScores(f1));
            GameRun.Run("wait 40");
            Assert.Equal(".....YPY", Row(f1, 8));
            Assert.Equal("SCORE 0000900", GameRun.TextOf("ScoreText"));
            Assert.Equal("BEST 0000900", GameRun.TextOf("BestText"));
        }

        [Fact]
        public void ABlockRestingInTheDeleteZoneIsDestroyedForFiftyPointsBelow()
        {
            Floor f0 = Quiet();
            Lay(f0, "R.......", "G.......", "R.......", "G.......", "R.......", "GYPYPYPY");
            // The six rows fill rows 3 to 8, so the R at column 0 of row 3 is the block that gets
            // the Delete state and scores 50.
            Assert.Equal(new[] { "sound delete" }, GameRun.Lines("wait 1"));
            Assert.Equal("Delete", f0.GetBlock(0, 3).GetComponent<Animator>().State);
            Assert.Equal(50, Global.Score);
            Assert.Equal(new[] { "50" }, MiniScores(f0));
            // The last object under the effect base is taken as the score figure, and its local y
            // must grow over ten frames.
            GameObject figure = Engine.Walk(f0.mEffectBase, true).Last();
            float y = figure.transform.localPosition.y;
            GameRun.Run("wait 10");
            Assert.True(figure.transform.localPosition.y > y);
            GameRun.Run("wait 60");
            Assert.Equal("........", Row(f0, 3));
            Assert.Equal("G.......", Row(f0, 4));
        }

        [Fact]
        public void TheComputerLiftsTheBlockThatClearsAndPlacesItOnThePlayersFloor()
        {
            Floor f0 = Quiet(true);
            Floor f1 = Main.mFloor1;
            f1.GetCom().SetLevel(5);
            f1.GetCom().Reset();
            Lay(f0, "RR.BGBGB");
            Lay(f1, "YPYPRPYP");
            GameRun.Run("wait 300");
            // The computer lifts the R from column 4 of its bottom row. Placed at column 2 of the
            // player's bottom row, it completes RRR with columns 0 and 1, and all three clear,
            // leaving columns 0 to 2 empty.
            Assert.Equal("YPYP.PYP", Row(f1, 8));
            Assert.Equal("...BGBGB", Row(f0, 8));
            Assert.Contains("sound Hit", Output.Lines);
        }

        [Fact]
        public void TheCharacterJumpsFacingItsTargetAndStopsItsRunAtAHole()
        {
            Floor f0 = Quiet();
            Character c = f0.GetCharacter();
            int h = f0.GetHeight();
            // On an empty floor, which with victory -1 does not run out, the character has nowhere
            // to go; then it is put on an empty cell with the nearest block two columns right and
            // one row down.
            Global.SettingVictory = -1;
            Lay(f0, "........");
            GameRun.Run("wait 120");
            c.SetPos(f0.GetBlock(0, h - 3).GetPos());
            Lay(f0, "........", "..R.....", "..G.....");
            GameRun.Run("wait 1");
            Assert.Equal("JumpRight", c.GetComponent<Animator>().State);

            // A run along the bottom row stops where the next cell is cleared, and jumps over it.
            Lay(f0, "........");
            GameRun.Run("wait 120");
            c.SetPos(f0.GetBlock(0, h - 1).GetPos());
            Lay(f0, "RGBRGBRG");
            GameRun.Run("wait 1");
            Assert.Equal("RunRight", c.GetComponent<Animator>().State);
            // Column 1 is emptied while the character runs right from column 0, so the hole is in
            // the very next cell.
            Lay(f0, "R.BRGBRG");
            GameRun.Run("wait 30");
            Assert.Equal("JumpRight", c.GetComponent<Animator>().State);
        }
    }
}
