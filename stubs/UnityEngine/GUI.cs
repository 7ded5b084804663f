// Stand-in of the Unity engine (UnityEngine): immediate-mode GUI that records what is drawn and
// answers the host's click, slider value and drag for the frame. Nothing is rendered.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, MiddleCenter }

    public enum FontStyle { Normal, Bold }

    public enum EventType { Layout }

    public sealed class Event
    {
        public static Event current { get; } = new Event();
        public EventType type => EventType.Layout; // one pass a frame, the layout one
    }

    public sealed class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public float fixedHeight;
        public RectOffset padding = new RectOffset(0, 0, 0, 0);
        public bool richText;
        public FontStyle fontStyle;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment;
            fontSize = other.fontSize;
            fixedHeight = other.fixedHeight;
            padding = other.padding;
            richText = other.richText;
            fontStyle = other.fontStyle;
        }
    }

    public sealed class GUISkin
    {
        public GUIStyle button = new GUIStyle();
        public GUIStyle label = new GUIStyle();
    }

    public sealed class GUIContent
    {
        public string text = "";
        public static GUIContent none => new GUIContent();
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static GUISkin skin { get; } = new GUISkin();
        public static Color color = Color.white;
        public static bool enabled = true;

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) => IMGUI.Window(id, clientRect, func, text);
        public static void Box(Rect position, GUIContent content) => IMGUI.Label(content.text);
        /// <summary>
        /// Position and style are ignored here: a button counts as clicked when its trimmed text
        /// equals the host's click text and GUI.enabled is true, unlike Unity, which tests the
        /// mouse against the rect.
        /// </summary>
        public static bool Button(Rect position, string text, GUIStyle style) => IMGUI.Button(text);
        public static void Label(Rect position, string text) => IMGUI.Label(text);
        public static void DragWindow() => IMGUI.DragWindow();
    }

    public static class GUILayout
    {
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) =>
            IMGUI.Window(id, screenRect, func, text);
        /// <summary>
        /// Layout options are created but never read, so widths and heights change nothing here,
        /// unlike Unity, where they size the control.
        /// </summary>
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static void Label(string text) => IMGUI.Label(text);
        public static void Label(string text, GUIStyle style) => IMGUI.Label(text);
        public static void Box(string text, params GUILayoutOption[] options) => IMGUI.Label(text);
        public static bool Button(string text, params GUILayoutOption[] options) => IMGUI.Button(text);
        public static bool Toggle(bool value, string text) => IMGUI.Toggle(value, text);
        public static float HorizontalSlider(float value, float leftValue, float rightValue) => IMGUI.Slider(value, leftValue, rightValue);
        /// <summary>
        /// xCount is ignored: the cells are recorded one after another, while Unity arranges them
        /// in rows of xCount.
        /// </summary>
        public static int SelectionGrid(int selected, string[] texts, int xCount) => IMGUI.Grid(selected, texts);
        /// <summary>
        /// Space, FlexibleSpace and the horizontal groups do nothing here, since no layout is
        /// computed, unlike Unity.
        /// </summary>
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        /// <summary>
        /// The position comes back unchanged and no scrolling happens, unlike Unity, which returns
        /// the position the user has scrolled to.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition) => scrollPosition;
        public static void EndScrollView() { }
        public static void BeginArea(Rect screenRect) => IMGUI.BeginArea(screenRect);
        public static void EndArea() => IMGUI.EndArea();
    }

    /// <summary>A window, or an area drawn outside any window, as the last frame drew it.</summary>
    public sealed class DrawnWindow
    {
        public int Id;
        public string Title;
        public Rect Rect;
        public bool IsArea;
        public readonly List<DrawnControl> Controls = new List<DrawnControl>();

        public override string ToString() => IsArea ? $"area {Rect}" : $"window {Id} \"{Title}\" {Rect}";
    }

    /// <summary>A label, button, toggle, grid cell or slider (numbered in the frame's order).</summary>
    public sealed class DrawnControl
    {
        public string Kind, Text;
        public bool Enabled, On;
        public int Number;
        public float Value, Min, Max;

        public override string ToString()
        {
            string text = Kind == "slider"
                ? string.Format(CultureInfo.InvariantCulture, "slider {0}: {1:0.###} ({2:0.###} - {3:0.###})", Number, Value, Min, Max)
                : Kind == "label" ? "label " + Text
                : Kind == "toggle" ? $"toggle [{(On ? "x" : " ")}] {Text.Trim()}"
                : Kind == "cell" ? $"cell [{(On ? "x" : " ")}] {Text}"
                : $"button [{Text}]";
            return Enabled || Kind == "label" ? text : text + " (disabled)";
        }
    }

    internal static class IMGUI
    {
        internal static readonly List<DrawnWindow> drawn = new List<DrawnWindow>();
        internal static readonly HashSet<int> draggable = new HashSet<int>();
        internal static string click;
        internal static (int number, float value)? slide;
        internal static (int id, float x, float y)? drag;
        internal static bool clickFound, slideFound, dragFound;

        static readonly HashSet<int> _draggableNow = new HashSet<int>();
        static readonly Stack<DrawnWindow> _open = new Stack<DrawnWindow>();
        static readonly List<(DrawnWindow window, GUI.WindowFunction func)> _queued = new List<(DrawnWindow, GUI.WindowFunction)>();
        static int _sliders;

        internal static void BeginFrame()
        {
            drawn.Clear();
            _open.Clear();
            _draggableNow.Clear();
            _sliders = 0;
        }

        internal static void EndFrame()
        {
            draggable.Clear();
            draggable.UnionWith(_draggableNow);
            clickFound = click == null;
            slideFound = slide == null;
            dragFound = drag == null;
            click = null;
            slide = null;
            drag = null;
        }

        // A window function runs when the OnGUI that opened the window returns, as in Unity, so
        // changes it makes to the caller's rect are kept.
        internal static void OnGUI(MonoBehaviour behaviour)
        {
            GUI.enabled = true;
            GUI.color = Color.white;
            behaviour.Send("OnGUI");
            while (_queued.Count > 0)
            {
                var (window, func) = _queued[0];
                _queued.RemoveAt(0);
                GUI.enabled = true;
                _open.Push(window);
                func(window.Id);
                _open.Pop();
            }
        }

        // A drag given for a window that let itself be dragged last frame moves it.
        internal static Rect Window(int id, Rect rect, GUI.WindowFunction func, string title)
        {
            if (drag is var (dragId, x, y) && dragId == id && draggable.Contains(id))
            {
                rect.x = x;
                rect.y = y;
                drag = null;
            }
            var window = new DrawnWindow { Id = id, Title = title, Rect = rect };
            drawn.Add(window);
            _queued.Add((window, func));
            return rect;
        }

        internal static void DragWindow()
        {
            if (_open.Count > 0 && !_open.Peek().IsArea) _draggableNow.Add(_open.Peek().Id);
        }

        internal static void BeginArea(Rect rect)
        {
            if (_open.Count > 0) _open.Push(_open.Peek());
            else
            {
                var area = new DrawnWindow { Rect = rect, IsArea = true };
                drawn.Add(area);
                _open.Push(area);
            }
        }

        internal static void EndArea() => _open.Pop();

        static DrawnControl Add(string kind, string text)
        {
            if (_open.Count == 0) BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));
            var control = new DrawnControl { Kind = kind, Text = text, Enabled = GUI.enabled };
            _open.Peek().Controls.Add(control);
            return control;
        }

        static bool Hit(string text)
        {
            if (click == null || !GUI.enabled || text.Trim() != click) return false;
            click = null;
            return true;
        }

        internal static void Label(string text)
        {
            if (!string.IsNullOrEmpty(text)) Add("label", text);
        }

        internal static bool Button(string text)
        {
            Add("button", text);
            return Hit(text);
        }

        internal static bool Toggle(bool value, string text)
        {
            var control = Add("toggle", text);
            control.On = Hit(text) ? !value : value;
            return control.On;
        }

        internal static int Grid(int selected, string[] texts)
        {
            int result = selected;
            for (int i = 0; i < texts.Length; i++)
            {
                Add("cell", texts[i]).On = i == selected;
                if (Hit(texts[i])) result = i;
            }
            return result;
        }

        internal static float Slider(float value, float min, float max)
        {
            var control = Add("slider", null);
            control.Number = ++_sliders;
            if (slide is var (number, given) && number == control.Number && GUI.enabled)
            {
                value = Mathf.Clamp(given, min, max);
                slide = null;
            }
            control.Value = value;
            control.Min = min;
            control.Max = max;
            return value;
        }
    }
}
