using System;
using UnityEngine;
using UnityEngine.UI;

namespace MelveNex.Modules.Annotations.Images
{
    /// <summary>
    /// The full-screen image viewer on the scene's "ImageZoomExplorer" object: it shows one sprite
    /// at a time at zoom 1 and runs the registered actions each time it closes.
    /// </summary>
    public class ImageZoomExplorer : MonoBehaviour
    {
        /// <summary>
        /// Shown while an image is open; left as it is when unset.
        /// </summary>
        public GameObject viewerPanel;

        /// <summary>
        /// Shows the opened sprite; its scale is the zoom.
        /// </summary>
        public Image image;

        public Sprite Sprite { get; private set; }

        public bool IsOpen { get; private set; }

        private event Action OnClose;

        public void RegisterActionOnClose(Action action)
        {
            OnClose += action;
        }

        public void OpenImageExplorer(Sprite sprite)
        {
            Sprite = sprite;
            if (image != null)
            {
                image.sprite = sprite;
                image.transform.localScale = Vector3.one;
            }

            if (viewerPanel != null)
            {
                viewerPanel.SetActive(true);
            }

            IsOpen = true;
        }

        /// <summary>
        /// Closing a viewer that is not open does nothing, so the close actions run once per
        /// opening.
        /// </summary>
        public void CloseImageExplorer()
        {
            if (!IsOpen) return;

            IsOpen = false;
            Sprite = null;
            if (image != null)
            {
                image.sprite = null;
            }

            if (viewerPanel != null)
            {
                viewerPanel.SetActive(false);
            }

            OnClose?.Invoke();
        }
    }
}
