/*
 * Forwards to AnnotationsInterface to open the image zoom explorer with a texture, to close it,
 * and to register an action run when it closes.
 */
using System;
using MelveNex.Modules.Annotations;
using UnityEngine;

namespace MelveNex.API.Content.Modification.Annotations
{
    public static class Images
    {
        public static void OpenImageZoomExplorer(Texture2D imageTexture)
        {
            AnnotationsInterface.OpenImageZoomExplorer(imageTexture);
        }

        public static void Close()
        {
            AnnotationsInterface.CloseImageZoomExplorer();
        }

        public static void RegisterActionOnImageViewExplorerClose(Action action)
        {
            AnnotationsInterface.RegisterActionOnImageViewExplorerClose(action);
        }
    }
}
