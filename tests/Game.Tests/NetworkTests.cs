/*
 * Checks networked play in two ways. One test runs two copies of the built game as child processes
 * that meet in the lobby. Each Copy types commands on standard input and collects the output
 * lines, and Until advances both copies until each screen shows an expected text. The other tests
 * run one game in this process and push messages into Network's queue by hand. Each message is an
 * eight-digit number, a three-letter command and its data, so the upper floor acts on them as if
 * they came from a peer. NetMatch sets opponent, seed, victory count and stage type and marks the
 * game networked and connected before loading GameMain.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class NetworkTests : GameTest
    {
        /// <summary>
        /// No object is named END, so showing it prints this line; Send appends that command, so
        /// the line marks the end of each batch's output.
        /// </summary>
        const string End = "show END: not found or not active";

        /// <summary>
        /// The built game in a process of its own, as the start command runs it, with its own save
        /// file (holding the name) and ports away from the defaults.
        /// </summary>
        sealed class Copy : IDisposable
        {
            Process mProcess;
            /// <summary>
            /// Each copy gets its own save file, so the two copies never share one.
            /// </summary>
            string mPrefs = Path.Combine(Path.GetTempPath(), "net-test-" + Guid.NewGuid().ToString("N") + ".json");
            List<string> mLines = new List<string>();
            int mRead;

            public Copy(string name)
            {
                // The name is saved before boot, so VS leads straight to the lobby; MenuTests
                // shows that a saved name makes VS open Battle.
                File.WriteAllText(mPrefs, "{\"sibakyu_NetworkName\":\"" + name + "\"}");
                // Runs Game.dll from the test output folder, with the host named by
                // DOTNET_HOST_PATH when set and "dotnet" otherwise.
                ProcessStartInfo info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Game.dll") + "\"");
                info.RedirectStandardInput = true;
                info.RedirectStandardOutput = true;
                info.Environment["PREFS_FILE"] = mPrefs;
                info.Environment["LANG"] = "en_US.UTF-8";
                info.Environment["NET_PORT"] = "17779";
                info.Environment["BROADCAST_PORT"] = "47779";
                mProcess = Process.Start(info);
                // The handler runs on another thread, hence the lock on mLines, which Read shares.
                mProcess.OutputDataReceived += (s, e) =>
                {
                    lock (mLines)
                    {
                        // A null line comes when the output stream ends; storing it as the marker
                        // lets a waiting Read return instead of timing out.
                        mLines.Add(e.Data ?? End);
                    }
                };
                // Reading begins only after the handler is attached.
                mProcess.BeginOutputReadLine();
            }

            /// <summary>
            /// Types the commands; Read returns what they printed.
            /// </summary>
            public void Send(params string[] commands)
            {
                // Each Send adds exactly one marker, so every Send needs its own Read, in order,
                // to keep batches aligned.
                foreach (string c in commands.Append("show END"))
                {
                    mProcess.StandardInput.WriteLine(c);
                }
                mProcess.StandardInput.Flush();
            }

            public string[] Read()
            {
                Stopwatch clock = Stopwatch.StartNew();
                while (clock.ElapsedMilliseconds < 30000)
                {
                    lock (mLines)
                    {
                        // The search starts after the last marker taken, so no batch is returned
                        // twice.
                        int end = mLines.IndexOf(End, mRead);
                        if (end >= 0)
                        {
                            // The marker itself is left out, and mRead moves past it.
                            string[] lines = mLines.GetRange(mRead, end - mRead).ToArray();
                            mRead = end + 1;
                            return lines;
                        }
                    }
                    // Polls every 20 ms, for up to 30 seconds.
                    Thread.Sleep(20);
                }
                throw new TimeoutException("no answer from the game");
            }

            public void Dispose()
            {
                // Closing standard input ends the command stream. The copy gets 10 seconds to exit
                // before it is killed, and its save file is removed either way.
                mProcess.StandardInput.Close();
                if (!mProcess.WaitForExit(10000))
                {
                    mProcess.Kill();
                }
                File.Delete(mPrefs);
            }
        }

        /// <summary>
        /// Both copies run frames side by side (real time while connected) until each screen holds
        /// its text.
        /// </summary>
        static void Until(Copy a, string textA, Copy b, string textB)
        {
            bool doneA = false;
            bool doneB = false;
            // Up to 40 rounds of 30 frames each. A side that has already matched keeps running
            // frames so both stay in step, but because the flags are or-ed it only needs to match
            // once.
            for (int i = 0; i < 40 && !(doneA && doneB); i++)
            {
                a.Send("wait 30", "screen");
                b.Send("wait 30", "screen");
                doneA |= a.Read().Any(l => l.Contains(textA));
                doneB |= b.Read().Any(l => l.Contains(textB));
            }
            // The expected text is the failure message, so it names the side that never got there.
            Assert.True(doneA, textA);
            Assert.True(doneB, textB);
        }

        [Fact]
        public void TwoCopiesMeetInTheLobbyAndStartTheSameMatch()
        {
            using (Copy host = new Copy("ALICE"))
            using (Copy client = new Copy("BOB"))
            {
                // 930 frames reaches Title, as GameRun.ToTitle does; one side then makes a room
                // and the other finds it.
                host.Send("wait 930", "click ButtonVS", "wait 30", "click ButtonMakeRoom");
                client.Send("wait 930", "click ButtonVS", "wait 30", "click ButtonFindRoom");
                // These Reads only consume each batch's marker, keeping later Reads aligned.
                host.Read();
                client.Read();
                Until(host, "NameText2: BOB", client, "NameText2: ALICE");

                // Two quick taps end on the last in both copies: the client shows the first and
                // does not send it back over the second.
                host.Send("click ToggleBlockSize/Toggle0", "wait 1");
                host.Read();
                client.Send("wait 6");
                client.Read();
                // The host's last picks are Toggle2 and character button 1; both copies must end
                // showing Toggle2 on.
                host.Send("click ToggleBlockSize/Toggle2", "click CharButton1", "wait 6", "show ToggleBlockSize/Toggle2");
                client.Send("wait 6", "show ToggleBlockSize/Toggle2");
                Assert.Contains(host.Read(), l => l.EndsWith("Toggle2: at (500, 363) on"));
                Assert.Contains(client.Read(), l => l.EndsWith("Toggle2: at (500, 363) on"));

                // After a reconnect the host's kept block size and character are told to the new
                // opponent.
                client.Send("click ButtonBack");
                client.Read();
                Until(host, "Connection disconnected", client, "scene Title");
                // After OK the host makes a new room; the client, back at Title, goes through VS
                // again to reach the lobby.
                host.Send("click ButtonOK", "wait 5", "click ButtonMakeRoom");
                client.Send("wait 30", "click ButtonVS", "wait 30", "click ButtonFindRoom");
                host.Read();
                client.Read();
                Until(host, "NameText2: BOB", client, "NameText2: ALICE");

                // After the client's Start, RaycastMask covers its settings, so the later toggle
                // tap is refused; the host's Start then begins the match.
                client.Send("click ToggleVictory/Toggle2", "click ButtonStart", "click ToggleVictory/Toggle0");
                Assert.Contains("refused ToggleVictory/Toggle0: covered by Canvas/BattleSetting/RaycastMask", client.Read());
                host.Send("click ButtonStart");
                host.Read();
                // Each side shows its own name first.
                Until(host, "StageText: ALICE VS BOB", client, "StageText: BOB VS ALICE");
                host.Send("screen", "show Floor0/BlockBase");
                client.Send("screen", "show Floor0/BlockBase");
                string[] hostLines = host.Read();
                string[] clientLines = client.Read();
                Assert.Contains(hostLines, l => l.Contains("VictoryText") && l.Contains(">20<"));
                // The same seed gives both the same starting floor.
                string[] floor = hostLines.SkipWhile(l => !l.StartsWith("show")).ToArray();
                Assert.True(floor.Length > 10);
                Assert.Equal(floor, clientLines.SkipWhile(l => !l.StartsWith("show")));
                client.Send("show Floor1/CharaBase");
                // The client's upper floor holds the host's character, picked before the
                // reconnect.
                Assert.Contains(client.Read(), l => l.Contains("CharaSiropochi"));
            }
        }

        [Fact]
        public void NetworkReadsNumberCommandAndDataAndFlushesItsQueue()
        {
            // "0000001" has only seven digits, one short of the number field, so it gives -1.
            Assert.Equal(-1, Network.Receive2Number("0000001"));
            // Eight digits with only two command letters give an empty command, and "00000001GSN"
            // has no data after its command.
            Assert.Equal(string.Empty, Network.Receive2Command("00000001GS"));
            Assert.Equal(string.Empty, Network.Receive2Data("00000001GSN"));
            Assert.Throws<FormatException>(() => Network.Receive2Number("0000000xGSN"));

            GameRun.Start();
            Network net = Network.Instance;
            // Four messages numbered 1 to 4; "00000001GCO3" reads as number 1, command GCO, data
            // "3".
            foreach (string s in new string[] { "00000001GCO3", "00000002GFS12", "00000003GCO4", "00000004GAL5" })
            {
                net.AddRecevedData(s);
            }
            // Receive returns the data of the first queued message with that command, and
            // GetReceivedNumber gives that message's number.
            Assert.Equal("3", net.Receive("GCO"));
            Assert.Equal(1, net.GetReceivedNumber());
            // No GLO is queued, so Receive gives null, and GetReceivedData then also gives null.
            Assert.Null(net.Receive("GLO"));
            Assert.Null(net.GetReceivedData());
            // Flush(3) drops the GFS numbered 2 while a GCO is still queued.
            net.Flush(3);
            Assert.False(net.Find("GFS"));
            Assert.True(net.Find("GCO"));
            // Flushing by command removes the remaining GCO; Disconnect then clears what is left.
            net.Flush("GCO");
            Assert.False(net.Find("GCO"));
            Assert.True(net.Find("GAL"));
            net.Disconnect();
            Assert.False(net.Find("GAL"));
        }

        /// <summary>
        /// A network match in this process with no peer: the opponent's messages are queued by hand.
        /// </summary>
        static GameMain NetMatch()
        {
            GameRun.Start();
            GameRun.ToTitle();
            Global.OpponentName = "BOB";
            Global.RandomSeed = 12345;
            Global.SettingVictory = 10;
            Global.Instance.SetStageType(1);
            Global.SetIsNetwork(true);
            Network.Instance.SetIsConnect(true);
            // This message is queued before the scene loads, numbered 0; Receive below numbers
            // every later message 1.
            Network.Instance.AddRecevedData("00000000GSN");
            FadeManager.Instance.LoadLevel("GameMain", Global.FADE_TIME);
            // 300 frames: the 30-frame fade, the 150 of READY and 120 more.
            Engine.RunFrames(30 + 150 + 120);
            return UnityEngine.Object.FindObjectOfType<GameMain>();
        }

        static void Receive(string message)
        {
            Network.Instance.AddRecevedData("00000001" + message);
        }

        [Fact]
        public void TheUpperFloorTakesTheOpponentsSnapshotRowAndGaugeAndTheLossEndsTheMatch()
        {
            Floor upper = NetMatch().mFloor1;
            int w = upper.GetWidth();
            int h = upper.GetHeight();
            // The snapshot holds one digit per cell, row by row: cell (i, j) sits at j * w + i and
            // holds '0' plus the block type.
            char[] snapshot = new char[w * h];
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    snapshot[j * w + i] = (char)('0' + (int)upper.GetBlock(i, j).GetBlockType());
                }
            }
            // The bottom-left cell is flipped to a colour it does not have, Blue unless it is Blue
            // already, so the change can be seen.
            Block.Type changed = upper.GetBlock(0, h - 1).GetBlockType() == Block.Type.Blue ? Block.Type.Red : Block.Type.Blue;
            snapshot[(h - 1) * w] = (char)('0' + (int)changed);
            Receive("GFS" + new string(snapshot));
            // The short GFS arrives after the full snapshot, yet the floor shows the full
            // snapshot's change.
            Receive("GFS12x");
            Receive("GCO4");
            Engine.RunFrames(2);
            Assert.Equal(changed, upper.GetBlock(0, h - 1).GetBlockType());
            // GCO4 sets the upper floor's Counter to 4.
            Assert.Equal(4, upper.Counter);

            // Digits 1 to 6 repeat across the row; a width of 8 gives "12345612".
            string row = string.Concat(Enumerable.Range(0, w).Select(i => (char)('1' + i % 6)));
            Receive("GAL" + row);
            // After TIME_ADD_LINE plus one frame, the row has been added at the bottom and the old
            // bottom row, with the changed cell, has moved up one.
            Engine.RunFrames(Floor.TIME_ADD_LINE + 1);
            Assert.Equal(changed, upper.GetBlock(0, h - 2).GetBlockType());
            Assert.Equal(row, string.Concat(Enumerable.Range(0, w).Select(i => (char)('0' + (int)upper.GetBlock(i, h - 1).GetBlockType()))));

            Receive("GLO");
            // GLO ends the match with the player's loss; Return then goes to Battle, not
            // StageSelect.
            Engine.RunFrames(200);
            Assert.True(Engine.FindAny("YOULOSEImage").activeSelf);
            GameRun.Run("click ButtonReturn", "wait 40");
            Assert.Equal("Battle", Engine.ActiveScene);
        }

        [Fact]
        public void TheUpperFloorMirrorsTheOpponentsLiftAndPiece()
        {
            GameMain main = NetMatch();
            Floor upper = main.mFloor1;
            Floor lower = main.mFloor0;
            // Height minus GetLineCount is the row of column 0's top block, so y is the block just
            // below it: height 9 with 5 lines gives a top row of 4 and y = 5.
            int y = upper.GetHeight() - upper.GetLineCount(0) + 1;
            Receive("GES0," + y + ",2");
            Receive("GED0," + y + ",10");
            Engine.RunFrames(1);
            // Only the block at y is offset, by minus the amount sent (10 gives -10); the block
            // below stays at 0.
            Assert.Equal(-10f, upper.GetBlock(0, y).GetOftY());
            Assert.Equal(0f, upper.GetBlock(0, y + 1).GetOftY());

            Receive("GEC0," + y + ",2,1,2,0");
            Engine.RunFrames(1);
            FloatBlock piece = upper.GetFloatBlock();
            Assert.True(piece.IsActive());
            // After GEC the piece is loose and the cell at y is empty.
            Assert.True(upper.GetBlock(0, y).IsNone());
            Receive("GFT");
            Engine.RunFrames(1);
            Assert.Equal(new[] { Block.Type.Red, Block.Type.Blue }, new[] { piece.GetBlockType(0), piece.GetBlockType(1) });

            // r is two rows above the top block of the lower floor's column 3, so r and r + 1 are
            // the empty cells the two-block piece fills: height 9 with 5 lines gives a top row of
            // 4 and r = 2.
            int r = lower.GetHeight() - lower.GetLineCount(3) - 2;
            Vector3 target = lower.GetBlock(3, r).transform.localPosition;
            // The coordinates are sent negated, and the piece ends at the target itself, so the
            // upper floor mirrors what it receives. InvariantCulture keeps the decimal separator a
            // dot.
            Receive("GFD" + (-target.x).ToString(CultureInfo.InvariantCulture) + "," + (-target.y).ToString(CultureInfo.InvariantCulture));
            Engine.RunFrames(40);
            // After 40 frames the piece is within 1 unit of the target, counting the x and y gaps
            // together.
            Assert.True(Mathf.Abs(target.x - piece.GetPos().x) + Mathf.Abs(target.y - piece.GetPos().y) < 1f);
            Receive("GFF");
            Engine.RunFrames(1);
            Assert.False(piece.IsActive());
            // GFF places it in the lower floor's column 3 at rows r and r + 1, in the piece's
            // order.
            Assert.Equal(new[] { Block.Type.Red, Block.Type.Blue }, new[] { lower.GetBlock(3, r).GetBlockType(), lower.GetBlock(3, r + 1).GetBlockType() });
        }
    }
}
