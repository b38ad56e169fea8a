/*
 * Connects the game's purchase flow to Unity IAP for the Apple store. Init merges product details
 * fetched by GetProductDetailsFromParse over built-in store IDs, registers four subscription
 * products and starts UnityPurchasing, whose callbacks OnInitialized and OnInitializeFailed finish
 * setup. Purchases start in PurchaseProduct, which keeps the caller's callback in purchaseAction;
 * Unity IAP then calls ProcessPurchase or OnPurchaseFailed, and both report back through that same
 * callback. For a valid receipt, the in-app entry with the latest expiration sets the subscription
 * period, a grace period is added, and the dates are saved through the app state controller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

public class IOSIAPManager : IAPManager,IStoreListener
{
		/// <summary>
		/// Days added to the chosen expiration date, but only when the chosen entry spans more than
		/// this many whole days.
		/// </summary>
		public const int GRACE_PERIOD_IN_DAYS = 2;
		public const string SHARED_SECRET = "YOUR_APP_STORE_SHARED_SECRET";
		/// <summary>
		/// Both store fields are set together in OnInitialized. IsInitialized and GetProduct treat
		/// a null controller as not ready, so purchases and restores are refused until Unity IAP
		/// has called back.
		/// </summary>
		private IStoreController m_StoreController;
		private IExtensionProvider m_StoreExtensionProvider;

		/// <summary>
		/// Starts with an empty product map. Init reads it after GetProductDetailsFromParse calls
		/// back, and GetIAPDetails writes store data into its entries.
		/// </summary>
		public IOSIAPManager (MonoBehaviour mono)
		{
				this.mono = mono;
				this.productIAPMap = new Dictionary<string, IAPDetails> ();
		}

		/// <summary>
		/// k is stored before either path can finish, so it is already set when setup is done
		/// (OnInitComplete then runs at once with no error) and when setup finishes later from the
		/// Unity IAP callbacks.
		/// </summary>
		public override void Init (Action<string> k)
		{
				this.initAction = k;
				if (IsInitialized ()) {
						OnInitComplete (null);
						return;
				}
				// The error passed to this callback is not checked, so products are registered
				// either way. When the map has no entry for a key, the built-in store ID and the
				// Subscription type are used. For example, a map entry for autorenewable_sixmonth
				// with ProductType "subscription" replaces that product's store ID with its
				// StoreSpecificID and keeps Subscription through GetProductType.
				GetProductDetailsFromParse (delegate(string error) {
						var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
						string autoRenewableOneMonthID = "com.evdabex.chongchongeats.1month";
						ProductType autoRenewableOneMonthType = ProductType.Subscription;
						if (productIAPMap.ContainsKey ("autorenewable_onemonth")) {
								IAPDetails iapDetailPar = productIAPMap ["autorenewable_onemonth"];
								autoRenewableOneMonthID = iapDetailPar.StoreSpecificID;
								autoRenewableOneMonthType = GetProductType (iapDetailPar.ProductType);        
						}
						// The first argument is the game's own product ID, which GetProduct,
						// GetIAPDetails and the product map all key on. The store-specific ID is
						// tied to the Apple store only.
						builder.AddProduct ("autorenewable_onemonth", autoRenewableOneMonthType, new IDs {
								{ autoRenewableOneMonthID, AppleAppStore.Name },
						});

						string autoRenewableSixmonthID = "com.evdabex.chongchongeats.6months";
						ProductType autoRenewableSixmonthType = ProductType.Subscription;
						if (productIAPMap.ContainsKey ("autorenewable_sixmonth")) {
								IAPDetails iapDetailPar = productIAPMap ["autorenewable_sixmonth"];
								autoRenewableSixmonthID = iapDetailPar.StoreSpecificID;
								autoRenewableSixmonthType = GetProductType (iapDetailPar.ProductType);        
						}
						builder.AddProduct ("autorenewable_sixmonth", autoRenewableSixmonthType, new IDs {
								{ autoRenewableSixmonthID, AppleAppStore.Name },
						});

						string autoRenewableOneYearID = "com.evdabex.chongchongeats.1year";
						ProductType autoRenewableOneYearType = ProductType.Subscription;
						if (productIAPMap.ContainsKey ("autorenewable_oneyear")) {
								IAPDetails iapDetailPar = productIAPMap ["autorenewable_oneyear"];
								autoRenewableOneYearID = iapDetailPar.StoreSpecificID;
								autoRenewableOneYearType = GetProductType (iapDetailPar.ProductType);        
						}
						builder.AddProduct ("autorenewable_oneyear", autoRenewableOneYearType, new IDs {
								{ autoRenewableOneYearID, AppleAppStore.Name },
						});

						string autoRenewableOneWeekID = "com.evdabex.chongchongeats.1week";
						ProductType autoRenewableOneWeekType = ProductType.Subscription;
						if (productIAPMap.ContainsKey ("autorenewable_oneweek")) {
								IAPDetails iapDetailPar = productIAPMap ["autorenewable_oneweek"];
								autoRenewableOneWeekID = iapDetailPar.StoreSpecificID;
								autoRenewableOneWeekType = GetProductType (iapDetailPar.ProductType);        
						}
						builder.AddProduct ("autorenewable_oneweek", autoRenewableOneWeekType, new IDs {
								{ autoRenewableOneWeekID, AppleAppStore.Name }
						});
						// Initialization is asynchronous; Unity IAP answers with OnInitialized or
						// OnInitializeFailed on this object.
						UnityPurchasing.Initialize (this, builder);
				});
		}

		public override bool IsInitialized ()
		{
				return m_StoreController != null && m_StoreExtensionProvider != null;
		}

		//For making purchases
		public override void PurchaseProduct (string productID, Action<string, string, IAPDetails> k)
		{
				// GetProduct returns null before initialization or for an unknown ID. Either case,
				// like an unavailable product, goes to OnPurchaseFailed with reason Unknown
				// instead of to the store.
				Product product = GetProduct (productID);
				// The callback is set before the purchase starts because ProcessPurchase and
				// OnPurchaseFailed read it when the store answers.
				purchaseAction = k;
				if (product != null && product.availableToPurchase) {
						m_StoreController.InitiatePurchase (product, "avazpayload");
				} else {
						OnPurchaseFailed (product, PurchaseFailureReason.Unknown);
				}
		}

		public override void RestorePurchases (Action<bool> onComplete)
		{
				// Restores need the store extensions from OnInitialized, so before that the caller
				// gets false right away. Non-iPhone platforms also get false.
				if (!IsInitialized ()) {
						onComplete (false);
						return;
				}
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
						var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions> ();
						// The result only says whether the restore request finished. Restored
						// transactions themselves arrive through ProcessPurchase, which updates
						// subscription state and calls purchaseAction as for a new purchase.
						apple.RestoreTransactions ((result) => {
								onComplete (result);
								Debug.Log ("RestorePurchases continuing: " + result +
								". If no further messages, no purchases available to restore.");
						});
				} else {
						onComplete (false);
				}
		}

		public override IAPDetails GetIAPDetails (string productID)
		{
				Product product = GetProduct (productID);
				// Returns the product map entry updated with live store data, or null when no
				// product with this ID is loaded.
				if (product != null)
						return GetIAPDetails (product);
				return null;
		}

		public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
		{
				Debug.Log ("IAP OnInitialized");
				m_StoreController = controller;
				m_StoreExtensionProvider = extensions;

				// Controller and extensions are stored first so IsInitialized is already true when
				// OnInitComplete runs.
				OnInitComplete (null);
		}

		public void OnInitializeFailed (InitializationFailureReason error)
		{
				//Failure while initializing purchasing
				Debug.Log ("IAP OnInitializeFailed");
				// The failure reason reaches OnInitComplete as text and the store fields stay
				// null, so a later Init call starts setup again.
				OnInitComplete (error.ToString ());
		}

		// When a purchase completes successfully, process it
		public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
		{
				Debug.Log ("IAP OnPurchased");
				// An invalid receipt is reported as SignatureInvalid yet still returns Complete,
				// which tells Unity IAP the transaction is finished so it is not delivered again.
				if (!IsReceiptValid (e.purchasedProduct)) {
						OnPurchaseFailed (e.purchasedProduct, PurchaseFailureReason.SignatureInvalid);
						return PurchaseProcessingResult.Complete;
				}
				// The stored subscription period is updated before purchaseAction runs.
				UpdateSubscriptionState (e.purchasedProduct);	
				//When a successful purchase has happened
				if (this.purchaseAction != null) {
						// A product without a receipt passes an empty string. A null first
						// argument marks success, whereas OnPurchaseFailed passes its error text
						// in that slot.
						string receipt = string.Empty;
						if (e.purchasedProduct.hasReceipt) {
								receipt = e.purchasedProduct.receipt;
						}
						this.purchaseAction (null, receipt, GetIAPDetails (e.purchasedProduct));
				}
				// The intro manager's subscription status is refreshed only while a
				// MiniGameManager instance exists.
				if (MiniGameManager.instance != null) {
						GameSupportManagers.instance.introManager.UpdateSubscriptionStatus ("Library");
				}
				return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed (Product product, PurchaseFailureReason p)
		{

				//When a failed purchase has happened
				Debug.Log ("IAP OnPurchaseFailed");
				// The general purchase-failed message is the default for any reason not listed.
				// Only a declined payment, an unavailable product and a user cancellation get
				// their own messages.
				string errorString = "TEXT_POPUP_MSG_PURCHASE_FAILED".Localize ();;
				switch (p) {
				case PurchaseFailureReason.DuplicateTransaction:
						errorString = "TEXT_POPUP_MSG_PURCHASE_FAILED".Localize ();
						break;
				case PurchaseFailureReason.ExistingPurchasePending:
						errorString = "TEXT_POPUP_MSG_PURCHASE_FAILED".Localize ();
						break;
				case PurchaseFailureReason.PaymentDeclined:
						errorString = "TEXT_POPUP_MSG_PAYMENT_FAILED".Localize ();
						break;
				case PurchaseFailureReason.ProductUnavailable:
						errorString = "TEXT_POPUP_MSG_ITEM_UNAVAILABLE".Localize ();
						break;
				case PurchaseFailureReason.Unknown:
						errorString = "TEXT_POPUP_MSG_PURCHASE_FAILED".Localize ();
						break;
				case PurchaseFailureReason.PurchasingUnavailable:
						errorString = "TEXT_POPUP_MSG_PURCHASE_FAILED".Localize ();
						break;
				case PurchaseFailureReason.SignatureInvalid:
						errorString = "TEXT_POPUP_MSG_PURCHASE_FAILED".Localize ();
						break;
				case PurchaseFailureReason.UserCancelled:
						errorString = "TEXT_POPUP_MSG_PURCHASE_INCOMPLETE".Localize ();
						break;
				}
				if (this.purchaseAction != null) {
						// A non-null error string marks failure, and the receipt slot carries the
						// word "failure" instead of a receipt.
						this.purchaseAction (errorString, "failure", GetIAPDetails (product));
				}
		}

		private bool IsReceiptValid (Product product)
		{
				try {
						// The first argument is null, so validation relies on the Apple tangle
						// data and the app's bundle identifier. Validate throws on a bad or
						// mismatched receipt, and any exception here yields false.
						var validator = new CrossPlatformValidator (null, AppleTangle.Data (), Application.identifier);
						validator.Validate (product.receipt);
						return true;
				} catch (Exception ex) {
						DebugExtension.LogError ("Invalid product receipt :" + ex);
				}
				return false;
		}

		private AppleReceipt GetAppleReceipt (string receiptName)
		{
				AppleReceipt result = null;
				try {
						// Any exception, from bad Base64 or a failed validation, is logged and
						// null is returned, so the caller must check for null.
						byte[] data = System.Convert.FromBase64String (receiptName);
						var validator = new AppleValidator (AppleTangle.Data ());
						result = validator.Validate (data);
						return result;
				} catch (Exception ex) {
						DebugExtension.LogError ("Invalid app receipt :" + ex);
				}
				return result;
		}

		private bool UpdateSubscriptionFromLocalReceipt ()
		{
				// Takes the app receipt from the Apple configuration rather than from a purchased
				// product. Returns true only when that receipt parses and holds at least one
				// in-app entry.
				bool isReceiptFound = false;
				// allReceiptsStart is seeded with the stored end date and then holds the latest
				// expiration found. allReceiptsEnd is seeded with the stored start date and holds
				// the purchase date of that same entry. SetSubscriptionDateFromReceipt receives
				// the purchase date first.
				DateTime allReceiptsStart = GameInitManager.instance.stateManager.appStateController.GetSubscriptionEndDate ();
				DateTime allReceiptsEnd = GameInitManager.instance.stateManager.appStateController.GetSubscriptionStartDate ();
				var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
				IAppleConfiguration extension = builder.Configure<IAppleConfiguration> ();
				if (extension.appReceipt != null && !extension.appReceipt.Equals (string.Empty)) {
						AppleReceipt appleReceipt = GetAppleReceipt (extension.appReceipt);

						// The raw receipt is sent to the profile and saved even when parsing has
						// failed.
						FSEventManager.Instance.UpdateProfile (new Dictionary<string, object> () { { "appReceipt", extension.appReceipt } });
						FSUserUtility.SaveReceiptToParse (extension.appReceipt);
						if (appleReceipt != null) {
								DebugExtension.LogFlow ("UpdateSubscriptionFromLocalReceipt: receipt found length:" + appleReceipt.inAppPurchaseReceipts.Length);
								if (appleReceipt.inAppPurchaseReceipts.Length > 0) {
										foreach (var appleInApp in appleReceipt.inAppPurchaseReceipts) {
												DebugExtension.LogFlow ("UpdateSubscriptionFromLocalReceipt: this-start" + appleInApp.purchaseDate);
												DebugExtension.LogFlow ("UpdateSubscriptionFromLocalReceipt: this-end" + appleInApp.subscriptionExpirationDate);

												// An entry wins only if it expires later than the
												// best so far, starting from the stored end date.
												// The result is the latest-expiring entry, or the
												// first one on a tie; when none beats the stored
												// end, the seeded stored dates are what is measured
												// and saved.
												if (DateTime.Compare (appleInApp.subscriptionExpirationDate.ToUniversalTime (), allReceiptsStart) > 0) {
														allReceiptsEnd = appleInApp.purchaseDate.ToUniversalTime ();
														allReceiptsStart = appleInApp.subscriptionExpirationDate.ToUniversalTime (); 
												}

										}
										DebugExtension.LogFlow ("UpdateSubscriptionFromLocalReceipt: latest receipt start:" + allReceiptsEnd);
										DebugExtension.LogFlow ("UpdateSubscriptionFromLocalReceipt: latest receipt end:" + allReceiptsStart);
										// span.Days counts whole days and drops any part day.
										// Example: purchase on day 1 at noon and expiry on day 31
										// at noon give 30, which exceeds 2, so the expiry moves to
										// day 33; a span of exactly 2 days gets no grace.
										TimeSpan span = allReceiptsStart - allReceiptsEnd;
										int subscribedDays = span.Days;
										if (subscribedDays > GRACE_PERIOD_IN_DAYS) {
												allReceiptsStart = allReceiptsStart.AddDays (GRACE_PERIOD_IN_DAYS);
												DebugExtension.LogFlow ("UpdateSubscriptionFromLocalReceipt: Added grace period of " + GRACE_PERIOD_IN_DAYS + " to latest receipt. New end date:"
														+ allReceiptsStart);
										}
										GameInitManager.instance.stateManager.appStateController.SetSubscriptionDateFromReceipt (allReceiptsEnd, allReceiptsStart);
										isReceiptFound = true;
								}
						}
				}		
				return isReceiptFound;
		}

		public void ValidateAppReceiptIfExist ()
		{
		}

		/// <summary>
		/// Posts the receipt, with SHARED_SECRET as the password field, to the production verify
		/// endpoint and then, reusing the same form, to the sandbox endpoint. Both response bodies
		/// are only logged; nothing is parsed or stored.
		/// </summary>
		IEnumerator GetReceiptFromAppStore (string localReceipt)
		{
				Debug.Log ("GetReceiptFromAppStore Receipt: " + localReceipt);
				WWWForm form = new WWWForm ();
				form.AddField ("receipt-data", localReceipt);
				form.AddField ("password", SHARED_SECRET);
				form.AddField ("exclude-old-transactions", true.ToString ());
				UnityWebRequest www = UnityWebRequest.Post ("https://buy.itunes.apple.com/verifyReceipt", form);
				yield return www.Send ();

				Debug.Log ("GetReceiptFromAppStore1");
				Debug.Log ("DATA1:" + www.downloadHandler.text);

				www = UnityWebRequest.Post ("https://sandbox.itunes.apple.com/verifyReceipt", form);
				Debug.Log ("GetReceiptFromAppStore2");
				yield return www.Send ();

				Debug.Log ("DATA2:" + www.downloadHandler.text);
		}

		public ProductType GetProductType (string pType)
		{
				// Matching ignores case, and any unrecognised text falls back to Consumable. For
				// example, "Subscription" gives Subscription and "renewable" gives Consumable. A
				// null pType throws at ToLower.
				var pro = ProductType.Consumable;
				if (pType.ToLower ().Equals ("consumable"))
						pro = ProductType.Consumable;
				else if (pType.ToLower ().Equals ("nonconsumable"))
						pro = ProductType.NonConsumable;
				else if (pType.ToLower ().Equals ("subscription"))
						pro = ProductType.Subscription;
				return pro;
		}

		public Product GetProduct (string productID)
		{
				Product result = null;
				if (m_StoreController != null) {
			
						// A linear scan that matches the game's product ID in definition.id, not
						// the store-specific ID; returns null when nothing matches.
						foreach (var product in m_StoreController.products.all) {
								if (productID.Equals (product.definition.id)) {
										result = product;
										break;
								}
						}
				}
				return result;
		}

		public IAPDetails GetIAPDetails (Product product)
		{
				IAPDetails iapDetail = null;
				// The map entry itself is modified, so its ID, store ID and price stay updated for
				// later lookups. A product not in the map gets a fresh object that is not added to
				// the map.
				if (productIAPMap.ContainsKey (product.definition.id)) {
						iapDetail = productIAPMap [product.definition.id];
				} else {
						iapDetail = new IAPDetails ();
				}
				iapDetail.ID = product.definition.id;
				iapDetail.StoreSpecificID = product.definition.storeSpecificId;
				// The localized price and the ISO currency code are joined by a space; for
				// example, 4.99 and USD give "4.99 USD".
				iapDetail.Price = product.metadata.localizedPrice + " " + product.metadata.isoCurrencyCode;
				return iapDetail;
		}

		public void UpdateSubscriptionState (Product product)
		{
				UpdateStateForAutoRenewableProduct (product);
		}
	
		public void UpdateStateForAutoRenewableProduct (Product product)
		{
				try {
						// Sends and saves the raw receipt first, then validates it again to read
						// its entries. Any exception, including a failed validation, is logged and
						// leaves the stored dates unchanged.
						DebugExtension.LogFlow ("UpdateStateForAutoRenewableProduct.receipt:" + product.receipt);
						FSEventManager.Instance.UpdateProfile (new Dictionary<string, object> () { { "appReceipt", product.receipt } });
						FSUserUtility.SaveReceiptToParse (product.receipt);
						var validator = new CrossPlatformValidator (null, AppleTangle.Data (), Application.identifier);
						var receipts = validator.Validate (product.receipt);
						DateTime allReceiptsStart = GameInitManager.instance.stateManager.appStateController.GetSubscriptionEndDate ();
						DateTime allReceiptsEnd = GameInitManager.instance.stateManager.appStateController.GetSubscriptionStartDate ();
						foreach (var receipt in receipts) {
								DebugExtension.LogFlow ("UpdateStateForAutoRenewableProduct ID:" + receipt.productID);		
								DebugExtension.LogFlow ("UpdateStateForAutoRenewableProduct purchaseDate:" + receipt.purchaseDate);
								// Only Apple in-app entries carry an expiration date; other
								// entries are skipped. The same latest-expiration rule as for the
								// local receipt picks the winning entry.
								var appleReceipt = receipt as AppleInAppPurchaseReceipt;
								if (appleReceipt != null) {
										DebugExtension.LogFlow ("UpdateStateForAutoRenewableProduct .purchaseDate:" + appleReceipt.purchaseDate);
										DebugExtension.LogFlow ("UpdateStateForAutoRenewableProduct .subscriptionExpirationDate:" + appleReceipt.subscriptionExpirationDate);
										var endDate = appleReceipt.subscriptionExpirationDate.ToUniversalTime ();
										if (DateTime.Compare (endDate, allReceiptsStart) > 0) {
												allReceiptsEnd = appleReceipt.purchaseDate.ToUniversalTime ();
												allReceiptsStart = endDate; 
										}
								}
						}
						TimeSpan span = allReceiptsStart - allReceiptsEnd;
						int subscribedDays = span.Days;
						// The same whole-day grace rule applies: a seven-day entry gets two extra
						// days, a two-day entry none.
						if (subscribedDays > GRACE_PERIOD_IN_DAYS) {
								// Added grace days
								allReceiptsStart = allReceiptsStart.AddDays (GRACE_PERIOD_IN_DAYS);
						}
						GameInitManager.instance.stateManager.appStateController.SetSubscriptionDateFromReceipt (allReceiptsEnd, allReceiptsStart);
						var prodData = new Dictionary<string, object> ();
						// purchased_date records the winning entry's purchase date, or the stored
						// start date when no entry expired later than the stored end.
						prodData ["purchased"] = product.definition.id;
						prodData ["purchased_date"] = allReceiptsEnd.ToUniversalTime ().ToString ();
						FSEventManager.Instance.UpdateProfile (prodData);
				} catch (System.Exception ex) {
						DebugExtension.LogError ("Invalid product receipt :" + ex);
				}
		}
}
