/*
 * Sets up a popup that shares a book on WeChat, either to a chat or to Moments, once Initialize
 * has been given the book and its cover texture. A button press checks that WeChat is installed,
 * writes a 128-pixel thumbnail to a temp PNG and asks BranchIOManager for a story link. Inside
 * that link's callback it fills the fields of the shared WeChatPluginScript and calls Share. The
 * popup closes itself right after the button press and does not wait for the link.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using static UnityEngine.Debug;
using SmartLocalization;
using Parse;
public class Popup_Share_OnWeChat : MonoBehaviour {
	//********************************************************************************//
	//*** Constant Strings *********************************************************//
	//********************************************************************************//
	static string sharemessageformat = "I just helped TalraNo get back the words for the story {0}. Can you do it faster than me?";
	//*** UI *********************************************************//
	[SerializeField] private UIButton button_WeChat;
	[SerializeField] private UIButton button_WeChatMoments;
	[SerializeField] private UIButton button_Close;

	//*** Share Stuff *********************************************************//
	[SerializeField] private WeChatPluginScript m_weChatShareObject = null;

	/// <summary>
	/// Must be called after the popup is created; the listeners capture mBook and imageTexture, so
	/// every button press shares this same book and image.
	/// </summary>
	public void Initialize(MBook mBook, Texture2D imageTexture) {
		
		Show_WeChatMomentsIfSupported ();

		button_WeChat.SetListener (delegate {
			OnButtonClick_ShareOnWeChat (mBook, imageTexture, false);
		});
		button_WeChatMoments.SetListener (delegate {
			OnButtonClick_ShareOnWeChat (mBook, imageTexture, true);
		});
		button_Close.SetListener (delegate {
			Close ();
		});
	}

	void Show_WeChatMomentsIfSupported(){
		// The Moments button is hidden when the plugin reports no Moments support; the m_isMoments
		// value set here is replaced by setupThumbAndMoments when a share actually runs.
		if (m_weChatShareObject.m_isMomentsSupported == false) {
			m_weChatShareObject.m_isMoments = false;
			button_WeChatMoments.Hide ();
		} else {
			m_weChatShareObject.m_isMoments = true;
			button_WeChatMoments.Show (1f);
		}
	}
		
	//============================================================
	// Share on WeChat
	//============================================================
	void OnButtonClick_ShareOnWeChat(MBook mBook, Texture2D imageTexture, bool isMoments) {
		//Share Link
		string invite = string.Empty;
		string mode = "live";
		// In test mode the text becomes InviteLink + "?ID=&mode=test", since invite stays empty.
		if (BranchData.Instance.testMode) {
			mode = "test";
		}
		string ShareLinkText = RemoteSettingsHelper.instance.InviteLink + "?ID=" + invite + "&mode=" + mode;
		//Share
		if (m_weChatShareObject.m_isWeChatInstalled){
			Initialise_ShareBook(mBook, imageTexture, isMoments);
		}else{
			new MobileNativeMessage("Error".Localize (), "Please Install WeChat to use this feature".Localize (), "OK".Localize ());
		}
		// Close runs whether or not WeChat is installed, and it does not wait for the Branch
		// callback started in Initialise_ShareBook.
		Close ();

		//Track that they have tapped share
		FSEventManager.Instance.SendEvent("Share Option Selected", new Dictionary<string, object>() { { "isMoments", isMoments }, {"source","Redpacket"} });
	}

	//********************************************************************************//
	//*** SHARE STORY ******************************************************************//
	void Initialise_ShareBook(MBook mBook, Texture2D imageTexture, bool isMoments){
		string uid = string.Empty;
		// uid stays empty when no Parse user is logged in, and is passed to the Branch link as is.
		if(ParseUser.CurrentUser != null){
			uid = ParseUser.CurrentUser.Username;
		}
		string title = "TalraNo Eats Words".Localize ();
		string desc = "I had a lot of fun reading this book on this app".Localize ();

		Texture2D tex = ResizeImage (mBook, imageTexture);
		byte[] imgByte = ShareBook.ConvertTextureToBytes (tex);
		// There is one file per book code under persistentDataPath/temp, so sharing the same book
		// again overwrites it; File.WriteAllBytes throws if the temp folder does not exist, and it
		// is not created here.
		string imagePath = Application.persistentDataPath + "/temp/" + mBook.bookcode + ".png";
		File.WriteAllBytes(imagePath, imgByte);

		string shareMessage = GetShareMessage (mBook);

		DebugExtension.Log ("OnShareStoryButtonClick");
		// The WeChat share only happens inside this callback, once a link URL comes back; on error
		// the user sees a connection message and nothing is shared.
		BranchIOManager.instance.CreateBranchShareStoryLink(mBook.bookcode, uid, title, desc, delegate(string branchurl, string error) {
			if(error != null) {
				// An error occurred
				DebugExtension.LogError ("OnShareStoryButtonClick Error:" + error);
				new MobileNativeMessage("Error".Localize (), "Oops! Cannot connect to the internet. Please check your internet connection and try again.".Localize (), "OK".Localize ());

			} else {
				DebugExtension.Log ("OnShareStoryButtonClick url:" + branchurl);
				//ShareStoryLink
				ShareLink (title, shareMessage, branchurl, imagePath, isMoments);
			}
		});
	}

	private Texture2D ResizeImage(MBook mBook, Texture2D imageTexture){
		float w = imageTexture.width;
		float h = imageTexture.height;
		float ratio = StringUtil.FindAspectRatio (mBook.aspect_ratio);
		// A landscape image gets width 128 and height 128 times the book's ratio, so a 400x300
		// texture with ratio 0.75 becomes 128x96; portrait or square images get height 128 and
		// width 128 times the ratio.
		if (w > h) {
			w = 128;
			h = w * ratio;
		} else {
			h = 128;
			w = h * ratio;
		}
		UnityEngine.Debug.Log ("Resizing Image > w:" + w + ", h:" + h);
		// Casting to int truncates, so 128 * 0.7 = 89.6 becomes 89.
		return ImageManipulator.Resize (imageTexture, (int)w, (int)h);
	}

	private string GetShareMessage(MBook mBook){
		// The English format string is localized first, so each translation needs its own {0} for
		// the book title.
		return string.Format (sharemessageformat.Localize(), mBook.GetTitle());
	}

	//********************************************************************************//
	// シェアリンク
	//********************************************************************************//
	private void ShareLink(string title, string desc, string link, string imagePath, bool isMoments = false) {
		// The thumbnail path, title, description and Moments flag are put on the plugin before the
		// link type, the URL and the Share call.
		setupThumbAndMoments (title, desc, imagePath, isMoments);
		m_weChatShareObject.m_shareType = WeChatPluginScript.ShareType.SHARETYPE_LINK;
		m_weChatShareObject.m_contentString = link;
		m_weChatShareObject.Share();
	}
		
	//********************************************************************************//
	//微信タイムライン
	private void setupThumbAndMoments(string title, string desc, string imagePath, bool isMoments = false) {
		Log ("++++++++++++++++++++ SHARE ON WE CHAT ++++++++++++++++++++\nPersistant Datapath :" + Application.persistentDataPath + "\n, Title :" + title + "\n, desc :" + desc + "\n, imagePath :" + imagePath);
		m_weChatShareObject.m_isMoments = isMoments;
		m_weChatShareObject.m_thumbType = WeChatPluginScript.imageUploadType.TYPE_PATH;
		m_weChatShareObject.m_thumbString = imagePath;
		m_weChatShareObject.m_title = title;
		m_weChatShareObject.m_desc = desc;
	}
		
	//********************************************************************************//
	//画面を閉じる.*********************************************************//
	//********************************************************************************//
	private void Close(){
		ResourceLoader.instance.DestroyPopup (this.gameObject);
	}
}
