/*
 * Replaces the system cursor with an image that follows the mouse while
 * GlobalAppState.OtherVolatileState.IsLoading is true, on desktop only, since Start deactivates
 * the object on other platforms. Update hides the system cursor and shows the image as soon as
 * loading is reported, moves the image to the mouse each frame it is shown, and after loading ends
 * waits a few frames before SwitchCursor restores the normal cursor. Instance finds the component
 * lazily through SingletonComponents and caches it.
 */
using MelveNex.Core.Data;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Core.Routines;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using MelveNex.Modules.GuestViewer;
using GlobalAppState = MelveNex.Core.GlobalAppState;

namespace MelveNex.UI.UGUI
{
    public class LoadingCursorComponent : MonoBehaviour
    {
        private static LoadingCursorComponent _instance;
        [FormerlySerializedAs("cursorImage")] public Image loadingCursorImage;
        [FormerlySerializedAs("cursorLocation")] public Transform loadingCursorLocation;
        private int _framesWaitedBeforeSwitchingBackToNormalCursor;
        /// <summary>
        /// Trace with the counter at 0: the first five non-loading frames raise it to 5, and on the
        /// sixth frame the else branch swaps the cursor back and resets it.
        /// </summary>
        private const int FramesToWaitBeforeSwitchingBackToNormalCursor = 5;

        public static LoadingCursorComponent Instance
        {
            get
            {
                // A null lookup result is stored as null, so the next access searches again.
                if (_instance is null)
                    _instance = SingletonComponents.FindInstance<LoadingCursorComponent>();

                return _instance;
            }
        }

        private static bool IsLoading => GlobalAppState.OtherVolatileState.IsLoading;

        private void Start()
        {
            if (AppConfig.Platform != Platform.Desktop)
            {
                gameObject.SetActive(false);
            }
        }

        void SwitchCursor()
        {
            // SwitchCursor is only called when IsLoading is false, so in practice it hides the
            // image and shows the system cursor.
            loadingCursorImage.enabled = IsLoading;
            Cursor.visible = !IsLoading;
        }

        private void Update()
        {
            if (IsLoading)
            {
                Cursor.visible = false;

                if (!loadingCursorImage.enabled)
                    loadingCursorImage.enabled = true;
            }

            if (loadingCursorImage.enabled && !IsLoading)
            {
                if (_framesWaitedBeforeSwitchingBackToNormalCursor < FramesToWaitBeforeSwitchingBackToNormalCursor)
                {
                    _framesWaitedBeforeSwitchingBackToNormalCursor++;
                }
                else
                {
                    SwitchCursor();
                    _framesWaitedBeforeSwitchingBackToNormalCursor = 0;
                }
            }

            if (loadingCursorImage.enabled)
            {
                // Input.mousePosition is in screen pixels and is written directly as the transform
                // position.
                loadingCursorLocation.position = Input.mousePosition;
            }
        }
    }
}
