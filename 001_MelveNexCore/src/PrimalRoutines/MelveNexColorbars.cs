using System.Collections.Generic;
using UnityEngine;

namespace MelveNex.Core.PrimalRoutines
{
	/// <summary>
	/// Standard MelveNex colorbars.
	/// </summary>
	public static class MelveNexColorbars
	{
		/// <summary>
		/// A spectral colorbar with limited correspondence to the electromagnetic spectrum.
		/// </summary>
		/// <returns>The jet.</returns>
		public static Gradient Jet()
		{
			// Six colour keys at even 0.2 steps, within Unity's limit of eight colour keys per
			// gradient.
			var _gradient = new Gradient();

			// Blend color from red at 0% to magenta at 100%
			var _colors = new []{
				new GradientColorKey(Color.red, 0.0f),
				new GradientColorKey(Color.yellow, 0.2f),
				new GradientColorKey(Color.green, 0.4f),
				new GradientColorKey(Color.cyan, 0.6f),
				new GradientColorKey(Color.blue, 0.8f),
				new GradientColorKey(Color.magenta, 1.0f),
			};

			// Keep alpha opaque from 0% to 100%
			var _alphas = new []{
				new GradientAlphaKey(1.0f, 0.0f),
				new GradientAlphaKey(1.0f, 1.0f)
			};

			_gradient.SetKeys(_colors, _alphas);

			return _gradient;
		}

		/// <summary>
		/// A colorbar adapted from viridis to Unity-like bright colors.
		/// </summary>
		/// <returns>The viridis.</returns>
		public static Gradient Viridis()
		{
			var viridis = new[]
			{
				new Color(0.267004f, 0.004874f, 0.329415f),
				new Color(0.275191f, 0.194905f, 0.496005f),
				new Color(0.212395f, 0.359683f, 0.551710f),
				new Color(0.153364f, 0.497000f, 0.557724f),
				new Color(0.122312f, 0.633153f, 0.530398f),
				new Color(0.288921f, 0.758394f, 0.428426f),
				new Color(0.626579f, 0.854645f, 0.223353f),
				new Color(0.993248f, 0.906157f, 0.143936f)
			};

			// Eight colours fill exactly the eight colour keys a Unity gradient can hold.
			var colorKeys = new GradientColorKey[viridis.Length];
			for (var i = 0; i < viridis.Length; ++i)
			{
				colorKeys[i].color = viridis[i];
				// Keys are evenly spaced at i/7: 0, 0.143, 0.286 and so on up to 1. The 1.0f
				// factor keeps the division in floating point.
				colorKeys[i].time = (1.0f * i) / (viridis.Length - 1);
			}

			// Keep alpha opaque from 0% to 100%
			var _alphas = new []{
				new GradientAlphaKey(1, 0),
				new GradientAlphaKey(1, 1)
			};

			var _gradient = new Gradient();
			_gradient.SetKeys(colorKeys, _alphas);
			return _gradient;
		}

		/// <summary>
		/// Creates a gradient with uniform spacing for a given list of Colors.
		/// </summary>
		/// <param name="colors">The colors to create a Gradient for.</param>
		/// <returns>The color gradient.</returns>
		public static Gradient CreateGradientFromListOfColors(List<Color> colors)
		{
			// Unity gradients hold at most eight colour keys. Spacing the keys evenly needs at
			// least two colours.
			var colorKeys = new GradientColorKey[colors.Count];
			for (var i = 0; i < colors.Count; ++i)
			{
				colorKeys[i].color = colors[i];
				// Keys sit at i/(n-1). For example, 5 colours give times 0, 0.25, 0.5, 0.75 and 1.
				colorKeys[i].time = (i * 1.0f) / (colors.Count - 1);
			}

			// Keep alpha opaque from 0% to 100%
			var _alphas = new []{
				new GradientAlphaKey(1, 0),
				new GradientAlphaKey(1, 1)
			};

			var _gradient = new Gradient();
			_gradient.SetKeys(colorKeys, _alphas);
			return _gradient;
		}
	}
}
