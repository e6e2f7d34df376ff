// Stand-in for Unity IAP (UnityEngine.Purchasing): billing that always answers unpaid unless a test lets it pay. Not the real package.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController _controller, IExtensionProvider _extensions);
		void OnInitializeFailed(InitializationFailureReason _error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _args);
		void OnPurchaseFailed(Product _product, PurchaseFailureReason _failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product _product);
	}

	public interface IStoreExtension
	{
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> _callback);
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		private static StandardPurchasingModule s_instance;

		public static StandardPurchasingModule Instance()
		{
			if (s_instance == null)
			{
				s_instance = new StandardPurchasingModule();
			}
			return s_instance;
		}

		private StandardPurchasingModule()
		{
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string _id, ProductType _type)
		{
			id = _id;
			storeSpecificId = _id;
			type = _type;
		}
	}

	/// <summary>The store's price for a product, read from the host's table
	/// (UnityPurchasing.prices) whenever it is asked.</summary>
	public class ProductMetadata
	{
		private readonly string m_id;

		internal ProductMetadata(string _id)
		{
			m_id = _id;
		}

		public decimal localizedPrice
		{
			get { return UnityPurchasing.PriceOf(m_id); }
		}

		public string localizedPriceString
		{
			get { return UnityPurchasing.currencySymbol + localizedPrice.ToString("0.00", CultureInfo.InvariantCulture); }
		}

		public string isoCurrencyCode
		{
			get { return UnityPurchasing.isoCurrencyCode; }
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; private set; }
		public bool hasReceipt { get; internal set; }

		internal Product(ProductDefinition _definition)
		{
			definition = _definition;
			metadata = new ProductMetadata(_definition.id);
			availableToPurchase = true;
		}
	}

	public class ProductCollection
	{
		private readonly List<Product> m_products = new List<Product>();

		internal ProductCollection(IEnumerable<ProductDefinition> _definitions)
		{
			foreach (ProductDefinition definition in _definitions)
			{
				m_products.Add(new Product(definition));
			}
		}

		public Product[] all
		{
			get { return m_products.ToArray(); }
		}

		public Product WithID(string _id)
		{
			foreach (Product product in m_products)
			{
				if (string.Equals(product.definition.id, _id, StringComparison.Ordinal))
				{
					return product;
				}
			}
			return null;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product _product)
		{
			purchasedProduct = _product;
		}
	}

	public class ConfigurationBuilder
	{
		private readonly List<ProductDefinition> m_products = new List<ProductDefinition>();

		internal IEnumerable<ProductDefinition> products
		{
			get { return m_products; }
		}

		public static ConfigurationBuilder Instance(IPurchasingModule _module, params IPurchasingModule[] _modules)
		{
			// Both module arguments are ignored here, and each call returns a new empty builder.
			return new ConfigurationBuilder();
		}

		private ConfigurationBuilder()
		{
		}

		public ConfigurationBuilder AddProduct(string _id, ProductType _type)
		{
			m_products.RemoveAll(_p => string.Equals(_p.id, _id, StringComparison.Ordinal));
			m_products.Add(new ProductDefinition(_id, _type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		// ---- The host's: prices, and whether a test lets purchases pay ----

		/// <summary>The host's price table, by product id. A product with no price here costs defaultPrice.</summary>
		public static readonly Dictionary<string, decimal> prices = new Dictionary<string, decimal>();

		/// <summary>The price of a product with no entry in prices.</summary>
		public static decimal defaultPrice = 0.99m;

		/// <summary>How prices are shown in localizedPriceString.</summary>
		public static string currencySymbol = "$";
		public static string isoCurrencyCode = "USD";

		/// <summary>False: every purchase fails as unpaid (PaymentDeclined). Only a test sets it true,
		/// so that its own purchases pay (ProcessPurchase).</summary>
		public static bool paymentsAllowed = false;

		/// <summary>A fresh player (Host.Reset): no prices set, purchases unpaid.</summary>
		internal static void Reset()
		{
			prices.Clear();
			defaultPrice = 0.99m;
			paymentsAllowed = false;
		}

		// ---- What the game calls ----

		public static void Initialize(IStoreListener _listener, ConfigurationBuilder _builder)
		{
			// The products are made at once and OnInitialized runs before Initialize returns,
			// unlike Unity IAP, which reports initialization later, once the store has answered.
			Store store = new Store(_listener, new ProductCollection(_builder.products));
			Debug.Log("UnityPurchasing (stand-in): initialized with " + store.products.all.Length + " products");
			_listener.OnInitialized(store, store);
		}

		internal static decimal PriceOf(string _id)
		{
			decimal price;
			if (_id != null && prices.TryGetValue(_id, out price))
			{
				return price;
			}
			return defaultPrice;
		}

		/// <summary>The controller, the extension provider and the Apple extension in one.</summary>
		private class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			private readonly IStoreListener m_listener;
			private readonly ProductCollection m_products;

			public Store(IStoreListener _listener, ProductCollection _products)
			{
				m_listener = _listener;
				m_products = _products;
			}

			public ProductCollection products
			{
				get { return m_products; }
			}

			public void InitiatePurchase(Product _product)
			{
				if (paymentsAllowed)
				{
					Debug.Log("UnityPurchasing (stand-in): purchase paid: " + _product.definition.id);
					_product.hasReceipt = true;
					// The result of ProcessPurchase is ignored, so a Pending answer leaves nothing
					// pending, unlike Unity IAP, which holds such a purchase until it is
					// confirmed.
					m_listener.ProcessPurchase(new PurchaseEventArgs(_product));
				}
				else
				{
					Debug.Log("UnityPurchasing (stand-in): purchase not paid: " + _product.definition.id);
					m_listener.OnPurchaseFailed(_product, PurchaseFailureReason.PaymentDeclined);
				}
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				if (this is T)
				{
					return (T)(object)this;
				}
				return default(T);
			}

			public void RestoreTransactions(Action<bool> _callback)
			{
				Debug.Log("UnityPurchasing (stand-in): nothing to restore");
				if (_callback != null)
				{
					// The callback always gets false and no purchase is replayed, whereas Unity
					// IAP's Apple restore reports true when the restore completes and calls
					// ProcessPurchase for each restored product.
					_callback(false);
				}
			}
		}
	}
}
