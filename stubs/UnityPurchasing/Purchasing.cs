// Stands in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Extension): an in-memory
// Apple App Store selling the products the ConfigurationBuilder was given. It answers UNPAID: every
// purchase fails with PaymentDeclined and a restore finds nothing, unless a test sets
// StandardPurchasingModule.TestPaid. It has no price list: prices stay 0 with no currency code.
namespace UnityEngine.Purchasing.Extension
{
	public interface IStoreExtension { }
	public interface IStoreConfiguration { }
}

namespace UnityEngine.Purchasing
{
	// Usings inside the namespace, so no engine type can shadow them.
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using UnityEngine.Purchasing.Extension;

	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { NoProductsAvailable }
	public enum PurchaseProcessingResult { Complete }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product, string payload);
	}

	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
	public interface IAppleConfiguration : IStoreConfiguration { string appReceipt { get; } }

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }

	// A product's store-specific IDs, written as { storeSpecificId, storeName } pairs.
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> idByStore = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (var s in stores) idByStore[s] = id; }
		internal string For(string store) => idByStore.TryGetValue(store, out var id) ? id : null;
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => idByStore.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class ProductDefinition
	{
		internal ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id; this.storeSpecificId = storeSpecificId; this.type = type;
		}
		public string id { get; }
		public string storeSpecificId { get; }
		internal readonly ProductType type;
	}

	public class ProductMetadata
	{
		public decimal localizedPrice { get; }
		public string isoCurrencyCode { get; } = "";
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; }
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase => true; // every product of the catalogue is on sale
		public string receipt { get; internal set; }
		public bool hasReceipt => receipt != null;
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] all) { this.all = all; }
		public Product[] all { get; }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
		public Product purchasedProduct { get; }
	}

	public class StandardPurchasingModule
	{
		// TEST HOOK: whether the account has paid for a product. Null (the default) means unpaid.
		// Only tests set it; no game code or setting does.
		public static Func<Product, bool> TestPaid;
		internal static bool Paid(Product p) => TestPaid != null && TestPaid(p);

		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		StandardPurchasingModule() { }
		public static StandardPurchasingModule Instance() => instance;
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		ConfigurationBuilder() { }
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs = null)
		{
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, storeIDs?.For(AppleAppStore.Name) ?? id, type));
			return this;
		}

		public T Configure<T>() where T : IStoreConfiguration => new AppleConfiguration() is T t ? t : default;

		// This machine holds no app receipt.
		class AppleConfiguration : IAppleConfiguration { public string appReceipt => ""; }
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Everything runs at once: OnInitialized or OnInitializeFailed is called before Initialize
		/// returns. Unity IAP answers later, once the store replies.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0) {
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			var store = new AppleStore(listener, builder.products.Select(d => new Product(d)).ToArray());
			listener.OnInitialized(store, store);
		}
	}

	class AppleStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		readonly IStoreListener listener;
		internal AppleStore(IStoreListener listener, Product[] all) { this.listener = listener; products = new ProductCollection(all); }
		public ProductCollection products { get; }

		/// <summary>
		/// The listener is called before this method returns, and payload is ignored. In Unity IAP
		/// the purchase result arrives later.
		/// </summary>
		public void InitiatePurchase(Product product, string payload)
		{
			if (product == null || Array.IndexOf(products.all, product) < 0)
				listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
			else if (!StandardPurchasingModule.Paid(product))
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			else
				Deliver(product);
		}

		public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;

		// Re-delivers each paid non-consumable or subscription; answers whether there was any.
		public void RestoreTransactions(Action<bool> callback)
		{
			var owned = products.all.Where(p => p.definition.type != ProductType.Consumable && StandardPurchasingModule.Paid(p)).ToList();
			owned.ForEach(Deliver);
			callback(owned.Count > 0);
		}

		void Deliver(Product p)
		{
			// The receipt has Store and TransactionID like Unity IAP's receipt JSON. Where Unity
			// puts the store's Payload, this writes the store-specific product ID and the UTC time
			// of purchase instead.
			p.receipt = new JObject {
				["Store"] = AppleAppStore.Name,
				["TransactionID"] = Guid.NewGuid().ToString("N"),
				["ProductID"] = p.definition.storeSpecificId,
				["PurchaseDate"] = DateTime.UtcNow.ToString("o"),
			}.ToString(Formatting.None);
			listener.ProcessPurchase(new PurchaseEventArgs(p));
		}
	}
}
