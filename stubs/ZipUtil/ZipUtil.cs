// Stands in for the native ZipUtil plugin (global ZipUtil.Unzip); System.IO.Compression does the work.
using System.IO;
using System.IO.Compression;

public static class ZipUtil
{
	// Extracts every entry of the zip into location, creating it if needed and overwriting existing files.
	public static void Unzip(string zipFilePath, string location)
	{
		Directory.CreateDirectory(location);
		ZipFile.ExtractToDirectory(zipFilePath, location, true);
	}
}
