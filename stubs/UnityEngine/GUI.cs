// Stand-in for the Unity engine: the immediate-mode GUI. One pass a frame; a click queued by the start
// is taken in the next pass by the first enabled control whose rect on screen holds it, else it goes
// on to Input as the left mouse button. Each pass is recorded for the start's `screen` and the tests.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text = "";
        public Texture image;
        public string tooltip = "";

        public GUIContent(string text, string tooltip = "")
        {
            this.text = text;
            this.tooltip = tooltip;
        }

        public GUIContent(Texture image, string tooltip = "")
        {
            this.image = image;
            this.tooltip = tooltip;
        }
    }

    /// <summary>
    /// Holds no settings here, and every overload below that takes a style ignores it; in Unity a
    /// GUIStyle carries the font, colours, padding and more.
    /// </summary>
    public class GUIStyle
    {
    }

    public class GUISkin : Object
    {
        public GUIStyle[] customStyles = new GUIStyle[0];
        public GUIStyle horizontalSliderThumb = new GUIStyle();
    }

    public enum EventType
    {
        Repaint
    }

    public class Event
    {
        public EventType type = EventType.Repaint;
        /// <summary>
        /// One shared event that is always Repaint here; in Unity OnGUI runs once per event, and
        /// Event.current also reports layout, mouse and keyboard events.
        /// </summary>
        public static Event current { get; } = new Event();
    }

    // One control of a pass as the player sees it.
    public class GUIControl
    {
        public string kind, text, tooltip, value;
        public Rect rect;
        public bool enabled;
        public Color colour;

        public override string ToString()
        {
            return kind + " \"" + text + "\"" + (tooltip == "" ? "" : " tip=\"" + tooltip + "\"") + (value == "" ? "" : " value=" + value)
                + " " + (int)rect.x + " " + (int)rect.y + " " + (int)rect.width + " " + (int)rect.height + (enabled ? "" : " off")
                + (colour.r == 1 && colour.g == 1 && colour.b == 1 && colour.a == 1 ? "" : " " + colour);
        }
    }

    public static class GUI
    {
        public static Color color, backgroundColor, contentColor;
        public static bool enabled, changed;
        public static string tooltip = "";
        public static GUISkin skin = new GUISkin();

        public static List<GUIControl> lastPass = new List<GUIControl>();
        private static List<GUIControl> pass = new List<GUIControl>();
        private static readonly List<Vector2> offsets = new List<Vector2>();
        private static readonly List<Rect> clips = new List<Rect>();
        private static Vector3? click, nextClick;
        private static string typed, nextTyped;
        private static MonoBehaviour behaviour;
        private static int controlId;
        private static string focus = "", nextName, lastId;
        private static readonly Dictionary<string, string> named = new Dictionary<string, string>();

        // Left click at a point in GUI coordinates (0 0 at the top left), taken in the next pass.
        public static void Click(float x, float y)
        {
            nextClick = new Vector3(x, y, 0);
            Input.mousePosition = new Vector3(x, Screen.height - y, 0);
        }

        // The focused text field's text becomes this in the next pass.
        public static void Type(string text)
        {
            nextTyped = text;
        }

        internal static void BeginPass()
        {
            pass = new List<GUIControl>();
            click = nextClick;
            nextClick = null;
            typed = nextTyped;
            nextTyped = null;
            tooltip = "";
        }

        internal static void BeginBehaviour(MonoBehaviour b)
        {
            behaviour = b;
            controlId = 0;
            changed = false;
            enabled = true;
            color = backgroundColor = contentColor = Color.white;
            offsets.Clear();
            offsets.Add(new Vector2(0, 0));
            clips.Clear();
            clips.Add(new Rect(0, 0, Screen.width, Screen.height));
        }

        internal static void EndPass()
        {
            lastPass = pass;
            if (click.HasValue)
                Input.TapKey("mouse 0");
            behaviour = null;
        }

        private static Rect Clip => clips[clips.Count - 1];
        private static Vector2 Offset => offsets[offsets.Count - 1];

        private static Rect OnScreen(Rect r)
        {
            return new Rect(r.x + Offset.x, r.y + Offset.y, r.width, r.height);
        }

        private static Rect Intersect(Rect a, Rect b)
        {
            float x = Mathf.Max(a.x, b.x), y = Mathf.Max(a.y, b.y);
            float right = System.Math.Min(a.x + a.width, b.x + b.width), bottom = System.Math.Min(a.y + a.height, b.y + b.height);
            return new Rect(x, y, Mathf.Max(0, right - x), Mathf.Max(0, bottom - y));
        }

        // Records a control and tells whether the pending click falls on it (and takes the click).
        private static bool Control(string kind, Rect r, string text, Texture image, string tip, string value, out Rect screen)
        {
            string id = lastId = behaviour.GetHashCode() + "/" + controlId++;
            if (nextName != null)
            {
                named[nextName] = id;
                nextName = null;
            }
            screen = OnScreen(r);
            Rect shown = Intersect(screen, Clip);
            if (shown.width <= 0 || shown.height <= 0)
                return false;
            pass.Add(new GUIControl
            {
                kind = kind, text = image != null ? image.name : text ?? "", tooltip = tip ?? "", value = value,
                rect = shown, enabled = enabled, colour = color * contentColor
            });
            Vector3 mouse = new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0);
            if (!string.IsNullOrEmpty(tip) && shown.Contains(mouse))
                tooltip = tip;
            if (!click.HasValue || !enabled || !shown.Contains(click.Value) || kind == "Label" || kind == "Box")
                return false;
            if (kind == "TextField")
                focus = id;
            click = null;
            return true;
        }

        private static bool Control(string kind, Rect r, string text, Texture image, string tip, string value)
        {
            return Control(kind, r, text, image, tip, value, out Rect screen);
        }

        public static void Label(Rect position, string text) => Control("Label", position, text, null, "", "");
        public static void Label(Rect position, string text, GUIStyle style) => Label(position, text);
        public static void Label(Rect position, Texture image) => Control("Label", position, "", image, "", "");
        public static void Label(Rect position, GUIContent content) => Control("Label", position, content.text, content.image, content.tooltip, "");
        public static void Label(Rect position, GUIContent content, GUIStyle style) => Label(position, content);

        public static void Box(Rect position, string text) => Control("Box", position, text, null, "", "");
        public static void Box(Rect position, string text, GUIStyle style) => Box(position, text);

        /// <summary>
        /// Returns true in the pass that takes a queued click; Unity's button reports a click when
        /// the mouse is released over it after being pressed there.
        /// </summary>
        public static bool Button(Rect position, string text) => Control("Button", position, text, null, "", "");
        public static bool Button(Rect position, string text, GUIStyle style) => Button(position, text);
        public static bool Button(Rect position, Texture image) => Control("Button", position, "", image, "", "");
        public static bool Button(Rect position, GUIContent content) => Control("Button", position, content.text, content.image, content.tooltip, "");

        /// <summary>
        /// Here the whole text is replaced by the typed string while this field has focus; in Unity
        /// the field edits its text key by key.
        /// </summary>
        public static string TextField(Rect position, string text)
        {
            int recorded = pass.Count;
            Control("TextField", position, text, null, "", "");
            if (typed != null && focus == lastId)
            {
                text = typed;
                typed = null;
                changed = true;
                if (pass.Count > recorded)
                    pass[recorded].text = text;
            }
            return text;
        }

        public static string TextField(Rect position, string text, GUIStyle style) => TextField(position, text);

        public static bool Toggle(Rect position, bool value, GUIContent content)
        {
            if (Control("Toggle", position, content.text, content.image, content.tooltip, value ? "on" : "off"))
            {
                value = !value;
                changed = true;
            }
            return value;
        }

        public static bool Toggle(Rect position, bool value, string text) => Toggle(position, value, new GUIContent(text));
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) => Toggle(position, value, new GUIContent(text));

        private static float Slide(string kind, Rect position, float value, float left, float right)
        {
            if (Control(kind, position, "", null, "", value.ToString("0.##"), out Rect screen))
            {
                value = left + Mathf.Clamp01((Input.mousePosition.x - screen.x) / screen.width) * (right - left);
                changed = true;
            }
            return value;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => Slide("Slider", position, value, leftValue, rightValue);
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) => HorizontalSlider(position, value, leftValue, rightValue);
        /// <summary>
        /// The size argument is ignored here; in Unity it sets the width of the scrollbar's thumb.
        /// </summary>
        public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue) => Slide("Scrollbar", position, value, leftValue, rightValue);

        public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style)
        {
            int rows = (contents.Length + xCount - 1) / xCount;
            for (int i = 0; i < contents.Length; i++)
            {
                Rect cell = new Rect(position.x + i % xCount * position.width / xCount, position.y + i / xCount * position.height / rows, position.width / xCount, position.height / rows);
                if (Control("Grid", cell, contents[i].text, contents[i].image, contents[i].tooltip, i == selected ? "on" : "off"))
                {
                    selected = i;
                    changed = true;
                }
            }
            return selected;
        }

        public static void BeginGroup(Rect position)
        {
            Rect screen = OnScreen(position);
            clips.Add(Intersect(screen, Clip));
            offsets.Add(new Vector2(screen.x, screen.y));
        }

        public static void EndGroup()
        {
            clips.RemoveAt(clips.Count - 1);
            offsets.RemoveAt(offsets.Count - 1);
        }

        /// <summary>
        /// The scroll position comes back unchanged and viewRect is ignored, so nothing scrolls;
        /// Unity draws scroll bars and returns the position the player moves them to.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            Rect screen = OnScreen(position);
            clips.Add(Intersect(screen, Clip));
            offsets.Add(new Vector2(screen.x - scrollPosition.x, screen.y - scrollPosition.y));
            return scrollPosition;
        }

        public static void EndScrollView() => EndGroup();

        public static void SetNextControlName(string controlName)
        {
            nextName = controlName;
        }

        public static void FocusControl(string controlName)
        {
            if (named.TryGetValue(controlName, out string id))
                focus = id;
        }
    }
}
