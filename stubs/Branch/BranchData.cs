// Stand-in for the Branch SDK's settings (BranchData): the game reads only testMode; no link is made here.
public class BranchData
{
	public static BranchData Instance { get; } = new BranchData();
	public bool testMode;
}
