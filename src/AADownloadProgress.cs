/// <summary>
/// Plain data holder of string fields describing one bundle download.
/// </summary>
public class AADownloadProgress
{
	public string BundleName;
	public string FeatureName;
	public string KeyName;
	public string Checksum;
	public string State;
}
