using UnityEngine;

/// <summary>
/// Math utils.
/// </summary>
public class MathUtils
{
	public MathUtils ()
	{
		
	}

	/// <summary>
	/// Converts to 2 d index.
	/// </summary>
	/// <returns>The to 2 d index.</returns>
	/// <param name="index">Index.</param>
	/// <param name="count">Count.</param>
	public static Int2D ConvertTo_2D_Index (int index, int count)
	{
		int x = index % count;
		int y = index / count;
		return new Int2D (x, y);
	}

	/// <summary>
	/// Converts to 1 d index.
	/// </summary>
	/// <returns>The to 1 d index.</returns>
	/// <param name="array2D">Array2 d.</param>
	/// <param name="count">Count.</param>
	public static int ConvertTo_1D_Index (Int2D array2D, int count)
	{
		return count * array2D.y + array2D.x;
	}
}
