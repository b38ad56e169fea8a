/*
 * The game's own pair (the files using it import no System). BadgeManager returns the English and
 * the localized text of a badge in one.
 */
public class Tuple<T1, T2>
{
    public T1 Item1 { get; private set; }
    public T2 Item2 { get; private set; }

    public Tuple(T1 item1, T2 item2)
    {
        Item1 = item1;
        Item2 = item2;
    }
}
