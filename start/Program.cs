/*
 * Runs the game from standard input instead of a touch screen. Main registers scenes and prefabs,
 * starts at Boot and hands each line to Run until input ends, then quits. Run splits a line into a
 * command word and the rest. wait and the pointer commands advance frames, while screen and show
 * print the current state. Click and Show locate objects through Find. Click refuses a tap a
 * player could not make: it checks activity, interactability and whether the graphic takes
 * raycasts, then casts at the control's position to see whether the topmost graphic belongs to it.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// The start: registers the scenes and prefabs, loads Boot and reads typed commands in place of
    /// the touch screen, one a line, until input ends.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // UTF-8 output lets non-ASCII text print as it is.
            Console.OutputEncoding = Encoding.UTF8;
            Scenes.RegisterAll();
            Engine.Start("Boot");
            string line;
            // ReadLine returns null only at end of input; an empty line goes to Run and is skipped
            // there.
            while ((line = Console.ReadLine()) != null)
            {
                Run(line);
            }
            Engine.Quit();
            return 0;
        }

        /// <summary>
        /// wait N, click NAME, down X Y, move X Y, up, screen, show NAME. Pointer commands run one
        /// frame.
        /// </summary>
        public static void Run(string line)
        {
            // The trimmed line is split at the first space into at most two parts, so "down 10 20"
            // gives "down" and "10 20".
            string[] p = line.Trim().Split(new char[] { ' ' }, 2);
            string arg = p.Length > 1 ? p[1].Trim() : string.Empty;
            switch (p[0])
            {
                // Blank lines and a lone # are skipped; "#note", with no space after the #, falls
                // through to unknown command.
                case "":
                case "#":
                    break;
                case "wait":
                    // int.Parse throws on a missing or non-numeric count, which ends Main.
                    Engine.RunFrames(int.Parse(arg));
                    break;
                case "click":
                    Click(arg);
                    break;
                case "down":
                case "move":
                    // The first and last words are used, so "10 20" and "10  20" (whose split has
                    // an empty middle element) both give x 10 and y 20; a single number "10"
                    // serves as both x and y.
                    string[] xy = arg.Split(' ');
                    Input.MovePointer(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[xy.Length - 1], CultureInfo.InvariantCulture));
                    // down also presses; move only moves the pointer, so it drags when a down came
                    // before it.
                    if (p[0] == "down")
                    {
                        Input.SetPointer(true);
                    }
                    Engine.RunFrames(1);
                    break;
                case "up":
                    // up releases at the last position set by down or move.
                    Input.SetPointer(false);
                    Engine.RunFrames(1);
                    break;
                case "screen":
                    Output.Line("scene " + Engine.ActiveScene);
                    foreach (GameObject go in Engine.DrawOrder())
                    {
                        Text t = go.GetComponent<Text>();
                        // Only enabled Text components with nonempty text are listed, in drawing
                        // order.
                        if (t != null && t.enabled && t.text != string.Empty)
                        {
                            Output.Line("  " + Engine.PathOf(go) + ": " + Escape(t.text));
                        }
                    }
                    break;
                case "show":
                    Show(arg);
                    break;
                default:
                    Output.Line("unknown command: " + line);
                    break;
            }
        }

        static string Escape(string s)
        {
            // Newlines are written as \n, so each entry stays on one output line.
            return s.Replace("\n", "\\n");
        }

        /// <summary>
        /// NAME is a name or path in the loaded scenes; NAME#N takes the N-th of several.
        /// </summary>
        static GameObject Find(string name)
        {
            int index = 0;
            // Only the last # counts, and only past index 0. "ButtonOK#1" gives ButtonOK with
            // index 1, "#x" is taken whole, and "A#x" keeps its name with index 0, because
            // TryParse sets 0 on failure.
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index))
            {
                name = name.Substring(0, hash);
            }
            return Engine.FindAny(name, index);
        }

        /// <summary>
        /// Taps a button or toggle, unless a player could not: refused with the reason.
        /// </summary>
        public static bool Click(string name)
        {
            GameObject go = Find(name);
            // A missing object and an object without a Selectable both end in the first refusal
            // below.
            Selectable s = go == null ? null : go.GetComponent<Selectable>();
            string why = null;
            if (s == null)
            {
                why = "no button or toggle of that name";
            }
            else if (!go.activeInHierarchy)
            {
                // activeInHierarchy also fails when any parent is inactive.
                why = "not active";
            }
            else if (!s.interactable)
            {
                why = "not interactable";
            }
            else if (s.targetGraphic == null || !s.targetGraphic.enabled || !s.targetGraphic.raycastTarget)
            {
                why = "does not take taps";
            }
            else
            {
                // The cast is made at the control's own position, and the code walks up the
                // parents of the hit graphic; a hit on the button's Label child, for example,
                // climbs one step to the button and is accepted.
                Graphic top = EventSystem.RaycastTop(go.transform.position);
                Transform t = top == null ? null : top.transform;
                while (t != null && t != go.transform)
                {
                    t = t.parent;
                }
                // Reaching null means the hit lies outside the control's subtree or nothing was
                // hit; the message names the covering object, such as a dialog's blocker.
                if (t == null)
                {
                    why = "covered by " + (top == null ? "nothing" : Engine.PathOf(top.gameObject));
                }
            }
            if (why != null)
            {
                Output.Line("refused " + name + ": " + why);
                return false;
            }
            // The click is reached only when every check above passed.
            EventSystem.Click(s);
            return true;
        }

        static void Show(string name)
        {
            GameObject root = Find(name);
            // A missing object and an inactive one give the same message.
            if (root == null || !root.activeInHierarchy)
            {
                Output.Line("show " + name + ": not found or not active");
                return;
            }
            Output.Line("show " + Engine.PathOf(root));
            // Each object yielded by the walk prints one line listing only the facts that apply to
            // it; objects with none are left out.
            foreach (GameObject go in Engine.Walk(root, true))
            {
                StringBuilder sb = new StringBuilder();
                Graphic g = go.GetComponent<Graphic>();
                if (g != null && g.enabled)
                {
                    Vector3 pos = go.transform.position;
                    // F0 prints whole units, and InvariantCulture keeps the output the same in any
                    // locale.
                    sb.AppendFormat(CultureInfo.InvariantCulture, " at ({0:F0}, {1:F0})", pos.x, pos.y);
                    Image image = g as Image;
                    if (image != null && image.sprite != null)
                    {
                        sb.Append(" sprite=" + image.sprite.name);
                    }
                    Text text = g as Text;
                    if (text != null)
                    {
                        sb.Append(" text=\"" + Escape(text.text) + "\"");
                    }
                }
                Animator anim = go.GetComponent<Animator>();
                if (anim != null && anim.State != string.Empty)
                {
                    sb.Append(" anim=" + anim.State);
                }
                Toggle toggle = go.GetComponent<Toggle>();
                if (toggle != null)
                {
                    sb.Append(toggle.isOn ? " on" : " off");
                }
                Selectable s = go.GetComponent<Selectable>();
                if (s != null && !s.interactable)
                {
                    sb.Append(" not-interactable");
                }
                if (sb.Length > 0)
                {
                    Output.Line("  " + Engine.PathOf(go) + ":" + sb);
                }
            }
        }
    }
}
