// Stand-in for the WeChat share plugin (WeChatPluginScript; its settings and Android bridge in namespace
// YYM): WeChat counts as installed so the code reaches the share; a share is logged with its kind, title,
// text, link and thumbnail. Nothing is sent.
using UnityEngine;

namespace YYM
{
	public static class WeChatPluginSettings
	{
		public static string AppID = "wxplayer";
	}

	public static class WeChatPluginAndroid
	{
		public static void Init(string appId) { Debug.Log("[WeChat] init " + appId); }
		public static bool IsWeChatInstalled() { return true; }
	}
}

public class WeChatPluginScript : MonoBehaviour
{
	public enum ShareType { SHARETYPE_LINK }
	public enum imageUploadType { TYPE_PATH, TYPE_TEXTURE }

	public ShareType m_shareType;
	public imageUploadType m_thumbType;
	public bool m_isMoments;
	public string m_title, m_desc, m_contentString, m_thumbString;
	public Texture2D m_thumbImage;

	public bool m_isWeChatInstalled { get { return YYM.WeChatPluginAndroid.IsWeChatInstalled(); } }
	public bool m_isMomentsSupported { get { return m_isWeChatInstalled; } }

	public void Share()
	{
		string thumb = m_thumbType == imageUploadType.TYPE_PATH ? m_thumbString : m_thumbImage == null ? "none" : "texture " + m_thumbImage.width + "x" + m_thumbImage.height;
		Debug.Log("[WeChat] share " + m_shareType + " to " + (m_isMoments ? "Moments" : "Session") + ": title=" + m_title + " desc=" + m_desc + " link=" + m_contentString + " thumb=" + thumb);
	}
}
