/*
 * Performs Smith-Waterman style local alignment of two token sequences and reports the best score
 * together with the path that produced it. AlignScore fills a scoring matrix, scans it for the
 * highest cell, then walks back from that cell by following each cell's direction tag until the
 * score reaches zero.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace SpeechRecognition.Internal
{
	public class SeqAlign
	{
		public SeqAlign()
		{
		}

		/// <summary>
		/// Builds an (a.Count+1) by (b.Count+1) grid whose cells are two-element lists of score and
		/// direction tag. Each cell takes the largest of four values: the diagonal cell plus
		/// s(a[i-1], b[j-1]), the cell above minus W1, the cell to the left minus W1, or 0. When
		/// values tie, the tag preference is "m", then "d", then "i". For example, with a = b = [k,
		/// a, t], W1 = 1 and a comparator scoring equal tokens 1, the diagonal scores are 1, 2 and
		/// 3.
		/// </summary>
		private static List<List<List<object>>> ScoringMatrix(List<string> a, List<string> b, double W1, Comparator s)
		{
			//W1 - gap panalty
			List<List<List<object>>> scoringMatrix = new List<List<List<object>>>();
			int aLength = a.Count;
			int bLength = b.Count;

			for (int i = 0; i < aLength + 1; i++)
			{
				scoringMatrix.Add(new List<List<object>>());

				for (int j = 0; j < bLength + 1; j++)
				{
					scoringMatrix[i].Add(null);
				}
			}

			// Row 0 and column 0 score zero with tag "x", so every local alignment can start
			// anywhere.
			for (int i = 0; i < aLength + 1; i++)
			{
				object[] objList = {0.0, "x"};
				scoringMatrix[i][0] = objList.ToList();
			}

			for (int i = 0; i < bLength + 1; i++)
			{
				object[] objList = { 0.0, "x" };
				scoringMatrix[0][i] = objList.ToList();
			}

			for (int i = 1; i < aLength + 1; i++)
			{
				for (int j = 1; j < bLength + 1; j++)
				{
					double m = (double)scoringMatrix[i-1][j-1][0] + s(a[i-1], b[j-1]);
					double d = (double)scoringMatrix[i-1][j][0] - W1;
					double ix = (double)scoringMatrix[i][j-1][0] - W1;

					double val = Math.Max(m, Math.Max(d, Math.Max(ix, 0.0)));

					if (val == m)
					{
						scoringMatrix[i][j] = (new object[]{ val, "m" }).ToList();
					}
					else if (val == d)
					{
						scoringMatrix[i][j] = (new object[] { val, "d" }).ToList();
					}
					else if (val == ix)
					{
						scoringMatrix[i][j] = (new object[] { val, "i" }).ToList();
					}
					else
					{
						scoringMatrix[i][j] = (new object[] { val, "x" }).ToList();
					}

				}
			}

			return scoringMatrix;
		}


		/// <summary>
		/// Scans in row-major order with a strict comparison, so the first cell holding the highest
		/// score wins. If no score is above zero, it returns location [0, 0] with score 0.
		/// </summary>
		private static List<object> MaxScore(List<List<List<object>>> scoringMatrix)
		{
			int aLength = scoringMatrix.Count;
			int bLength = scoringMatrix[0].Count;
			double maxScore = 0;
			List<int> maxLoc = (new int[2]).ToList();

			for (int i = 0; i < aLength; i++)
			{
				for (int j = 0; j < bLength; j++)
				{
					if ((double)scoringMatrix[i][j][0] > maxScore)
					{
						maxScore = (double)scoringMatrix[i][j][0];
						maxLoc = (new int[] { i, j }).ToList();
					}
				}
			}

			return (new object[] { maxLoc, maxScore }).ToList();

		}

		/// <summary>
		/// Produces 1-based (row, column) pairs ordered from the alignment's end back to its start,
		/// and stops at the first cell whose score is not positive. In the k-a-t example the result
		/// is [[3,3],[2,2],[1,1]].
		/// </summary>
		private static List<List<int>> Trackback(List<List<List<object>>> scoringMatrix, List<int> maxloc)
		{
			List<List<int>> tb = new List<List<int>>();
			List<int> mloc = maxloc;
			List<object> cell = scoringMatrix[maxloc[0]][maxloc[1]];


			while ((double)cell[0] > 0)
			{
				tb.Add(mloc);

				if (((string)cell[1]).Equals("m"))
				{
					mloc = (new int[] { mloc[0] - 1, mloc[1] - 1 }).ToList();
				}
				else if (((string)cell[1]).Equals("i"))
				{
					mloc = (new int[] { mloc[0], mloc[1] - 1 }).ToList();
				}
				else if (((string)cell[1]).Equals("d"))
				{
					mloc = (new int[] { mloc[0] - 1, mloc[1] }).ToList();
				}

				cell = scoringMatrix[mloc[0]][mloc[1]];
			}

			return tb;
		}

		/// <summary>
		/// Returns [best score, traceback]. When no comparator is given, equal tokens score 1 and
		/// unequal tokens score 0, so mismatches add nothing and only gaps lower a running score.
		/// </summary>
		public static List<object> AlignScore(List<string> a, List<string> b, double W1 = 1.0, Comparator s = null)
		{
			if (s == null)
				s = (x, y) => x.Equals(y) ? 1.0 : 0.0;
			List<List<List<object>>> scoringMatrix = ScoringMatrix(a, b, W1, s);
			List<object> max = MaxScore(scoringMatrix);
			List<List<int>> tb = Trackback(scoringMatrix, (List<int>)max[0]);

			return (new object[]{ max[1], tb }).ToList();
		}

	}
}
