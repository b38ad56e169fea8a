/*
 * Plain record pairing a metadata version with saved book and page indexes.
 */
using System;

public class MetaVersionsLocal
{
	public int MetaVersion;
	public DateTime createdAt;
	public string MinAppVersion;
	public int BookIndex;
	public int PageIndex;
}
