/*
 * Renders the main camera into a Texture2D by pointing it briefly at a temporary RenderTexture of
 * the same size. TakeScreenShotFromCameraOntoTexture does the work, and the other two methods only
 * create the destination texture, sized to the screen or to an element's current background,
 * before calling it.
 */
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Core.Helpers
{
    public static class CameraUtilities
    {
        public static void TakeScreenShotFromCameraOntoTexture(Texture2D texture)
        {
            if (texture == null)
            {
                Debug.LogError("Cannot take screenshot onto null texture");
                return;
            }

            Camera cam = Camera.main;

            if (cam == null)
            {
                Debug.LogError("Main camera is null");
                return;
            }

            // The camera's target is set back to null afterwards, so a camera already rendering to
            // a texture is refused rather than having that target replaced and lost.
            if (cam.targetTexture != null)
            {
                Debug.LogError("This method assumes the main camera's target texture is null");
                return;
            }

            RenderTexture renderTexture = new RenderTexture(texture.width, texture.height, 24);
            cam.targetTexture = renderTexture;
            Rect rec = new Rect(0, 0, texture.width, texture.height);
            // ReadPixels copies from the active render texture, so it must be set before the read;
            // rec starts at 0,0 and covers the whole destination texture.
            RenderTexture.active = renderTexture;
            cam.Render();

            texture.ReadPixels(rec, 0, 0);
            // Apply uploads the pixels just read, so the texture shows them when it is drawn.
            texture.Apply();

            cam.targetTexture = null;
            RenderTexture.active = null;

            Object.Destroy(renderTexture);
        }

        public static Texture2D TakeScreenShotFromCamera()
        {
            // Checked here as well so that null is returned before any texture is created.
            if (Camera.main == null)
            {
                Debug.LogError("Main camera is null.");
                return null;
            }

            Texture2D screenshotTexture = new Texture2D(Screen.width, Screen.height);
            TakeScreenShotFromCameraOntoTexture(screenshotTexture);

            return screenshotTexture;
        }

        public static Texture2D TakeScreenshotAndSetBackgroundImage(VisualElement elementToPutScreenshot)
        {
            VisualElement root = elementToPutScreenshot;

            // Only the size of the current background image is used (the screen's when there is
            // none yet). A new texture of that size replaces it.
            Texture2D screenShotTexture = root.resolvedStyle.backgroundImage.texture;
            screenShotTexture = screenShotTexture != null
                ? new Texture2D(screenShotTexture.width, screenShotTexture.height)
                : new Texture2D(Screen.width, Screen.height);
            root.style.backgroundImage = screenShotTexture; 

            TakeScreenShotFromCameraOntoTexture(screenShotTexture);
            
            return screenShotTexture; 
        }
    }
}
