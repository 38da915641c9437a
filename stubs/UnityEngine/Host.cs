// The host's side of the Unity stand-in: what the Unity player does around the game's scripts.
// Nothing in src/ calls it. It registers scene builders by name, steps frames, sets the next
// frame's input, clicks GUI controls by their label and reads what the GUI drew.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>The fixed length of one frame, in seconds of game time at time scale 1.</summary>
        public const float Step = 0.02f;

        /// <summary>Scene builders by name: what the scene files would hold, set up in code.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        /// <summary>What the GUI drew in the last frame, as "Kind text", e.g. "Button Open".</summary>
        public static readonly List<string> Drawn = new List<string>();

        public static bool HasQuit { get; internal set; }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Object> s_destroyQueue = new List<Object>();
        internal static string s_levelToLoad;
        static string s_click;
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Starts the player afresh on the named scene.</summary>
        public static void Load(string scene)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                Object.DestroyImmediate(go);
            }
            s_destroyQueue.Clear();
            s_levelToLoad = null;
            HasQuit = false;
            Time.time = 0f;
            Time.timeScale = 1f;
            Physics.Reset();
            ClearInput();
            Input.s_axes.Clear();
            Input.acceleration = Vector3.zero;
            LoadNow(scene);
        }

        /// <summary>One frame: FixedUpdate, physics, Update, LateUpdate, OnGUI, then destroys and a level load.</summary>
        public static void Frame()
        {
            Time.deltaTime = Step * Time.timeScale;
            Time.time += Time.deltaTime;
            Dispatch("FixedUpdate");
            Physics.Simulate();
            Dispatch("Update");
            Dispatch("LateUpdate");
            Drawn.Clear();
            GUI.color = Color.white;
            Dispatch("OnGUI");
            ClearInput();
            foreach (Object obj in s_destroyQueue.ToArray())
            {
                Object.DestroyImmediate(obj);
            }
            s_destroyQueue.Clear();
            if (s_levelToLoad != null)
            {
                string scene = s_levelToLoad;
                s_levelToLoad = null;
                LoadNow(scene);
            }
        }

        public static void Run(float seconds)
        {
            for (float t = 0f; t < seconds; t += Step)
            {
                Frame();
            }
        }

        public static void Press(KeyCode key) => Input.s_keysDown.Add(key);
        public static void ClickMouse() => Input.s_mouseDown = true;
        public static void Touch(int count) => Input.touchCount = count;
        public static void Tilt(Vector3 acceleration) => Input.acceleration = acceleration;
        public static void SetAxis(string axis, float value) => Input.s_axes[axis] = value;
        public static void Click(string label) => s_click = label;

        internal static bool Draw(string kind, string text)
        {
            Drawn.Add(kind + " " + text);
            return text == s_click;
        }

        internal static IEnumerable<T> Live<T>() =>
            s_objects.ToArray().Where(go => go.activeInHierarchy).SelectMany(go => go.m_components.OfType<T>());

        internal static MethodInfo Method(Type type, string name)
        {
            if (!s_methods.TryGetValue((type, name), out MethodInfo method))
            {
                s_methods[(type, name)] = method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            return method;
        }

        // Every object not kept by DontDestroyOnLoad goes, then the scene is built.
        static void LoadNow(string scene)
        {
            foreach (GameObject go in s_objects.Where(go => go.transform.parent == null && !go.m_kept).ToArray())
            {
                Object.DestroyImmediate(go);
            }
            Application.loadedLevelName = scene;
            Scenes[scene]();
        }

        // Start runs once, before a behaviour's first update.
        static void Dispatch(string message)
        {
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>().ToArray())
            {
                if (behaviour && behaviour.gameObject.activeInHierarchy)
                {
                    if (!behaviour.m_started)
                    {
                        behaviour.m_started = true;
                        behaviour.Call("Start", null);
                    }
                    behaviour.Call(message, null);
                }
            }
        }

        static void ClearInput()
        {
            Input.s_keysDown.Clear();
            Input.s_mouseDown = false;
            Input.touchCount = 0;
            s_click = null;
        }
    }
}
