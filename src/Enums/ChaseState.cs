/* Where the chase of one running word stands, and how a chase, word or sentence ended. */
public enum ChaseState
{
    None,
    Chase,
    Eat,
    Escaped,
    Reset,
    Over,
}

public enum ChaseSuccessState
{
    None,
    Success,
    PartialSucess,
    Failure,
}
