using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Runs the game in this process as the start does: a fresh engine, a save file of the test's
    /// own, the Boot scene, then typed commands.
    /// </summary>
    public static class GameRun
    {
        static readonly List<string> sSaves = new List<string>();

        public static string Start(string culture = "en-US", string prefs = null)
        {
            CultureInfo.CurrentUICulture = new CultureInfo(culture);
            if (prefs == null)
            {
                prefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".json");
                sSaves.Add(prefs);
            }
            Environment.SetEnvironmentVariable("PREFS_FILE", prefs);
            Engine.Reset();
            Output.Writer = TextWriter.Null;
            Output.Lines.Clear();
            Scenes.RegisterAll();
            Engine.Start("Boot");
            return prefs;
        }

        /// <summary>
        /// Boot waits 900 frames for the failed banner; the fade to Title takes 24 more.
        /// </summary>
        public static void ToTitle()
        {
            Engine.RunFrames(930);
        }

        public static void Run(params string[] commands)
        {
            foreach (string c in commands)
            {
                Program.Run(c);
            }
        }

        /// <summary>
        /// Runs the commands and returns the lines they printed.
        /// </summary>
        public static string[] Lines(params string[] commands)
        {
            int from = Output.Lines.Count;
            Run(commands);
            return Output.Lines.Skip(from).ToArray();
        }

        public static string TextOf(string name)
        {
            return Engine.FindAny(name).GetComponent<UnityEngine.UI.Text>().text;
        }

        /// <summary>
        /// Deletes the save files that Start made.
        /// </summary>
        public static void DeleteSaves()
        {
            foreach (string prefs in sSaves)
            {
                File.Delete(prefs);
            }
            sSaves.Clear();
        }
    }

    /// <summary>
    /// A test that runs the game in this process: its save files go when it is done.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        public void Dispose()
        {
            GameRun.DeleteSaves();
        }
    }
}
