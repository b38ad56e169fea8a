/*
 * Image helpers for sharing: Resize gives a new texture of the asked size, sampled bilinearly.
 */
using UnityEngine;

public static class ImageManipulator
{
	public static Texture2D Resize(Texture2D source, int width, int height)
	{
		Texture2D result = new Texture2D(width, height);
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				result.SetPixel(x, y, source.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height));
			}
		}
		result.Apply();
		return result;
	}
}
