// Stand-in for the user's devices behind Unity's UnityEngine.Input (stand-in only API): the Player presses keys,
// moves the mouse and touches the screen through these calls.
using System.Linq;

namespace UnityEngine.StandIn
{
    public static class InputFeed
    {
        public static void PressKey(KeyCode key)
        {
            if (Input.Held.Add(key)) Input.Down.Add(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            if (Input.Held.Remove(key)) Input.Up.Add(key);
        }

        public static void MoveMouse(Vector2 position) => Input.mousePosition = new Vector3(position.x, position.y, 0f);

        public static void Scroll(Vector2 delta) => Input.mouseScrollDelta = delta;

        public static void TypeText(string text) => Input.inputString += text;

        public static void Touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            Input.touchSupported = true;
            int index = Input.TouchList.FindIndex(t => t.fingerId == fingerId);
            var touch = index >= 0 ? Input.TouchList[index] : new Touch { fingerId = fingerId, position = position, tapCount = 1 };
            touch.deltaPosition = position - touch.position;
            touch.position = position;
            touch.rawPosition = position;
            touch.phase = phase;
            if (index >= 0) Input.TouchList[index] = touch;
            else Input.TouchList.Add(touch);
        }

        /// <summary>Called by PlayerLoop at the end of each frame.</summary>
        internal static void EndFrame() => Input.EndFrame();
    }
}
