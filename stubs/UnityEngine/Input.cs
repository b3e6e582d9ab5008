// Stand-in for Unity's Input, Event and KeyCode (not Unity). Input comes as lines on standard input, one command
// a line, each taken when the game reaches it: click TEXT [#N], key NAME, axis NAME VALUE, scroll VALUE,
// slide N VALUE, wait SECONDS, quit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace UnityEngine
{
    internal static class Commands
    {
        static readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        static float waitUntil;
        internal static string clickText;
        internal static int clickIndex;
        internal static KeyCode key = KeyCode.None, keyUp = KeyCode.None;
        static int keyFrame = -10;
        internal static float scroll;
        internal static bool scrolled;
        internal static int slideIndex;
        internal static float slideValue;

        internal static void Start(System.IO.TextReader input)
        {
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) lines.Enqueue(line);
            });
            reader.IsBackground = true;
            reader.Start();
        }

        /// Takes the commands the game has reached: a click waits for a pass that draws its control, a key,
        /// scroll or slide goes to this frame's pass, a wait holds the next line back.
        internal static void BeginFrame()
        {
            keyUp = keyFrame == Engine.frame - 1 ? key : KeyCode.None;
            key = KeyCode.None;
            scroll = 0;
            scrolled = false;
            slideIndex = 0;
            string line;
            while (clickText == null && Time.time >= waitUntil && !scrolled && key == KeyCode.None && slideIndex == 0
                   && lines.TryDequeue(out line))
                Take(line.Trim());
        }

        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static void Take(string line)
        {
            if (line.Length == 0) return;
            Console.WriteLine("> " + line);
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            try
            {
                switch (words[0])
                {
                    case "click":
                        clickIndex = 1;
                        int hash = rest.LastIndexOf(" #", StringComparison.Ordinal);
                        if (hash >= 0 && int.TryParse(rest.Substring(hash + 2), out clickIndex)) rest = rest.Substring(0, hash).Trim();
                        else clickIndex = 1;
                        clickText = rest;
                        break;
                    case "key":
                        key = (KeyCode)Enum.Parse(typeof(KeyCode), rest, true);
                        keyFrame = Engine.frame;
                        break;
                    case "axis":
                        string[] a = rest.Split(' ');
                        Input.axes[string.Join(" ", a, 0, a.Length - 1)] = Number(a[a.Length - 1]);
                        break;
                    case "scroll":
                        scroll = Number(rest);
                        scrolled = true;
                        break;
                    case "slide":
                        string[] s = rest.Split(' ');
                        slideIndex = int.Parse(s[0]);
                        slideValue = Number(s[1]);
                        break;
                    case "wait":
                        waitUntil = Time.time + Number(rest);
                        break;
                    case "quit":
                        Application.Quit();
                        break;
                    default:
                        Console.WriteLine("unknown command: " + line);
                        break;
                }
            }
            catch (Exception e) { Console.WriteLine("bad command: " + line + " (" + e.Message + ")"); }
        }
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse ScrollWheel") return Commands.scroll;
            float v;
            // An axis that no command has set gives 0 in this stub. Unity instead throws an
            // ArgumentException for an axis that is not set up in its Input Manager.
            return axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        /// <summary>
        /// A button counts as held while the axis of the same name is nonzero. Unity instead reads
        /// the button's own bindings from its Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) { return GetAxis(buttonName) != 0f; }
        /// <summary>
        /// Only a key command sets this. In Unity, a mouse button press counts as well.
        /// </summary>
        public static bool anyKeyDown { get { return Commands.key != KeyCode.None; } }
        public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && Commands.keyUp == key; }
    }

    public enum EventType { KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, repaint = 7, Layout = 8, Used = 12 }

    public sealed class Event
    {
        public static Event current { get; internal set; }
        public EventType type;
        public KeyCode keyCode = KeyCode.None;
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public void Use() { type = EventType.Used; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }
}
