/*
 * Shares a book by asking BranchIOManager for a share link for the book code, passing the current
 * Parse username (empty when nobody is signed in) and a localized title and message. If the
 * callback reports an error, a localized native message about the internet connection is shown.
 * Otherwise the given texture is converted to a resized PNG and written under
 * persistentDataPath/temp, and a localized message naming the book is handed with the link to the
 * Android share helper.
 */
using System.IO;
using SmartLocalization;
using UnityEngine;

public class ShareBook : MonoBehaviour
{
    /// <summary>
    /// The format is localized before string.Format, so every translation must keep the {0}
    /// placeholder for the title.
    /// </summary>
    private static string sharemessageformat = "I just helped Chong Chong get back the words for the story {0}. Can you do it faster than me?";

    #region Public methods

    public static void Initialise_ShareBook(MBook mBook, Texture2D imageTexture)
    {
        string senderStringUsername = string.Empty;

        if (Parse.ParseUser.CurrentUser != null)
        {
            senderStringUsername = Parse.ParseUser.CurrentUser.Username;
        }

        string title = "ChongChong Eats Words".Localize();
        string message = "I had a lot of fun reading this book on this app".Localize();
        DebugExtension.Log("OnShareStoryButtonClick");
		BranchIOManager.instance.CreateBranchShareStoryLink(mBook.bookcode, senderStringUsername, title, message,
            delegate(string branchurl, string error){
            if (error != null)
            {
                DebugExtension.LogError("OnShareStoryButtonClick Error:" + error);
                new MobileNativeMessage("Error".Localize(),
                    "Oops! Cannot connect to the internet. Please check your internet connection and try again.".Localize(),
                    "OK".Localize());
            }
            else
            {
                DebugExtension.Log("OnShareStoryButtonClick url:" + branchurl);
                Share(branchurl, mBook, imageTexture);
            }
        });
    }

    #endregion Public methods

    #region private methods

    private static void Share(string branchurl, MBook mBook, Texture2D imageTexture)
    {
        byte[] imageBytes = ConvertTextureToBytes(imageTexture);
        // File.WriteAllBytes does not create folders, so the temp directory must already exist.
        string imagePath = Application.persistentDataPath + "/temp/" + mBook.bookcode + ".png";
        File.WriteAllBytes(imagePath, imageBytes);
        string shareMessage = GetShareMessage(mBook);
        Share(branchurl, imagePath, shareMessage);
    }

    /// <summary>
    /// Copies the texture through a temporary RenderTexture so its pixels can be read even when the
    /// source is not CPU-readable. ReadPixels reads from RenderTexture.active, which is reset to
    /// null and the temporary released before scaling. The caller's texture is left with point
    /// filtering.
    /// </summary>
    public static byte[] ConvertTextureToBytes(Texture2D texture2D)
    {
        texture2D.filterMode = FilterMode.Point;
        RenderTexture renderTexture = RenderTexture.GetTemporary(texture2D.width, texture2D.height);
        renderTexture.filterMode = FilterMode.Point;

        RenderTexture.active = renderTexture;
        Graphics.Blit(texture2D, renderTexture);

        Texture2D readableTextur2D = new Texture2D(texture2D.width, texture2D.height);
        readableTextur2D.ReadPixels(new Rect(0, 0, texture2D.width, texture2D.height), 0, 0);
        readableTextur2D.Apply();
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(renderTexture);

        Vector2 size = GetSizeWithAspect(texture2D.width, texture2D.height);

        TextureScale.Bilinear(readableTextur2D, (int)size.x, (int)size.y);
        byte[] bytes = readableTextur2D.EncodeToPNG();
        Destroy(readableTextur2D);

        return bytes;
    }

    /// <summary>
    /// Keeps the incoming height and sets width to height times the ratio
    /// StringUtil.FindAspectRatio derives from the fixed "768*1136" string; the incoming width does
    /// not affect the result.
    /// </summary>
    private static Vector2 GetSizeWithAspect(int preferedWidth, int preferedHeight)
    {
        float aspect = StringUtil.FindAspectRatio("768*1136");
        float newWidth = preferedWidth;
        float newHeight = preferedHeight;
        newWidth = newHeight * aspect;
        DebugExtension.Log("GetSizeWithAspect >> New Width :" + newWidth + ", New height :" + newHeight);
        return new Vector2(newWidth, newHeight);
    }

    private static string GetShareMessage(MBook mBook)
    {
        return string.Format(sharemessageformat.Localize(), mBook.GetTitle());
    }
    
    private static void Share(string branchurl, string imagePath, string shareMessage)
    {
        DebugExtension.Log("OnShareStoryButtonClick UNITY_ANDROID:");
        AndroidUtils.shareTextWithLink(shareMessage, branchurl);
    }

    #endregion private methods
}
