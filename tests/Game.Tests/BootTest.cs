/*
 * Starts the game and steps frames to check four things. The Boot event must not appear after 899
 * frames but must appear within two more, with the loading icon showing. Thirty frames later the
 * title scene must be open with its sound and button labels, and the icon hidden. The first demo
 * block must also move over the next ten frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BootTest : GameTest
    {
        [Fact]
        public void BootWaitsForTheFailedBannerThenFadesToTitle()
        {
            GameRun.Start();
            Engine.RunFrames(899);
            Assert.DoesNotContain("event Boot", Output.Lines);
            Engine.RunFrames(2);
            Assert.Contains("event Boot", Output.Lines);
            Assert.True(Engine.FindAny("LoadingIcon").activeSelf);
            Engine.RunFrames(30);
            Assert.Equal("Title", Engine.ActiveScene);
            Assert.False(Engine.FindAny("LoadingIcon").activeSelf);
            Assert.Contains("sound title", Output.Lines);
            string[] screen = GameRun.Lines("screen");
            Assert.Contains("  Canvas/ButtonPlay/Text: Play", screen);
            Assert.Contains("  Canvas/ButtonPolicy/Text: privacy policy", screen);

            // Takes the first demo block's position before ten more frames, so the test fails if
            // its y is still the same afterwards.
            Vector3 first = Engine.FindAny("DemoBlocks").transform.GetChild(0).position;
            Engine.RunFrames(10);
            Assert.NotEqual(first.y, Engine.FindAny("DemoBlocks").transform.GetChild(0).position.y);
        }
    }
}
