// Stand-in for Unity's Input System package (UnityEngine.InputSystem.UI.InputSystemUIInputModule):
// the UI input module component the program adds to the main camera; no device feeds it.
using UnityEngine;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : MonoBehaviour
    {
    }
}
