// Stand-in for the game's Java helper WechatPaymentUtils (WeChat Pay): no order is placed and nothing is
// sent; the purchase is answered unpaid, as a user who cancels, through UnitySendMessage to
// GameIAPHandler.WechatPaymentCallback ("0" is paid, "-2" cancelled). Only a test may set TestPaid.
using UnityEngine;

namespace AndroidPlugins
{
	public class WechatPaymentUtils
	{
		public const string Receiver = "GameIAPHandler", Callback = "WechatPaymentCallback", Paid = "0", Cancelled = "-2";

		/// <summary>Test hook: set only by tests; while true a purchase answers paid. Default false.</summary>
		public static bool TestPaid;

		public WechatPaymentUtils(Activity activity) { }

		public void PurchaseProduct(string jsonInfo, string webserverUrl)
		{
			string answer = TestPaid ? Paid : Cancelled;
			Debug.Log("[WeChatPay] order " + jsonInfo + " (server " + webserverUrl + ", not contacted) -> " + answer);
			UnityPlayer.UnitySendMessage(Receiver, Callback, answer);
		}
	}
}
