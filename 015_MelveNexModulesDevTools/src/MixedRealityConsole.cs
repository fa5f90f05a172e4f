using UnityEngine;

namespace MelveNex.Modules.DevTools
{
    /// <summary>
    /// The console panel shown in mixed reality, where the screen console cannot be seen; it is
    /// shown and hidden with its GameObject.
    /// </summary>
    public class MixedRealityConsole : MonoBehaviour
    {
        public bool Shown
        {
            get => gameObject.activeSelf;
            set => gameObject.SetActive(value);
        }
    }
}
