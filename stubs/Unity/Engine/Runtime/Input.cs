// Stand-in for Unity's UnityEngine.Input (UnityEngine.InputLegacyModule): keyboard, mouse and touch state, fed by
// the Player through StandIn.InputFeed; "down"/"up" flags last one frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();
        internal static readonly List<Touch> TouchList = new List<Touch>();

        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get; internal set; }
        /// <summary>
        /// Always true here; Unity reports whether a mouse is attached.
        /// </summary>
        public static bool mousePresent => true;
        public static bool touchSupported { get; internal set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool anyKey => Held.Count > 0;
        public static bool anyKeyDown => Down.Count > 0;
        public static string inputString { get; internal set; } = string.Empty;
        public static int touchCount => TouchList.Count;
        public static Touch[] touches => TouchList.ToArray();
        public static LocationService location { get; } = new LocationService();
        public static Compass compass { get; } = new Compass();

        public static Touch GetTouch(int index) => TouchList[index];
        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);
        public static bool GetMouseButton(int button) => Held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => Down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => Up.Contains(KeyCode.Mouse0 + button);
        /// <summary>
        /// Axes and virtual buttons always read 0 or false here; Unity reads them from the Input
        /// Manager settings.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => 0f;
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;

        internal static void EndFrame()
        {
            Down.Clear();
            Up.Clear();
            mouseScrollDelta = Vector2.zero;
            inputString = string.Empty;
            TouchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < TouchList.Count; i++)
            {
                Touch t = TouchList[i];
                if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                TouchList[i] = t;
            }
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
        public float radius { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum TouchType
    {
        Direct = 0,
        Indirect = 1,
        Stylus = 2
    }
}
