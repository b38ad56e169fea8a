// Stands in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security) and for the
// generated AppleTangle class. No store key exists here: AppleTangle.Data() is empty, and both
// validators refuse every receipt with IAPSecurityException.
namespace UnityEngine.Purchasing.Security
{
	using System;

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
		public AppleValidator(byte[] appleRootCertificate) { }
		public AppleReceipt Validate(byte[] receiptData) => throw Receipts.Refused();
	}

	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }
		public IPurchaseReceipt[] Validate(string unityIAPReceipt) => throw Receipts.Refused();
	}

	static class Receipts
	{
		internal static IAPSecurityException Refused() { return new IAPSecurityException("No store key here: the receipt cannot be verified"); }
	}
}
