/*
 * Composites one texture over another of the same size with the standard "over" operator, pixel by
 * pixel, and returns a new texture.
 */
using UnityEngine;

namespace RaldaVio.SDK.Helpers
{
	public static class ImageHelper
	{
		public static Texture2D AlphaBlend(this Texture2D aBottom, Texture2D aTop)
		{
			if (aBottom.width != aTop.width || aBottom.height != aTop.height)
				throw new System.InvalidOperationException("AlphaBlend only works with two equal sized images");
			var bottomColors = aBottom.GetPixels();
			var topColors = aTop.GetPixels();
			var len = bottomColors.Length;
			var resultColors = new Color[len];
			for (var i = 0; i < len; i++)
			{
				var bgC = bottomColors[i];
				var c = topColors[i];
				var alpha = c.a;
				var alpha2 = 1 - c.a;
				var aOut = alpha + alpha2 * bgC.a;
				// The weighted colors are divided by the output alpha. Half-transparent red over
				// opaque blue gives aOut 1 and color (0.5, 0, 0.5). Pixels with zero output alpha
				// become clear, which avoids dividing by zero.
				var cOut = aOut > 0 ? (c * alpha + bgC * bgC.a * alpha2) / aOut : Color.clear;
				cOut.a = aOut;
				resultColors[i] = cOut;
			}
			var res = new Texture2D(aTop.width, aTop.height);
			res.SetPixels(resultColors);
			res.Apply();
			return res;
		}
	}
}
