// Stand-in for the Unity engine's player services (UnityEngine): time, screen, input, audio,
// application, logging, the camera, renderers, text, and the immediate-mode GUI, which draws
// nothing but records what each frame shows in Host.Drawn.
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1f;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1024 by 768 in this stub, unlike Unity, where Screen gives the window's size.
        /// </summary>
        public static int width => 1024;
        public static int height => 768;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        BackQuote = 96,
    }

    /// <summary>What the host set for this frame: a key, button or touch down lasts one frame.</summary>
    public static class Input
    {
        internal static readonly System.Collections.Generic.HashSet<KeyCode> s_keysDown = new System.Collections.Generic.HashSet<KeyCode>();
        internal static readonly System.Collections.Generic.Dictionary<string, float> s_axes = new System.Collections.Generic.Dictionary<string, float>();
        internal static bool s_mouseDown;

        public static int touchCount { get; internal set; }
        public static Vector3 acceleration { get; internal set; }

        public static bool GetKeyDown(KeyCode key) => s_keysDown.Contains(key);
        /// <summary>
        /// Only button 0 can report a press here, while Unity also reports the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && s_mouseDown;
        /// <summary>
        /// An unset axis reads 0 in this stub, unlike Unity, which throws for an axis that is not
        /// set up.
        /// </summary>
        public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out float value) ? value : 0f;
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback s_logCallback;

        public static string loadedLevelName { get; internal set; }

        // The load happens at the end of the frame.
        public static void LoadLevel(string name) => Host.s_levelToLoad = name;
        public static void LoadLevelAsync(string name) => Host.s_levelToLoad = name;
        public static void Quit() => Host.HasQuit = true;
        public static void RegisterLogCallback(LogCallback handler) => s_logCallback = handler;
    }

    /// <summary>Logs go to standard output, as the player log does, and to the log callback.</summary>
    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogWarning(object message, Object context) => Write(message, LogType.Warning);

        public static void DrawRay(Vector3 start, Vector3 direction, Color color, float duration)
        {
        }

        static void Write(object message, LogType type)
        {
            System.Console.WriteLine(message);
            Application.s_logCallback?.Invoke(message.ToString(), new System.Diagnostics.StackTrace(2).ToString(), type);
        }
    }

    /// <summary>An orthographic camera whose view is orthographicSize world units from centre to top.</summary>
    public class Camera : Component
    {
        /// <summary>
        /// This stub's camera is always orthographic, unlike Unity's, which is perspective unless
        /// set otherwise.
        /// </summary>
        public float orthographicSize = 5f;
        public int cullingMask = -1;

        public static Camera main => Host.Live<Camera>().FirstOrDefault(camera => camera.tag == "MainCamera");

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        float unit => 2f * orthographicSize / pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 point) =>
            transform.position + transform.rotation * new Vector3((point.x - pixelWidth / 2f) * unit, (point.y - pixelHeight / 2f) * unit, point.z);

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (point - transform.position);
            return new Vector3(local.x / unit + pixelWidth / 2f, local.y / unit + pixelHeight / 2f, local.z);
        }
    }

    public class Renderer : Component
    {
    }

    public class SpriteRenderer : Renderer
    {
        // The sprite's size in world units, which the host sets.
        public Vector2 size = new Vector2(1, 1);

        /// <summary>
        /// Built from localScale alone and ignoring rotation, unlike Unity's world-space bounds.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(new Vector3(size.x, size.y), transform.localScale));
    }

    public class MeshRenderer : Renderer
    {
        public Material material = new Material(null);
        public bool castShadows = true, receiveShadows = true;
    }

    public class Material : Object
    {
        public Material(Material source)
        {
            // Copies only the name here, unlike Unity, which copies the source material's
            // properties.
            name = source?.name;
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class Font : Object
    {
    }

    public enum TextAlignment { Left, Center, Right }

    public enum TextAnchor { UpperLeft, MiddleCenter }

    public enum FontStyle { Normal, Bold }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
        public TextAlignment alignment;
        public TextAnchor anchor;
        public float characterSize = 1f, lineSpacing = 1f, offsetZ, tabSize = 4f;
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public bool richText = true;
    }

    public class GUIContent
    {
        public string text, tooltip;

        public GUIContent(string text, string tooltip)
        {
            this.text = text;
            this.tooltip = tooltip;
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static Color color = Color.white, contentColor = Color.white;
        public static int depth;

        /// <summary>
        /// Ignores the rectangle and image and only records GUI.color's alpha, e.g. "Texture 0.50".
        /// </summary>
        public static void DrawTexture(Rect position, Texture2D image) => Host.Draw("Texture", color.a.ToString("0.00"));

        public static void DragWindow(Rect position)
        {
        }
    }

    /// <summary>A Button or Toggle reports a click when the host clicked its label this frame.</summary>
    public static class GUILayout
    {
        public static GUILayoutOption MinWidth(float width) => new GUILayoutOption();
        public static GUILayoutOption MaxWidth(float width) => new GUILayoutOption();
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption();

        public static bool Button(GUIContent content, params GUILayoutOption[] options) => Host.Draw("Button", content.text);
        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) => Host.Draw("Toggle", content.text) != value;
        public static void Label(string text, params GUILayoutOption[] options) => Host.Draw("Label", text);
        public static void Box(string text, params GUILayoutOption[] options) => Host.Draw("Box", text);

        public static Rect Window(int id, Rect clientRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            Host.Draw("Window", text);
            func(id);
            return clientRect;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;

        public static void EndScrollView()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }
    }

    /// <summary>Editor drawing: draws nothing in the player.</summary>
    public static class Gizmos
    {
        public static Color color;

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
