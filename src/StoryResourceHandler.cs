/*
 * Keeps the device's storybooks in step with StoryResources records on Parse. A saved index
 * (metaversions.json) maps each book code to its version and shelf position. Server records are
 * fetched on Initialize and then every TIME_INTERVAL minutes. A newer book is fetched as a meta
 * zip and then a content zip into the temp folder, checked by MD5, unzipped and copied into the
 * Books folder. Each step is written to a per-book progress JSON in the temp folder, so
 * ProcessDownloadedBooksIfAny can resume or clean up at the next start. Awake must run before
 * Initialize, and Parse and timer callbacks reach Unity only after Loom moves them to the main
 * thread.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Parse;
using Newtonsoft.Json;
using SceneLoom;

public class StoryResourceHandler : MonoBehaviour
{

    /// <summary>
    /// Set by the first instance in MakeSingleton; any later instance removes itself, so this keeps
    /// pointing at the first one.
    /// </summary>
    public static StoryResourceHandler instance;

    /// <summary>
    /// A downloaded meta whose contentversion compares lower than this is rejected in
    /// OnBookMetaFileDownload.
    /// </summary>
    public const string MIN_CONTENT_VERSION = "1.0";

    /// <summary>
    /// Converted in StartTimerToDownloadFiles: 60 minutes gives 60*60*1000 = 3,600,000 ms between
    /// server checks.
    /// </summary>
    public const int TIME_INTERVAL =60; // in minutes

    /// <summary>
    /// Keyed by book code. DeleteInvalidBooksIfAny treats any Books folder without a key here as
    /// stale, so an entry must exist before a book folder is kept.
    /// </summary>
    private Dictionary<string, MetaVersionsLocal> metaVersionDict;
    /// <summary>
    /// True only when the saved index file was read and deserialized to a non-null dictionary; the
    /// shipped fallback leaves it false.
    /// </summary>
    private bool metaVersionsRead;
   
    /// <summary>
    /// booksRootDir and tempRootDir end in "/", so book codes are appended directly, e.g.
    /// ".../Books/ab12".
    /// </summary>
    private string metaversionPath, booksRootDir, tempRootDir;

    /// <summary>
    /// System.Timers raises Elapsed on a pool thread, not Unity's main thread.
    /// </summary>
    System.Timers.Timer myTimer;

    /// <summary>
    /// Suffix of each progress file: book "ab12" uses tempRootDir + "ab12_downloadProgress.json".
    /// GetDownloadedBooksFromTempDir strips it back off.
    /// </summary>
    string downloadJson = "_downloadProgress.json";

    /// <summary>
    /// These three listeners each hold one handler; each setter replaces the previous one.
    /// </summary>
    Action<string, int> onBookDownloaded;
    Action<string, DownloadState, string> onDownloadStateChanged;
    Action<string, float> onDownloadingProgress;

	 /// <summary>
	 /// Server records by book code, filled by AddToAllResources, DownloadMetaResources and
	 /// DownloadBookContents; a record that is mid-download is reused instead of replaced.
	 /// </summary>
	 private Dictionary<string,StoryResources> allStoryResources = new Dictionary<string,StoryResources>();

    public BookselfSectionData sectionData;

    private void MakeSingleton()
    {
        if (instance == null)
        {
            instance = this;
            metaversionPath = Application.persistentDataPath + "/metaversions.json";
            booksRootDir = Application.persistentDataPath + "/Books/";
            tempRootDir = Application.persistentDataPath + "/temp/";

            metaVersionDict = new Dictionary<string, MetaVersionsLocal>();

            sectionData = new BookselfSectionData();

            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Destroy(this) removes only this component; the duplicate's GameObject stays.
            Destroy(this);
        }
    }

    private void Awake()
    {
        MakeSingleton();

    }

    /// <summary>
    /// The order matters. The index is loaded before the shelf data and the stale-folder sweep use
    /// it. Resumed books get their index entry in UpdateMetaversionDict before
    /// DeleteInvalidBooksIfAny runs, so they are not swept away. Bundled metas are copied to temp
    /// before the server query, so their meta download is skipped.
    /// </summary>
    public void Initialize()
    {
        InitMetaVersionsFromFile();

        InitBookselfSectionData(metaVersionDict);

        ProcessDownloadedBooksIfAny();

        DeleteInvalidBooksIfAny();

        CopyBookmetaFromBundleIfNeed_Android();

        StartBookMetaDownloader();

        StartTimerToDownloadFiles();
    }


    public List<string> GetAllBookCodes()
    {
        List<string> bookcodeList = metaVersionDict.Keys.ToList();
        // Two orderby clauses become two OrderBy calls, so BookIndex is the main key and PageIndex
        // only breaks ties. For example, (Page 2, Book 1), (Page 1, Book 1), (Page 1, Book 0) come
        // out as Book 0, then Book 1/Page 1, then Book 1/Page 2.
        List<string> olist = (from x in bookcodeList
                              let item = metaVersionDict[x]
                              orderby item.PageIndex
                              orderby item.BookIndex
                              select x).ToList<string>();

        return olist;
    }

    public List<string> GetAllBookCodesIfContentExist()
    {
        List<string> bookcodeList = metaVersionDict.Keys.ToList();
        List<string> olist = (from x in bookcodeList
                              let item = metaVersionDict[x]
                              orderby item.PageIndex
                              orderby item.BookIndex
                              select x).ToList<string>();

        // Same order as GetAllBookCodes, keeping only codes whose JSON and word-list files are
        // present in the Books folder.
        List<string> newlist = new List<string>();
        foreach (string code in olist)
        {
            if (HasBookContent(code)) {
                newlist.Add(code);
            }
        }

        return newlist;
    }

    public void InitMetaVersionsFromFile()
    {
        try
        {
            // Any read or parse error is swallowed here. The flag then stays false and the shipped
            // copy is used, and that copy is written back only on the next
            // SaveMetaVersionDictIntoFile.
            string content = FileUtils.ReadContent(metaversionPath, true);
            metaVersionDict = JsonConvert.DeserializeObject<Dictionary<string, MetaVersionsLocal>>(content);
            metaVersionsRead = metaVersionDict != null;
        }
        catch (Exception ex)
        {
        }
        // an unread file starts again from the shipped one, as a missing file does
        if (!metaVersionsRead)
            metaVersionDict = JsonConvert.DeserializeObject<Dictionary<string, MetaVersionsLocal>>(FileUtils.ReadContentFromStreamingAssets("metaversions.json"));
    }

    public void DeleteInvalidBooksIfAny()
    {
        // an unread metaversions file may have listed any of them: keep them all
        if (!metaVersionsRead)
            return;
        // Every Books subfolder not named by an index key is deleted, including "_old" backups
        // such as "ab12_old", since those names are never keys.
        DirectoryInfo dirInfo = new DirectoryInfo(booksRootDir);
        DirectoryInfo[] dirs = dirInfo.GetDirectories();

        foreach (var dir in dirs)
        {
            var bookcode = dir.Name;
            if (!metaVersionDict.ContainsKey(bookcode))
            {
                FileUtils.DeleteDirectory(dir.FullName, true);
            }
        }
    }

    public void DeleteBookPermanently(string bookcode)
    {
        //delete it local index metaversion dict 
        // Also delete it from mySection'
        FileUtils.DeleteDirectory(booksRootDir + bookcode, true);

        if (metaVersionDict.ContainsKey(bookcode))
        {
            MetaVersionsLocal item = metaVersionDict[bookcode];
            metaVersionDict.Remove(bookcode);
            sectionData.RemoveBookcode(item.PageIndex, bookcode);
            SaveMetaVersionDictIntoFile();

        }
        
    }

    public void StartTimerToDownloadFiles()
    {
        // AutoReset makes it fire every interval until stopped, not just once.
        myTimer = new System.Timers.Timer();
        myTimer.Elapsed += new System.Timers.ElapsedEventHandler(MyTimeEvent);
        myTimer.Interval = TIME_INTERVAL*60 * 1000; // minutes to milliseconds
        myTimer.AutoReset = true;
        myTimer.Start();
    }

    public void ResetTimer()
    {
        // Stop then Start restarts the countdown, so the next check is a full interval away.
        // Requires StartTimerToDownloadFiles to have run first, or myTimer is null.
        myTimer.Stop();
        myTimer.Start();
    }

    public void MyTimeEvent(System.Object source, System.Timers.ElapsedEventArgs eea)
    {
        // Parse queries and coroutines need Unity's main thread, so the work is queued rather than
        // run on the timer thread.
        Loom.QueueOnMainThread(() =>
        {
            StartBookMetaDownloader();
        });

    }


    public void StartBookMetaDownloader()
    {
        var query = new ParseQuery<StoryResources>();
        // At most 1000 records are fetched per query. The continuation runs off the main thread,
        // so its body is queued through Loom before StartCoroutine is used.
        query.Limit(1000)
          .FindAsync()
          .ContinueWith(t =>
          {
              Loom.QueueOnMainThread(() =>
              {
                  // On failure only a log is written; the next timer tick queries again.
                  if (t.IsCompleted && t.Exception == null)
                  {
                      IEnumerable<StoryResources> results = t.Result;
                      List<StoryResources> _rList = results.ToList<StoryResources>();

                      // Here we are filtering by appversion

                      List<StoryResources> _filteredList = (from x in _rList
                                                            where StringUtil.CompareVersion(UnityEngine.Application.version, x.min_app_version) >= 0
                                                            select x).ToList<StoryResources>();

                      List<StoryResources> rList = (from x in _filteredList
                                                    orderby x.PageIndex
                                                    orderby x.BookIndex
                                                    select x).ToList<StoryResources>();
					// Caching runs before the coroutine, so every book code in rList is already a
					// key when DownloadMetaResources checks allStoryResources.
					AddToAllResources(rList);
                      StartCoroutine(DownloadMetaResources(rList));

                  }
                  else
                  {
                      DebugExtension.LogError("StartBookMetaDownloader :" + t.Exception);
                  }
              });
          });

    }

	public void AddToAllResources(List<StoryResources> rList)
	{
		for (int i = 0; i < rList.Count; i++) {
			StoryResources tempSr = rList[i];
            // Only the first record seen for a book code is cached. An existing entry, possibly
            // mid-download, is kept, and only for a new code is the local PageIndex refreshed from
            // the server.
            if (!allStoryResources.ContainsKey (tempSr.BookCode)) {
                allStoryResources [tempSr.BookCode] = tempSr;

                if (metaVersionDict.ContainsKey(tempSr.BookCode))
                {
                    MetaVersionsLocal item = metaVersionDict[tempSr.BookCode];
                    item.PageIndex = tempSr.PageIndex;
                    metaVersionDict[tempSr.BookCode] = item;
                }
            }
		}
        // The index file is rewritten even when nothing changed or rList is empty.
        SaveMetaVersionDictIntoFile();
	}


    public IEnumerator DownloadMetaResources(List<StoryResources> rList)
    {
		for (int i = 0; i < rList.Count; i++)
        {
            StoryResources temp = rList[i];
			StoryResources sr;
			// A cached record still fetching content is reused so its progress is not interrupted;
			// otherwise the fresh server record replaces it.
			if (allStoryResources.ContainsKey (temp.BookCode) && allStoryResources [temp.BookCode].IsDownloadingContent ()) {
				sr = allStoryResources [temp.BookCode];
			} else {
				allStoryResources [temp.BookCode] = temp;
				sr = temp;
			}

            bool isActiveBook = false;
            // Status is lowercased, so "Active" matches "active". Any status not listed, as well
            // as "initial" or "debug" with debug mode off, leaves isActiveBook false and the book
            // is deleted locally.
            string bookStatus = sr.Status.ToLower();
            if (bookStatus.Equals("active"))
            {
                isActiveBook = true;
            }
            else if (bookStatus.Equals("initial") && Settings.instance.DebugModeEnabled)
            {
                isActiveBook = true;
            }
            else if (bookStatus.Equals("debug") && Settings.instance.DebugModeEnabled)
            {
                isActiveBook = true;
            }
            else if (bookStatus.Equals("delete"))
            {
                isActiveBook = false;
            }

            if (isActiveBook)
            {
                
                // An upgrade means the server meta version is newer, the book is not indexed, or
                // its content files are missing.
                if (HasUpgrade(sr.BookCode, sr.MetaVersion))
                {
                    // Checksums and index values go into the progress file before any download, so
                    // validation and a resume after restart can read them.
                    SetDownloadProgressValues(sr.BookCode, sr);

                    // A meta already in temp, copied from the bundle or left by an earlier run, is
                    // not downloaded again.
                    if (!IsTempMetaExist(sr.BookCode))
                    {
                        //Here set Download state
                        SetDownloadState(sr.BookCode, DownloadState.DOWNLOAD_STARTED);
                        yield return StartCoroutine(sr.DownloadMetaContent(OnBookMetaFileDownload));
                    }

                    // A failed meta step deletes the temp folder, so this check skips the content
                    // download for that book.
                    if (IsTempMetaExist(sr.BookCode) && !sr.IsDownloadingContent())
                    {
                        // Each yield waits for the download, so books are fetched one after
                        // another, not in parallel.
                        yield return StartCoroutine(sr.DownloadBookContent(OnBookContentsDownload, OnBookDownloading));

                        // This checks the Books folder, so a book whose older content is still
                        // installed also reports true.
                        if (HasBookContent(sr.BookCode) && (onBookDownloaded != null))
                        {
                            onBookDownloaded(sr.BookCode, sr.PageIndex);
						}
                    }
                }
            }
            else
            {
                DeleteBookPermanently(sr.BookCode);
            }
        }

        yield return null;
    }


    public void OnBookMetaFileDownload(StoryResources sr, WWW www, string bookCode, string error)
    {
        if (error != null)
        {
            DeleteBookFromTempDir(sr.BookCode);
            OnBookDownloadFailed(bookCode, error);
            return;
        }

        // Every path below except the error return ends by deleting this zip.
        string tempZipPath = tempRootDir + bookCode + "_meta.zip";

        SaveZipToPath(www, tempZipPath);
        SetDownloadState(sr.BookCode, DownloadState.META_DOWNLOADED);

        // The MD5 of the saved zip must equal the server MetaChecksum; any mismatch clears the
        // temp folder and reports a failure.
        if (FileUtils.checkMD5(tempZipPath).Equals(sr.MetaChecksum))
        {
            SetDownloadState(sr.BookCode, DownloadState.META_VALIDATED);
            string unzipDirPath = tempRootDir + bookCode;
            ZipUtil.Unzip(tempZipPath, unzipDirPath);
            string metaBundleSrcPath = unzipDirPath + "/" + bookCode + "_meta";
            string metaBundleDestPath = booksRootDir + bookCode + "/" + bookCode + "_meta";

            if (File.Exists(metaBundleSrcPath))
            {
                // here we need to unload assetbundle and notify to all under it.. if any. 

                ILoadAssets.Unload(metaBundleDestPath, true);

                SendMetaModifiedNotification(bookCode, true);

                // The new bundle is loaded only to read its "meta" text, then unloaded again, and
                // listeners are told they may reload.
                var metaBundle = ILoadAssets.LoadBundle<TextAsset>(metaBundleSrcPath + "/meta");
                MBookMetaData metaData = JsonConvert.DeserializeObject<MBookMetaData>(metaBundle.text);

                ILoadAssets.Unload(metaBundleSrcPath, true);

                SendMetaModifiedNotification(bookCode, false);                             

                // Here we can check whether meta version is compatible or not.
                if (StringUtil.CompareVersion(UnityEngine.Application.version, metaData.min_app_version) >= 0 &&
                    StringUtil.CompareVersion(metaData.contentversion, MIN_CONTENT_VERSION) >= 0)
                {
                    SetDownloadState(sr.BookCode, DownloadState.META_VERIFIED);
                }
                else
                {
                    DebugExtension.LogError("Book Not compatable:" + bookCode);
                    DeleteBookFromTempDir(sr.BookCode);
                    OnBookDownloadFailed(bookCode, StringExtensions.Localize("Oops! Cannot connect to the internet. Please check your internet connection and try again."));
                }

            }
            else
            {
                DeleteBookFromTempDir(sr.BookCode);
                OnBookDownloadFailed(bookCode, StringExtensions.Localize("Oops! Cannot connect to the internet. Please check your internet connection and try again."));
            }

        }
        else
        {
            DebugExtension.LogError("Checksum not matched:" + sr.BookCode);
            DeleteBookFromTempDir(sr.BookCode);
            OnBookDownloadFailed(bookCode, StringExtensions.Localize("Oops! Cannot connect to the internet. Please check your internet connection and try again."));
        }

        File.Delete(tempZipPath);
    }



    public void OnBookDownloading(string bookcode, float progress)
    {
        if (onDownloadingProgress != null)
        {
            onDownloadingProgress(bookcode, progress);
        }
    }


    public void OnBookDownloadFailed(string bookcode, string error)
    {
        if (onDownloadStateChanged != null)
        {
            // A failure reuses DOWNLOAD_STARTED with a non-null message; SetDownloadState sends
            // null, which is how a listener tells the two apart.
            onDownloadStateChanged(bookcode, DownloadState.DOWNLOAD_STARTED, error);
        }
    }

    public void SaveZipToPath(WWW www, string zipPath)
    {
        // File.Create truncates any existing file at zipPath. www is disposed afterwards, so
        // callers must not read it after this call.
        FileStream fs = File.Create(zipPath);
        byte[] data = www.bytes;
        fs.Write(data, 0, data.Length);
        fs.Flush();
        fs.Close();
        fs = null;
        www.Dispose();
        www = null;
    }

    public void OnBookContentsDownload(StoryResources sr, WWW www, string bookcode, string error)
    {
        if (error != null)
        {
            // A content error only clears the temp folder; no failure event is sent from here.
            DeleteBookFromTempDir(sr.BookCode);
        }
        else
        {
            // here if state is not fetched then only download state changed.
            DownloadState state = GetDownloadState(bookcode);
            // The guard relies on DownloadState declaration order; a book already at
            // CONTENT_DOWNLOADED or later is not saved or validated again.
            if (state < DownloadState.CONTENT_DOWNLOADED)
            {
                string tempZipBookPath = tempRootDir + sr.BookCode + ".zip";

                SaveZipToPath(www, tempZipBookPath);
                SetDownloadState(bookcode, DownloadState.CONTENT_DOWNLOADED);
                ValidateDownloadedBookContent(sr.BookCode);
            }                    
        }
    }

    public void OnBookVerified(string bookcode)
    {
        // The story in use is not replaced under it. Its files stay in temp, marked
        // CONTENT_TO_BE_UPDATED.
        if (GameInitManager.instance.stateManager.appStateController.IsCurrentStory(bookcode))
        {
            SetDownloadState(bookcode, DownloadState.CONTENT_TO_BE_UPDATED);
        }
        else
        {
            MoveDownloadBookToBooksDir(bookcode);
        }
    }

    public void ValidateDownloadedBookContent(string bookcode)
    {
        string zipPath = tempRootDir + bookcode + ".zip";
        DownloadProgress dp = GetDownloadProgress(bookcode);
        // Without a readable progress file nothing happens and the zip stays in temp.
        if (dp != null)
        {
            if (File.Exists(zipPath) && FileUtils.checkMD5(zipPath).Equals(dp.BookChecksum))
            {
                string unzipDirPath = tempRootDir + bookcode;
                // VALIDATED is recorded before unzipping and VERIFIED after, so a restart in
                // between shows how far the book got.
                SetDownloadState(bookcode, DownloadState.CONTENT_VALIDATED);
                ZipUtil.Unzip(zipPath, unzipDirPath);
                SetDownloadState(bookcode, DownloadState.CONTENT_VERIFIED);
                File.Delete(zipPath);
                OnBookVerified(bookcode);
            }
            else
            {
                DeleteBookFromTempDir(bookcode);
                File.Delete(zipPath);
                OnBookDownloadFailed(bookcode, StringExtensions.Localize("Oops! Cannot connect to the internet. Please check your internet connection and try again."));
                DebugExtension.LogError("Checksum not matched:" + bookcode);
            }
        }
    }

    public void MoveDownloadBookToBooksDir(string bookcode)
    {
        // Files are copied before the index entry is saved, and the backup and temp are removed
        // only after both steps. A crash after the copy leaves STORY_UPDATED, which startup only
        // cleans up.
        CopyDownloadedStoryToBooksDir(bookcode);
        UpdateMetaversionDict(bookcode);

        CleanupDownloadedBookData(bookcode);
    }

    public void CopyDownloadedStoryToBooksDir(string bookcode)
    {
        string booksBookPath = booksRootDir + bookcode;
        string tempBookPath = tempRootDir + bookcode;
        // An existing book is renamed to "_old" as a backup unless a backup already exists from an
        // earlier interrupted run. If the temp folder is missing, nothing is copied and no state
        // is set.
        if (Directory.Exists(booksBookPath) && !Directory.Exists(booksBookPath + "_old"))
        {
            Directory.Move(booksBookPath, booksBookPath + "_old");
        }

        if (Directory.Exists(tempBookPath))
        {
            FileUtils.CopyDirectory(tempBookPath, booksBookPath, true);
            SetDownloadState(bookcode, DownloadState.STORY_UPDATED);
        }
       

    }

    public bool HasUpgrade(string bookCode, int rMetaVersion)
    {
        bool isValidVersion = IsValidMetaVersion(bookCode, rMetaVersion);
        bool isContentExist = HasBookContent(bookCode);

		// Example: local 3 with server 4 gives true; local 4 with server 4 and content present
		// gives false; missing content gives true at any version.
		return isValidVersion || !isContentExist;
    }

    public bool IsValidMetaVersion(string bookCode, int rMetaVersion)
    {
        bool isValidVersion = false;
        if (metaVersionDict.ContainsKey(bookCode))
        {
            MetaVersionsLocal metaVersionTemp = metaVersionDict[bookCode];
            int lMetaVersion = metaVersionTemp.MetaVersion;
            // The comparison is strict: an equal or lower server version is not an upgrade. A book
            // with no index entry counts as newer.
            isValidVersion = rMetaVersion > lMetaVersion;
        }
        else
        {
            isValidVersion = true;
        }

        return isValidVersion;
    }

    public bool HasExistSameMetaLocally(string bookCode, int rMetaVersion)
    {
        // An unindexed book gives false.
        bool hasExisted = false;
        if (metaVersionDict.ContainsKey(bookCode))
        {
            MetaVersionsLocal metaVersionTemp = metaVersionDict[bookCode];
            int lMetaVersion = metaVersionTemp.MetaVersion;
            hasExisted = rMetaVersion == lMetaVersion;
        }

        return hasExisted;
    }

    public void UpdateMetaversionDict(string bookcode)
    {
        DownloadProgress dp = GetDownloadProgress(bookcode);
        if (dp != null)
        {
            // An existing entry keeps its original createdAt; only a new entry takes it from the
            // progress file.
            MetaVersionsLocal metaTemp;
            if (metaVersionDict.ContainsKey(bookcode))
            {
                metaTemp = metaVersionDict[bookcode];
            }
            else
            {
                metaTemp = new MetaVersionsLocal();
                metaTemp.createdAt = dp.createdAt;
            }

            metaTemp.MetaVersion = dp.MetaVersion;
            metaTemp.BookIndex = dp.BookIndex;
            metaTemp.PageIndex = dp.PageIndex;
            metaTemp.MinAppVersion = dp.MinAppVersion;
            metaVersionDict[bookcode] = metaTemp;

            //Here add it to dialog
            sectionData.AddBookcode(metaTemp.PageIndex, bookcode);

            SaveMetaVersionDictIntoFile();

        }
    }

    /// <summary>
    ///  This Function Indicates existence of book meta.
    /// This should not called while it is downloading on same time.
    /// </summary>
    /// <returns><c>true</c>, if book meta was existed, <c>false</c> otherwise.</returns>
    /// <param name="bookcode">Bookcode.</param>
    public bool HasBookMeta(string bookcode)
    {
        return File.Exists(booksRootDir + bookcode + "/" + bookcode + "_meta");
    }

    /// <summary>
    /// This Function Indicates existence of book content.
    /// This should not called while it is downloading on same time.
    /// </summary>
    /// <returns><c>true</c>, if book content was existed, <c>false</c> otherwise.</returns>
    /// <param name="bookcode">Bookcode.</param>
    public bool HasBookContent(string bookcode)
    {
        // Both the story JSON and the word list named by Settings.GetWordList must exist; either
        // one missing gives false.
        return File.Exists(booksRootDir + bookcode + "/" + bookcode + ".json") &&
            File.Exists(booksRootDir + bookcode + "/" + Settings.GetWordList());
    }

    public bool IsTempMetaExist(string bookcode)
    {
        return File.Exists(tempRootDir + bookcode + "/" + bookcode + "_meta");
    }

    public bool IsTempBookContentExist(string bookcode)
    {
        return File.Exists(tempRootDir + bookcode + "/" + bookcode + ".json") &&
            File.Exists(tempRootDir + bookcode + "/" + Settings.GetWordList());
    }

    // This listner only triggers after finishing download only
    public void SetOnDownloadCompleteListener(Action<string, int> action)
    {
        // Passing null clears the listener, since each call site checks for null first.
        onBookDownloaded = action;
    }

    //This listners triggers state changes in downloading process.
    public void SetOnDownloadStateChangeListener(Action<string, DownloadState, string> action)
    {
        onDownloadStateChanged = action;
    }

    //This listners triggers download progress for book.
    public void SetOnDownloadingProgressListener(Action<string, float> action)
    {
        onDownloadingProgress = action;
    }

    public void CleanupDownloadedBookData(string bookcode)
    {
        // The last step of a move: drop the backup, the temp copy and the progress file.
        FileUtils.DeleteDirectory(booksRootDir + bookcode + "_old", true);
        DeleteBookFromTempDir(bookcode);
    }

    public void DeleteBookFromTempDir(string bookcode)
    {
        FileUtils.DeleteDirectory(tempRootDir + bookcode, true);
        // Removing the progress file drops the book from GetDownloadedBooksFromTempDir, so startup
        // will not resume it.
        string downloadProgressFile = tempRootDir + bookcode + downloadJson;
        if (File.Exists(downloadProgressFile))
        {
            File.Delete(downloadProgressFile);
        }
    }

    public void SetDownloadState(string bookcode, DownloadState state)
    {
        // The progress file is created from the template if missing, then read, changed and
        // written back. The state is stored as the enum's name string.
        string jsonFilePath = CreateDownloadProgressFile(bookcode);
        try
        {
            string content = File.ReadAllText(jsonFilePath);
            DownloadProgress dp = JsonConvert.DeserializeObject<DownloadProgress>(content);
            dp.State = state.ToString();
            string progressContent = JsonConvert.SerializeObject(dp, Formatting.Indented);
            File.WriteAllText(jsonFilePath, progressContent);

            HiddenSettingsHandler.instance.SetCurrentDownloadingStoryState ("BookCode:" + bookcode +"\n" +progressContent);
            // Listeners hear of the state only after the file is written. Any exception along the
            // way is swallowed, and then no listener is called.
            if (onDownloadStateChanged != null)
            {
                onDownloadStateChanged(bookcode, state, null);
            }
        }
        catch (Exception ex)
        {

        }
    }

    public DownloadProgress GetDownloadProgress(string bookcode)
    {
        // Unlike the setters, this does not create the file; a missing or unreadable file gives
        // null.
        string jsonFilePath = tempRootDir + bookcode + downloadJson;

        try
        {
            string content = File.ReadAllText(jsonFilePath);
            DownloadProgress dp = JsonConvert.DeserializeObject<DownloadProgress>(content);
            return dp;
        }
        catch (Exception ex)
        {
            return null;
        }

    }

    public void SetDownloadProgressValues(string bookcode, StoryResources sr)
    {
        string jsonFilePath = CreateDownloadProgressFile(bookcode);

        try
        {
            string content = File.ReadAllText(jsonFilePath);
            DownloadProgress dp = JsonConvert.DeserializeObject<DownloadProgress>(content);
            dp.MetaVersion = sr.MetaVersion;
            dp.MetaChecksum = sr.MetaChecksum;
            dp.BookChecksum = sr.BookChecksum;
            // A null CreatedAt makes this cast throw; the catch then leaves the file unwritten.
            dp.createdAt = (DateTime)sr.CreatedAt;
            dp.BookIndex = sr.BookIndex;
            dp.PageIndex = sr.PageIndex;
            dp.MinAppVersion = sr.min_app_version;

            File.WriteAllText(jsonFilePath, JsonConvert.SerializeObject(dp, Formatting.Indented));
        }
        catch (Exception ex)
        {

        }
    }

    public string CreateDownloadProgressFile(string bookcode)
    {
        string jsonFilePath = tempRootDir + bookcode + downloadJson;

        if (!File.Exists(jsonFilePath))
        {
            // New books start from the downloadProgress.json template; the path is returned
            // whether or not a copy was needed.
            AndroidUtils.copyFSResource("downloadProgress.json", jsonFilePath);
        }

        return jsonFilePath;
    }

    public DownloadState GetDownloadState(string bookcode)
    {
        // Reading the state creates a progress file as a side effect. An unreadable file reports
        // DOWNLOAD_STARTED.
        string jsonFilePath = CreateDownloadProgressFile(bookcode);

        try
        {
            string content = File.ReadAllText(jsonFilePath);
            DownloadProgress dp = JsonConvert.DeserializeObject<DownloadProgress>(content);

            return EnumEx.GetValueFromDescription<DownloadState>(dp.State);
        }
        catch (Exception ex)
        {
            return DownloadState.DOWNLOAD_STARTED;
        }

    }


    public void SendMetaModifiedNotification(string bookcode, bool isUnloadAssetBundle)
    {
        try
        {
            // FindGameObjectsWithTag throws if the "meta" tag is not defined, which the catch
            // logs.
            GameObject[] gameObjects =  GameObject.FindGameObjectsWithTag("meta");

            foreach (GameObject go in gameObjects)
            {
                Dictionary<string, object> props = new Dictionary<string, object>();
                props["bookcode"] = bookcode;
                props["isunload"] = isUnloadAssetBundle;
                // BroadcastMessage reaches OnMetaBundleChanged on each tagged object and its
                // children, with the book code and whether the bundle is being unloaded.
                go.BroadcastMessage("OnMetaBundleChanged", props);
            }

        }
        catch(Exception ex)
        {
            Debug.Log(ex);
        }
       
    }

    public void CopyBookmetaFromBundleIfNeed()
    {
        string appBooksPath = Application.streamingAssetsPath + "/Books/";
        DirectoryInfo dirInfo = new DirectoryInfo(appBooksPath);
        DirectoryInfo[] dirs = dirInfo.GetDirectories();

        foreach (var dir in dirs)
        {
            var bookcode = dir.Name;
            // Only books without installed content are seeded. Just the meta file is copied to
            // temp and marked META_VERIFIED, so the server pass goes straight to content.
            if (!HasBookContent(bookcode))
            {
                string appBookPath = System.IO.Path.Combine(appBooksPath, bookcode);
                string tempBookPath = System.IO.Path.Combine(tempRootDir, bookcode);
                string metaBundleAppPath = System.IO.Path.Combine(appBookPath, bookcode + "_meta");
                string metaBundleTempPath = System.IO.Path.Combine(tempBookPath, bookcode + "_meta");

                if (!File.Exists(metaBundleTempPath))
                {
                    FileUtils.CopyFile(metaBundleAppPath, metaBundleTempPath, true);
                    SetDownloadState(bookcode, DownloadState.META_VERIFIED);
                }

            }
        }
    }

    public void ProcessDownloadedBooksIfAny()
    {
        List<string> bookcodeList = GetDownloadedBooksFromTempDir();
        foreach (string bookcode in bookcodeList)
        {
            ProcessDownloadedBook(bookcode);
        }
    }

    public void ProcessDownloadedBook(string bookcode)
    {
        DownloadProgress dp = GetDownloadProgress(bookcode);

        if (dp != null)
        {
            DownloadState status = EnumEx.GetValueFromDescription<DownloadState>(dp.State);

            // States before META_VALIDATED are discarded. States up to CONTENT_DOWNLOADED are left
            // for DownloadMetaResources, and the others continue where they stopped. An unreadable
            // progress file is left alone.
            if (status < DownloadState.META_VALIDATED)
            {
                // delete download cache
                DeleteBookFromTempDir(bookcode);

            }
            else if (status < DownloadState.CONTENT_DOWNLOADED)
            {
                //Download 
            }
            else if (status < DownloadState.CONTENT_VALIDATED)
            {
                // validate 
                SetDownloadState(bookcode, DownloadState.CONTENT_DOWNLOADED);
                ValidateDownloadedBookContent(bookcode);

            }
            else if (status <= DownloadState.CONTENT_VERIFIED)
            {
                //Move
                OnBookVerified(bookcode);
            }
            else if (status == DownloadState.STORY_UPDATED)
            {
                //cleanup
                CleanupDownloadedBookData(bookcode);
            }
            else
            {
                DeleteBookFromTempDir(bookcode);
            }
        }
    }

    // this list indicates for downloaded books only by filter download.json as suffix
    public List<string> GetDownloadedBooksFromTempDir()
    {
        List<string> bookcodeList = new List<string>();
        DirectoryInfo dirInfo = new DirectoryInfo(tempRootDir);
        var filesList = dirInfo.GetFiles();
        foreach (FileInfo fileInfo in filesList)
        {
            string name = fileInfo.Name;
            if (name.EndsWith(downloadJson))
            {
                // Example: "ab12_downloadProgress.json" gives "ab12".
                bookcodeList.Add(name.Replace(downloadJson, string.Empty));
            }

        }

        return bookcodeList;
    }

	public void DownloadBookContents(MBookMetaData meta)
	{
		DownloadState state = GetDownloadState(meta.bookcode);

		// The state read also creates a progress file. Books already at CONTENT_DOWNLOADED or
		// later are not fetched again.
		if (state < DownloadState.CONTENT_DOWNLOADED)
		{
			if (allStoryResources.ContainsKey(meta.bookcode))
			{
				StoryResources sr = allStoryResources[meta.bookcode];

				StartCoroutine(DownloadBook(sr));

			} else {

				var query = new ParseQuery<StoryResources>();
                // Only the first matching record is used. An empty result sends no failure event;
                // a query error does.
                query.WhereEqualTo("BookCode", meta.bookcode)
                     .FindAsync().ContinueWith(t =>
				       {
					       Loom.QueueOnMainThread(() =>
						       {
							       if (t.IsCompleted && t.Exception == null)
							       {
								       IEnumerable<StoryResources> results = t.Result;
								       foreach (StoryResources tempSr in results)
								       {

									       allStoryResources[tempSr.BookCode] = tempSr;
									       StartCoroutine(DownloadBook(tempSr));
									       break;
								       }
							       }
							       else
                                   {
                                       OnBookDownloadFailed(meta.bookcode, StringExtensions.Localize("Oops! Cannot connect to the internet. Please check your internet connection and try again."));
							       }

						       });

				       });

			}
		}
	}

    IEnumerator DownloadBook(StoryResources storyResource)
	{
        // The checksum must be in the progress file before OnBookContentsDownload validates the
        // zip.
        SetDownloadProgressValues(storyResource.BookCode, storyResource);
		yield return StartCoroutine(storyResource.DownloadBookContent(OnBookContentsDownload, OnBookDownloading));
		if (HasBookContent(storyResource.BookCode) && (onBookDownloaded != null))
		{
            onBookDownloaded(storyResource.BookCode, storyResource.PageIndex);
		}

	}

    public void CopyBookmetaFromBundleIfNeed_Android()
    {
        // Unlike CopyBookmetaFromBundleIfNeed, this copies the whole bundled book folder into
        // temp, not just the meta file.
        List<string> dirs = AndroidUtils.getAllDirs("Books");

        foreach (var bookcode in dirs)
        {
            if (!HasBookContent(bookcode))
            {
                string tempBookPath = System.IO.Path.Combine(tempRootDir, bookcode);
                string metaBundleTempPath = System.IO.Path.Combine(tempBookPath, bookcode + "_meta");

                if (!File.Exists(metaBundleTempPath))
                {
                    AndroidUtils.copyFSResource("Books/" + bookcode, tempBookPath);
                    SetDownloadState(bookcode, DownloadState.META_VERIFIED);
                }

            }
        }
    }
  
    public void AddSRDataToJson (string bookcode, StoryResources sr)
    {
        // Writes an index entry straight from a server record with no download. Unlike
        // UpdateMetaversionDict, it leaves the shelf data untouched.
        MetaVersionsLocal item;
        if (metaVersionDict.ContainsKey (bookcode)) {
            item = metaVersionDict [bookcode];
        } else {
            item = new MetaVersionsLocal ();
            item.createdAt = (DateTime)sr.CreatedAt;
        }

        item.MetaVersion = sr.MetaVersion;
        item.BookIndex = sr.BookIndex;
        item.PageIndex = sr.PageIndex;
        item.MinAppVersion = sr.min_app_version;
        metaVersionDict [bookcode] = item;

        SaveMetaVersionDictIntoFile ();

	}

    public void SaveMetaVersionDictIntoFile()
    {
        // The whole dictionary is rewritten on each save.
        string versionsContent = JsonConvert.SerializeObject(metaVersionDict, Formatting.Indented);
        FileUtils.WriteContent(versionsContent, metaversionPath, true);
    }

    public void InitBookselfSectionData (Dictionary <string, MetaVersionsLocal> metaDict)
    {
        // Each indexed book is placed on the shelf by its PageIndex; Initialize calls this once,
        // right after the index loads.
        foreach (var item in metaDict)
        {
            MetaVersionsLocal mylocal = item.Value;
            sectionData.AddBookcode(mylocal.PageIndex, item.Key);
        }
    }

    public BookselfSectionData GetBookselfSectionData()
    {
        // Returns the live object, so callers see later AddBookcode and RemoveBookcode changes.
        return sectionData;
    }
}
