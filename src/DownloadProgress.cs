/*
 * Plain mutable record of download progress; every field is public and unchecked.
 */
using System;

public class DownloadProgress
{
    public int MetaVersion;

    public DateTime createdAt;
    public string MinAppVersion;

    public int BookIndex;
    public int PageIndex;
    public string MetaChecksum;
    public string BookChecksum;
    public string State;

    /// <summary>
    /// Sets nothing: indices start at zero, strings null, createdAt DateTime.MinValue.
    /// </summary>
    public DownloadProgress()
    {
        
    }
}
