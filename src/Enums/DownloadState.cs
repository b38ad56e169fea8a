/*
 * A book download's progress, saved by name in its download.json. The order is the order of the
 * steps, which StoryResourceHandler compares with < (e.g. "not yet CONTENT_DOWNLOADED").
 * CONTENT_TO_BE_UPDATED (verified content held back while the book is the current story) stands
 * before CONTENT_VERIFIED: on the next start ProcessDownloadedBook sends the states from
 * CONTENT_VALIDATED up to CONTENT_VERIFIED to OnBookVerified, which moves the book in once it is no
 * longer the current story, and clears STORY_UPDATED's leftovers.
 */
public enum DownloadState
{
    DOWNLOAD_STARTED,
    META_DOWNLOADED,
    META_VALIDATED,
    META_VERIFIED,
    CONTENT_DOWNLOADED,
    CONTENT_VALIDATED,
    CONTENT_TO_BE_UPDATED,
    CONTENT_VERIFIED,
    STORY_UPDATED,
}

/// <summary>An app-asset download's progress, saved by name in its progress file.</summary>
public enum AADownloadState
{
    DOWNLOAD_STARTED,
    CONTENT_DOWNLOADED,
    CONTENT_VERIFIED,
    CONTENT_TO_BE_UPDATED,
    CONTENT_UPDATED,
}
