// Stand-in for Unity's immediate-mode GUI (not Unity): controls are drawn as text. After each OnGUI pass whose
// controls differ from the last printed pass, one line per control goes to standard output ("gui| ...").
// A pending "click TEXT" activates the control showing TEXT; "slide N VALUE" sets the N-th slider.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ScaleMode { StretchToFill, ScaleAndCrop }
    public enum TextAnchor { MiddleCenter = 4 }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text ?? string.Empty; }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();

        public GUIStyle() { }

        /// Size of the content in this style: a character is 0.6 of the font size wide, a line 1.2 high, plus padding.
        public Vector2 CalcSize(GUIContent content)
        {
            int size = fontSize > 0 ? fontSize : 14;
            return new Vector2(content.text.Length * size * 0.6f + 8, size * 1.2f + 6);
        }
    }

    public sealed class Font : Object
    {
        public Material material = new Material();
    }

    public sealed class GUISkin : Object
    {
        public Font font = new Font();
        public GUIStyle label, button, box, toggle, window;
        internal readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

        public GUISkin() : this(14) { }

        internal GUISkin(int fontSize)
        {
            label = Style("label", fontSize);
            button = Style("button", fontSize);
            box = Style("box", fontSize);
            toggle = Style("toggle", fontSize);
            window = Style("window", fontSize);
        }

        internal GUIStyle Style(string styleName, int fontSize)
        {
            GUIStyle s = new GUIStyle { fontSize = fontSize };
            styles[styleName] = s;
            return s;
        }

        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle s;
            if (styles.TryGetValue(styleName, out s)) return s;
            Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
            return new GUIStyle();
        }
    }

    public static class GUI
    {
        static readonly GUISkin builtinSkin = new GUISkin { name = "builtin" };
        static GUISkin currentSkin = builtinSkin;
        static List<string> drawn = new List<string>(), printed = new List<string>();
        static readonly Dictionary<string, int> clickMatches = new Dictionary<string, int>();
        static int sliders;
        static readonly List<Action> windows = new List<Action>();

        public static bool changed;
        public static GUISkin skin { get { return currentSkin; } set { currentSkin = value ?? builtinSkin; } }

        internal static void BeginPass()
        {
            drawn = new List<string>();
            clickMatches.Clear();
            sliders = 0;
            Event.current = new Event
            {
                type = Commands.key != KeyCode.None ? EventType.KeyDown : Commands.scrolled ? EventType.ScrollWheel : EventType.Repaint,
                keyCode = Commands.key
            };
        }

        internal static void EndPass()
        {
            Commands.slideIndex = 0;
            if (drawn.Count == 0 || drawn.SequenceEqual(printed)) return;
            printed = drawn;
            Console.WriteLine("gui| ----");
            foreach (string line in drawn) Console.WriteLine("gui| " + line);
        }

        static void Draw(string kind, string text) { drawn.Add(kind + ": " + text); }

        /// True once, for the control showing the pending click's text (its N-th such control in the pass).
        static bool Clicked(string text)
        {
            string t = (text ?? string.Empty).Trim();
            if (Commands.clickText == null || t != Commands.clickText) return false;
            int n;
            clickMatches.TryGetValue(t, out n);
            clickMatches[t] = ++n;
            if (n != Commands.clickIndex) return false;
            Commands.clickText = null;
            changed = true;
            return true;
        }

        public static void Label(Rect position, string text) { Draw("Label", text); }
        public static void Label(Rect position, string text, GUIStyle style) { Draw("Label", text); }
        public static void Label(Rect position, GUIContent content) { Draw("Label", content.text); }
        public static void Box(Rect position, string text) { Draw("Box", text); }
        public static void Box(Rect position, string text, GUIStyle style) { Draw("Box", text); }

        public static bool Button(Rect position, string text)
        {
            Draw("Button", text);
            return Clicked(text);
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            Draw("Toggle", text.Trim() + (value ? " (on)" : " (off)"));
            return Clicked(text) ? !value : value;
        }

        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
        {
            Draw("Grid", string.Join(" | ", texts.Select((t, i) => i == selected ? ">" + t + "<" : t)));
            for (int i = 0; i < texts.Length; i++)
                if (Clicked(texts[i])) return i;
            return selected;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            if (++sliders == Commands.slideIndex)
            {
                float v = Mathf.Clamp(Commands.slideValue, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
                if (v != value) changed = true;
                value = v;
            }
            Draw("Slider", value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
            return value;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            Draw("ScrollView", ((int)scrollPosition.x) + "," + ((int)scrollPosition.y));
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            return BeginScrollView(position, scrollPosition, viewRect);
        }

        public static void EndScrollView() { }

        public delegate void WindowFunction(int id);

        /// The window's function runs once the behaviour's OnGUI is done, so the window is drawn on top.
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            windows.Add(() => { Draw("Window", text); func(id); });
            return clientRect;
        }

        internal static void DrawWindows()
        {
            foreach (Action window in windows.ToArray())
            {
                changed = false;
                try { window(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            windows.Clear();
        }

        public static void FocusWindow(int windowID) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
    }
}
