using System;

/// <summary>
/// What AppUtils keeps in miscellaneous.json. No caller reads or sets any value of it yet, so it
/// has no members.
/// </summary>
[Serializable]
public class Miscellaneous
{
}
