namespace Helper
{
    using System.Collections.Generic;
    using UnityEngine;
    
    /// <summary>
    /// Helper class for displaying the debug console.
    /// </summary>
    public class Console : MonoBehaviour
    {
        #region Constants

        // The margin the console has in relation to the screen.
        private const uint MARGIN = 20;

        #endregion Constants

        #region Serialized propeties

        [SerializeField]
        private bool m_deepDebug = false;

        [SerializeField]
        private KeyCode m_key;

        #endregion Serialized properties

        #region Properties

        // List of all entries in the console.
        private List<ConsoleMessage> m_consoleEntries;

        // Dictionary with all unique entries in the console.
        private Dictionary<ConsoleMessage, uint> m_numberOfSameEntries; 

        // Flag indicating if the console should be displayed or not.
        private bool m_displayConsole;

        // Flag indicating if similiar messages should be collapsed.
        private bool m_collapseSameEntries;

        // The window size of the console window.
        private Rect m_windowSize;

        // The labels for the GUI elements.
        private GUIContent m_clearLabel, m_collapseLabel, m_console;

        // The current scroll position of the scroll view.
        private Vector2 m_scrollPos;

        #endregion Properties

        #region Unity MonoBehaviour Functions

        void OnEnable()
        {
            // Unity keeps a single log callback, so enabling replaces any earlier one and
            // disabling clears it.
            Application.RegisterLogCallback(new Application.LogCallback(handleLog));
        }

        void OnDisable()
        {
            Application.RegisterLogCallback(null);
        }

        void Awake()
        {
            // Set the window size to account for some margin.
            m_windowSize = new Rect(MARGIN, MARGIN, Screen.width - (MARGIN * 2), Screen.height - (MARGIN * 2));
            
            // Set the labels for the GUI elements.
            m_console = new GUIContent("Open", "Open or close the console.");
            m_clearLabel = new GUIContent("Clear", "Clear the console.");
            m_collapseLabel = new GUIContent("Collapse", "Hide repeated messages.");
            
            // Create the console entries.
            m_consoleEntries = new List<ConsoleMessage>();
            // Collapsed entries are grouped by this comparer, not by reference.
            m_numberOfSameEntries = new Dictionary<ConsoleMessage, uint>(new ConsoleMessageComparer());

            m_collapseSameEntries = true;
        }

        void Update()
        {
            // The key and the on-screen button both toggle the console and keep the button label
            // in step.
            if (Input.GetKeyDown(m_key))
            {
                m_displayConsole = !m_displayConsole;
                m_console.text = m_displayConsole ? "Close" : "Open";
            }
        }

        void OnGUI()
        {
            if (GUILayout.Button(m_console))
            {
                m_displayConsole = !m_displayConsole;
                m_console.text = m_displayConsole ? "Close" : "Open";
            }

            if (!m_displayConsole)
            {
                return;
            }

            // Storing the returned rect keeps the position the window was dragged to.
            m_windowSize = GUILayout.Window(0, m_windowSize, consoleWindow, "Console");
        }

        /// <summary>
        /// Renders the GUI of the console window.
        /// </summary>
        private void consoleWindow(int windowID)
        {
            // Setup a scroll view.
            m_scrollPos = GUILayout.BeginScrollView(m_scrollPos);

            // Shows each distinct entry once with its count. The stack trace is added only when
            // m_deepDebug is set.
            if (m_collapseSameEntries)
            {
                foreach (KeyValuePair<ConsoleMessage, uint> entry in m_numberOfSameEntries)
                {
                    ConsoleMessage message = entry.Key;
                    switch (message.Type)
                    {
                        case LogType.Error:
                        case LogType.Exception:
                            GUI.contentColor = Color.red;
                            break;
                        case LogType.Warning:
                            GUI.contentColor = Color.yellow;
                            break;
                        default:
                            GUI.contentColor = Color.white;
                            break;
                    }

                    GUILayout.BeginHorizontal();
                    GUILayout.Label(message.Message + (m_deepDebug ? "\n" + message.StackTrace : string.Empty), GUILayout.MinWidth(m_windowSize.width - 100));
                    GUILayout.Box(entry.Value.ToString(), GUILayout.MaxWidth(100));
                    GUILayout.EndHorizontal();
                }
            }
            else
            {
                // The uncollapsed view lists every message in arrival order, without stack traces.
                foreach (ConsoleMessage message in m_consoleEntries)
                {
                    switch (message.Type)
                    {
                        case LogType.Error:
                        case LogType.Exception:
                            GUI.contentColor = Color.red;
                            break;
                        case LogType.Warning:
                            GUI.contentColor = Color.yellow;
                            break;
                        default:
                            GUI.contentColor = Color.white;
                            break;
                    }

                    GUILayout.Label(message.Message);
                }
            }

            // Resets the tint so GUI drawn afterwards is not coloured.
            GUI.contentColor = Color.white;

            GUILayout.EndScrollView();

            // At the bottom of the console, render a clear button and a collapse toggle.
            GUILayout.BeginHorizontal();
            if (GUILayout.Button(m_clearLabel))
            {
                m_consoleEntries.Clear();
                m_numberOfSameEntries.Clear();
            }

            m_collapseSameEntries = GUILayout.Toggle(m_collapseSameEntries, m_collapseLabel, GUILayout.ExpandWidth(false));
            GUILayout.EndHorizontal();

            // Make the console window draggable.
            GUI.DragWindow(new Rect(0, 0, 10000, 20));
        }

        #endregion MonoBehaviour Functions

        #region Message handler

        /// <summary>
        /// Is called when Unity calls back after a log entry.
        /// </summary>
        private void handleLog(string message, string stackTrace, LogType type)
        {
            // Every log goes into both the full list and the counts, and both grow until Clear is
            // pressed.
            ConsoleMessage consoleMessage = new ConsoleMessage(message, stackTrace, type);
            m_consoleEntries.Add(consoleMessage);

            if (!m_numberOfSameEntries.ContainsKey(consoleMessage))
            {
                m_numberOfSameEntries.Add(consoleMessage, 1);
            }
            else
            {
                ++m_numberOfSameEntries[consoleMessage];
            }
        }

        #endregion Message handler

        #region ConsoleMessage

        /// <summary>
        /// Class holding all info for one log message.
        /// </summary>
        private class ConsoleMessage
        {
            public string Message { get; private set; }
            public string StackTrace { get; private set; }
            public LogType Type { get; private set; }

            public ConsoleMessage(string message, string stackTrace, LogType type)
            {
                Message = message;
                StackTrace = stackTrace;
                Type = type;
            }
        }

        private class ConsoleMessageComparer : EqualityComparer<ConsoleMessage>
        {
            /// <summary>
            /// Two entries match when their type, message text and stack trace match.
            /// </summary>
            public override bool Equals(ConsoleMessage message1, ConsoleMessage message2)
            {
                if (message1.Type != message2.Type || message1.Message != message2.Message)
                {
                    return false;
                }

                if (message1.StackTrace == message2.StackTrace)
                {
                    return true;
                }
                return false;
            }

            public override int GetHashCode(ConsoleMessage message)
            {
                // Overflow wraps silently, because C# arithmetic is unchecked by default.
                int hash = 13;
                hash = (hash * 7) + message.Message.GetHashCode();
                hash = (hash * 7) + message.StackTrace.GetHashCode();
                hash = (hash * 7) + message.Type.GetHashCode();
                return hash;
            }
        }

        #endregion ConsoleMessage
    }
}
