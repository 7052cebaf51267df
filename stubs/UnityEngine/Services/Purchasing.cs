// Stand-in for Unity IAP (UnityEngine.Purchasing, .Security), not the real service: the store answers unpaid.
// It initialises with the configured products and no receipts (it knows no prices), every purchase ends in
// OnPurchaseFailed, and the receipt validator refuses every receipt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public static class GooglePlay { public const string Name = "GooglePlay"; }
	public static class AppleAppStore { public const string Name = "AppleAppStore"; }

	// Store-specific product id -> the stores that use it.
	public class IDs : IEnumerable
	{
		readonly Dictionary<string, string[]> ids = new Dictionary<string, string[]>();

		public void Add(string id, params string[] stores) { ids[id] = stores; }

		IEnumerator IEnumerable.GetEnumerator() { return ids.GetEnumerator(); }
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		static StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		/// <summary>
		/// The store-specific IDs are ignored, unlike Unity IAP, which keeps them to map each
		/// product to its id on each store.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; }
		public ProductType type { get; }

		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class ProductMetadata
	{
		public string localizedTitle { get; internal set; }
		public string localizedPriceString { get; internal set; } = string.Empty;
		public decimal localizedPrice { get; internal set; }
		public string isoCurrencyCode { get; internal set; } = string.Empty;
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		public string receipt { get; internal set; }
		public bool availableToPurchase { get; internal set; }
	}

	public class ProductCollection
	{
		public Product[] all { get; internal set; }

		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public static class UnityPurchasing
	{
		class Store : IStoreController, IExtensionProvider
		{
			internal IStoreListener listener;

			public ProductCollection products { get; internal set; }

			public void InitiatePurchase(Product product)
			{
				Runtime.Print("Store: purchase of " + product.definition.id + " not paid");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}

			// This Android store has no platform extensions.
			public T GetExtension<T>() where T : IStoreExtension { return default(T); }
		}

		/// <summary>
		/// `OnInitialized` runs synchronously, before `Initialize` returns, where Unity IAP answers
		/// later, after querying the store. Code that runs after this call therefore sees the store
		/// already initialised.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Product[] all = builder.products.Select(d => new Product { definition = d, metadata = new ProductMetadata { localizedTitle = d.id }, availableToPurchase = true }).ToArray();
			Store store = new Store { listener = listener, products = new ProductCollection { all = all } };
			listener.OnInitialized(store, store);
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
		string transactionID { get; }
	}

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public class CrossPlatformValidator
	{
		/// <summary>
		/// The keys and bundle id are ignored, where Unity parses them to check receipt signatures.
		/// </summary>
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		public IPurchaseReceipt[] Validate(string receipt)
		{
			throw new IAPSecurityException("receipt refused: this store issues no valid receipts");
		}
	}
}
