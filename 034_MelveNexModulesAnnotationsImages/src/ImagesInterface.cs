using System;
using UnityEngine;
namespace MelveNex.Modules.Annotations.Images
{
	public static class ImagesInterface
	{
		private static readonly ImageZoomExplorer ImageZoomExplorer;
		
		static ImagesInterface()
		{
			// Runs once, on first use of this class, so a GameObject named "ImageZoomExplorer"
			// must already be in the scene by then; Find matches names exactly and skips inactive
			// objects.
			ImageZoomExplorer = GameObject.Find("ImageZoomExplorer").GetComponent<ImageZoomExplorer>();
		}
		/// <summary>
		/// Register an action to run when the image zoom viewer closes
		/// </summary>
		public static void RegisterActionOnImageViewExplorerClose(Action action)
		{
			ImageZoomExplorer.RegisterActionOnClose(action);
		}
		
		/// <summary>
		/// Open image zoom viewer  by setting texture
		/// For Code Use
		/// </summary>
		public static void OpenImageZoomExplorer(Texture2D imageTexture)
		{
			// Wraps the whole texture with a centred pivot at 100 pixels per unit, so a 512x256
			// texture becomes a 5.12 by 2.56 unit sprite.
			OpenImageZoomExplorer(Sprite.Create(imageTexture, 
				new Rect(0.0f, 0.0f, imageTexture.width, imageTexture.height), 
				new Vector2(0.5f, 0.5f), 100.0f));
		}

		private static void OpenImageZoomExplorer(Sprite sprite)
		{
			ImageZoomExplorer.OpenImageExplorer(sprite);
		}

		/// <summary>
		/// close Imag zomm viewer
		/// For Code Use
		/// </summary>
		public static void CloseImageZoomExplorer()
		{
			ImageZoomExplorer.CloseImageExplorer();
		}
		
	}
}
