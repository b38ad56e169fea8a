// Stand-in for the TextureScale utility: resizes a Texture2D in place, sampling its pixels bilinearly.
using UnityEngine;

public static class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		Color[] src = tex.GetPixels();
		int w = tex.width, h = tex.height;
		var dst = new Color[newWidth * newHeight];
		for (int y = 0; y < newHeight; y++)
			for (int x = 0; x < newWidth; x++)
			{
				// Map the centre of the new pixel to the old grid.
				float fx = Mathf.Clamp((x + 0.5f) * w / newWidth - 0.5f, 0, w - 1), fy = Mathf.Clamp((y + 0.5f) * h / newHeight - 0.5f, 0, h - 1);
				int x0 = (int)fx, y0 = (int)fy, x1 = Mathf.Min(x0 + 1, w - 1), y1 = Mathf.Min(y0 + 1, h - 1);
				Color bottom = Color.Lerp(src[y0 * w + x0], src[y0 * w + x1], fx - x0);
				Color top = Color.Lerp(src[y1 * w + x0], src[y1 * w + x1], fx - x0);
				dst[y * newWidth + x] = Color.Lerp(bottom, top, fy - y0);
			}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels(dst);
		tex.Apply();
	}
}
