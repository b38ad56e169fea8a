using System.Collections;
using System.Collections.Generic;
using Parse;
using UnityEngine;
using UnityEngine.UI;

public class Popup_RedPacket : MonoBehaviour
{
	[SerializeField]
	private UIButton button_WeChat;
	[SerializeField]
	private UIButton button_WeChatMoments;
	[SerializeField]
	private UIButton button_Close;
	[SerializeField]
	private Animator myAnimator;

	[SerializeField]
	private WeChatPluginScript m_weChatShareObject;

	private bool hasTriggeredClose = false;

	private void Start()
	{
		button_WeChat.SetListener(() => { OnButtonClick_ShareOnWeChat(false); });
		button_WeChatMoments.SetListener(() => { OnButtonClick_ShareOnWeChat(true); });
		Show_WeChatMomentsIfSupported();
		button_Close.SetListener(() => { Close(); });
	}

	string CreateRedPack()
	{
		var redpacketvip = new RedPackVIP();
		if (ParseUser.CurrentUser != null)
		{
			redpacketvip.UserName = ParseUser.CurrentUser.Username;
		}
		else
		{
			redpacketvip.UserName = "None";
		}

		redpacketvip.VIPKey = redpacketvip.UserName + "-" + System.DateTime.Now.ToString();
		redpacketvip.NoOfTokens = RemoteSettingsHelper.instance.NumberOfInviteTokens;
		redpacketvip.NoOfTokensRedeemed = 0;

		redpacketvip.SaveAsync();

		return redpacketvip.VIPKey;
	}

	// Hide the "Share on Moments" option if its not supported on 
	// the user's installation of WeChat
	void Show_WeChatMomentsIfSupported ()
	{
		if (!m_weChatShareObject.m_isMomentsSupported)
		{
			m_weChatShareObject.m_isMoments = false;

			//  Hide the "Moments" button.
			button_WeChatMoments.gameObject.SetActive(false);
		}
		else 
		{
			m_weChatShareObject.m_isMoments = true;

			//  Show the "Moments" button.
			button_WeChatMoments.gameObject.SetActive(true);
		}
	}

	public void OnButtonClick_ShareOnWeChat(bool isMoments)
	{
		string RedPackValue = CreateRedPack();

		string modeValue = "live";

		if (BranchData.Instance.testMode)
		{
			modeValue = "test";
		}

		string shareLink = RemoteSettingsHelper.instance.InviteLink + "?ID=" + RedPackValue.MyEscapeURL() + "&mode=" + modeValue;
			
		if (m_weChatShareObject.m_isWeChatInstalled)
		{
			ShareLink(RemoteSettingsHelper.instance.RedPacketTitle, RemoteSettingsHelper.instance.RedPacketText, shareLink, isMoments);
		}
		else
		{
			new MobileNativeMessage(StringExtensions.Localize("Error"), StringExtensions.Localize("Please Install WeChat to use this feature"), StringExtensions.Localize("OK"));
		}

		Close();

		// Send event.
		FSEventManager.Instance.SendEvent("Share Option Selected", new Dictionary<string, object>
		{
			{ "isMoments", isMoments },
			{ "source", "Redpacket"}
		});
	}

	private void setupThumbAndMoments (string title, string desc, bool isMoments = false)
	{
		// Should the image be shared in the WeChat moments?
		m_weChatShareObject.m_isMoments = isMoments;

		// Set the image type to TYPE_TEXTURE.
		m_weChatShareObject.m_thumbType = WeChatPluginScript.imageUploadType.TYPE_TEXTURE;


		string bundleName = GameInitManager.instance.stateManager.appStateController.GetAppAssetsBundleName(GameState.Internal.AppAssetFeature.Redpacket.ToString());

		if (bundleName != null)
		{
			// Path to the bundle file.
			string lBundleFilePath = Application.persistentDataPath + "/appassets/" + bundleName + "/AppWeChatIcon";

			// Load the image from the bundle.
			m_weChatShareObject.m_thumbImage = ILoadAssets.LoadBundle<Texture2D>(lBundleFilePath);
		}

		// Set the values of the Title and Description.
		m_weChatShareObject.m_title = title;
		m_weChatShareObject.m_desc = desc;

	}

	public void ShareLink (string title, string desc, string content, bool isMoments = false)
	{
		setupThumbAndMoments(title, desc, isMoments);

		// Set what itype the user would like to share - a link.
		m_weChatShareObject.m_shareType = WeChatPluginScript.ShareType.SHARETYPE_LINK;

		// Set the URL.
		m_weChatShareObject.m_contentString = content;
			
		// Share.
		m_weChatShareObject.Share();
	}



	//--------------------------------------------------------------------------------------------------------
	// Coroutines.
	//--------------------------------------------------------------------------------------------------------

	/// <summary>
	/// Starts the coroutine which closes the popup.
	/// </summary>
	public void Close()
	{
		if (!hasTriggeredClose)
		{
			hasTriggeredClose = true;
			StartCoroutine(Close_Async());
		}
	}

	private IEnumerator Close_Async()
	{
		myAnimator.SetTrigger("Hide");

		float waitTime = AnimatorUtils.GetAnimationClipLength(myAnimator, "Hide");

		yield return new WaitForSeconds(waitTime + 0.5f);

		ResourceLoader.instance.DestroyPopup(this.gameObject);
	}
}
