/*
 * A Parse-backed record describing a story's downloadable metadata and content files, with
 * checksums, status and ordering fields. The two Download methods let several coroutines ask for
 * the same file at once: each registers a callback, and only the first actually fetches the file.
 * DownloadResource then fires every registered callback once with the result, and the waiting
 * callers resume when the busy flag clears.
 */
using System;
using Parse;
using UnityEngine;
using System.Collections;

/// <summary>
/// Parse maps this subclass to the "StoryResourcesAndroid" class on the server.
/// </summary>
[ParseClassName("StoryResourcesAndroid")]
public class StoryResources : ParseObject {

    /// <summary>
    /// Busy flags for each resource. Later callers poll these to wait instead of starting a second
    /// fetch.
    /// </summary>
    bool downloadingMeta = false;
    bool downloadingContent = false;

    /// <summary>
    /// Multicast completion callbacks that receive the record, the finished request, BookCode and
    /// the request's error text. They are cleared after each download.
    /// </summary>
    Action<StoryResources, WWW, string, string> metaDownloadCompleted;
    Action<StoryResources, WWW, string, string> contentDownloadCompleted;

    // object to lock for threadsafety
    UnityEngine.Object thisLock = new UnityEngine.Object();

    /// <summary>
    /// Each property reads and writes the Parse field of the same name through GetProperty and
    /// SetProperty.
    /// </summary>
    [ParseFieldName("BookCode")]
    public string BookCode
    {
        get { return GetProperty<string>("BookCode"); }
        set { SetProperty<string>(value, "BookCode"); }
    }

    [ParseFieldName("MetaVersion")]
    public int MetaVersion
    {
        get { return GetProperty<int>("MetaVersion"); }
        set { SetProperty<int>(value, "MetaVersion"); }
    }

    [ParseFieldName("MetaContent")]
    public ParseFile MetaContent
    {
        get { return GetProperty<ParseFile>("MetaContent"); }
        set { SetProperty<ParseFile>(value, "MetaContent"); }
    }

    [ParseFieldName("MetaChecksum")]
    public string MetaChecksum
    {
        get { return GetProperty<string>("MetaChecksum"); }
        set { SetProperty<string>(value, "MetaChecksum"); }
    }

    [ParseFieldName("BookContent")]
    public ParseFile BookContent
    {
        get { return GetProperty<ParseFile>("BookContent"); }
        set { SetProperty<ParseFile>(value, "BookContent"); }
    }

    [ParseFieldName("BookChecksum")]
    public string BookChecksum
    {
        get { return GetProperty<string>("BookChecksum"); }
        set { SetProperty<string>(value, "BookChecksum"); }
    }

    [ParseFieldName("Status")]
    public string Status
    {
        get { return GetProperty<string>("Status"); }
        set { SetProperty<string>(value, "Status"); }
    }

    [ParseFieldName("BookIndex")]
    public int BookIndex
    {
        get { return GetProperty<int>("BookIndex"); }
        set { SetProperty<int>(value, "BookIndex"); }
    }

    [ParseFieldName("min_app_version")]
    public string min_app_version
    {
        get { return GetProperty<string>("min_app_version"); }
        set { SetProperty<string>(value, "min_app_version"); }
    }

    [ParseFieldName("PageIndex")]
    public int PageIndex
    {
        get { return GetProperty<int>("PageIndex"); }
        set { SetProperty<int>(value, "PageIndex"); }
    }

    public IEnumerator DownloadMetaContent(Action<StoryResources, WWW, string, string> action, Action<string, float> onProgress = null)
    {
        // each callback of the callers waiting on this download is called once
        metaDownloadCompleted -= action;
        metaDownloadCompleted += action;
        // download persistence of this class, one by one
        // checks if meta is already downloading, if it is then wait until it finishes.
        if (!downloadingMeta)
        {
            // Only the coroutine that sets the flag performs the download, and its onProgress is
            // the only progress callback reported.
            downloadingMeta = true;
            yield return DownloadResource(MetaContent.Url.AbsoluteUri, false, onProgress);
            downloadingMeta = false;
            // Clearing the callbacks after they have run means the next download starts with no
            // leftover listeners.
            metaDownloadCompleted = null;
        }
        else
        {
            // Waiting callers poll each frame. Their callback was already fired by the downloader,
            // so they only need to wait for the flag to drop.
            while (downloadingMeta)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        yield return null;
    }

    public IEnumerator DownloadBookContent(Action<StoryResources, WWW, string, string> action, Action<string, float> onProgress = null)
    {
        contentDownloadCompleted -= action;
        contentDownloadCompleted += action;
        bool startDownload = false;

        // thread safe locking
        lock(thisLock)
        {
            // The check and the set happen together inside the lock, so only one caller can claim
            // the download.
            if (!downloadingContent)
            {
                downloadingContent = true;
                startDownload = true;
            }
        }

        // download persistence of this class, one by one
        if (startDownload)
        {
            yield return DownloadResource(BookContent.Url.AbsoluteUri, true, onProgress);
            downloadingContent = false;
            contentDownloadCompleted = null;
        }
        else
        {
            while (downloadingContent)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        yield return null;
    }

    /// <summary>
    /// Fetches the URI, reporting progress against BookCode each frame. When done, it fires the
    /// content or meta callbacks depending on isContent.
    /// </summary>
    public IEnumerator DownloadResource(string uri, bool isContent, Action<string, float> onProgress = null)
    {
        WWW www = new WWW(uri);

        while (!www.isDone)
        {
            float progress = www.progress;
            if (onProgress != null)
                onProgress(BookCode, progress);

            yield return new WaitForEndOfFrame();
        }

        // By this point the request has already finished, so yielding it adds one more step before
        // the callbacks run.
        yield return www;

        // The error text is passed along with the request, and callers decide from it whether the
        // download succeeded.
        if (isContent)
            contentDownloadCompleted(this, www, BookCode, www.error);
        else 
            metaDownloadCompleted(this, www, BookCode, www.error);

        yield return null;
    }

    /// <summary>
    /// Reports only the content flag; there is no matching accessor for the metadata download.
    /// </summary>
    public bool IsDownloadingContent()
    {
        return downloadingContent;
    }
}
