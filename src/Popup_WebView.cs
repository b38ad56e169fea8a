using UnityEngine;
using UnityEngine.UI;
using System;

public class Popup_WebView : MonoBehaviour {
	[SerializeField] private RectTransform rectTrans;
	[SerializeField] private Padding padding;
	[SerializeField] private UniWebView webView;
	[SerializeField] private string openUrl;
	
	[SerializeField] private UnityEngine.UI.Button button_Close;
	
	void Start(){
		button_Close.onClick.AddListener (OnButtonClick_Close);
	}

	public void SetUI(string url, Padding _padding){
		padding = _padding;
		SetUI (url);
	}

	public void SetUI(string url) {
			// device check
		#if UNITY_IPHONE
		if (SystemInfo.deviceModel.Contains ("iPad")) {
			//iPad
			// Padding resets due to change of aspect ratio IAP page
			padding.left = 20;
			padding.right = 25;
			padding.top = 20;
			padding.bottom = 20;
		}
		#endif

		//When using RectTransform, offsetMax & offsetMin is important.
		//stretch / stretch settings are overwritten when we call SetPadding()

		int padding_top = Mathf.Abs(Mathf.RoundToInt(rectTrans.offsetMax.y - padding.top));
		int padding_right = Mathf.Abs(Mathf.RoundToInt(rectTrans.offsetMax.x - padding.right));
		int padding_bottom = Mathf.Abs(Mathf.RoundToInt(rectTrans.offsetMin.y + padding.bottom));
		int padding_left = Mathf.Abs(Mathf.RoundToInt(rectTrans.offsetMin.x + padding.left));

		webView.insets = new UniWebViewEdgeInsets (padding_top, padding_left, padding_bottom, padding_right);//U,L,D,R
		this.openUrl = url;
		webView.url = openUrl;
		webView.Load();
	}

	private void OnButtonClick_Close(){
		ResourceLoader.instance.DestroyPopup (this.gameObject);
	}
}
