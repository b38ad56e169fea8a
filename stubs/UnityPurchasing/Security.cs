// Stands in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security) and for the
// generated AppleTangle class. No key exists here: AppleTangle.Data() is empty, and a validator
// given no tangle data refuses every receipt with IAPSecurityException. Given tangle bytes (a
// test's own), it accepts only a well-formed Apple receipt as the stand-in store writes them;
// nothing is signed, so there is nothing more to check.
namespace UnityEngine.Purchasing.Security
{
	using System;
	using System.Text;
	using Newtonsoft.Json.Linq;

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
	}

	public class AppleInAppPurchaseReceipt : IPurchaseReceipt
	{
		public string productID { get; internal set; }
		public DateTime purchaseDate { get; internal set; }
		// The stand-in store's receipts carry no expiry, so this stays DateTime.MinValue.
		public DateTime subscriptionExpirationDate { get; internal set; }
	}

	public class AppleReceipt
	{
		public AppleInAppPurchaseReceipt[] inAppPurchaseReceipts { get; internal set; }
	}

	public static class AppleTangle
	{
		public static byte[] Data() => new byte[0];
	}

	public class AppleValidator
	{
		readonly byte[] root;
		public AppleValidator(byte[] appleRootCertificate) { root = appleRootCertificate; }
		public AppleReceipt Validate(byte[] receiptData) =>
			new AppleReceipt { inAppPurchaseReceipts = new[] { Receipts.Parse(root, receiptData == null ? null : Encoding.UTF8.GetString(receiptData)) } };
	}

	public class CrossPlatformValidator
	{
		readonly byte[] appleRoot;
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { appleRoot = appleRootCert; }
		public IPurchaseReceipt[] Validate(string unityIAPReceipt) => new IPurchaseReceipt[] { Receipts.Parse(appleRoot, unityIAPReceipt) };
	}

	static class Receipts
	{
		internal static AppleInAppPurchaseReceipt Parse(byte[] root, string receipt)
		{
			if (root == null || root.Length == 0)
				throw new IAPSecurityException("No tangle data: the receipt cannot be verified");
			try {
				var o = JObject.Parse(receipt);
				if ((string)o["Store"] != AppleAppStore.Name || o["TransactionID"] == null)
					throw new IAPSecurityException("Not an Apple store receipt");
				return new AppleInAppPurchaseReceipt {
					productID = (string)o["ProductID"] ?? throw new IAPSecurityException("Receipt names no product"),
					purchaseDate = (DateTime)o["PurchaseDate"],
				};
			} catch (Exception e) when (!(e is IAPSecurityException)) {
				throw new IAPSecurityException("Unreadable receipt: " + e.Message);
			}
		}
	}
}
