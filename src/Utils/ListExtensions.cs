using System.Collections.Generic;

public static class ListExtensions
{
    private static readonly System.Random random = new System.Random();

    /// <summary>
    /// Shuffles the list in place (Fisher-Yates). Being global and taking IList, it is chosen over
    /// .NET's System.Linq Shuffle, which returns a shuffled copy and would leave the list as it was.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            T item = list[i];
            list[i] = list[j];
            list[j] = item;
        }
    }
}
