/*
 * Sends purchase requests to an Android Java payment helper. The helper is created with the
 * current Unity activity on the first purchase and kept in a static field. Each purchase passes
 * the JSON string and webserverUrl to PurchaseProduct.
 */
using UnityEngine;

	public class WechatPaymentUtils 
	{
		public static string webserverUrl = "https://payments.example/WeChatPay/wechat_controller.php";
		public static AndroidJavaObject wechatPaymentUtils;

		public static void InitWechatPaymentUtils()
		{
			using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				var unityActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
				wechatPaymentUtils = new AndroidJavaObject("com.evdabex.chongchongeats.WechatPaymentUtils", unityActivity);
			}
		}

		public static void PurchaserProduct(string jsonInfo)
		{
			if(wechatPaymentUtils == null)
			{
				InitWechatPaymentUtils ();
			}
			wechatPaymentUtils.Call ("PurchaseProduct",  jsonInfo, webserverUrl);
		}
	}
