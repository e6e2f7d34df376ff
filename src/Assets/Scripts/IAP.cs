using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAP : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Product IDs must match the IDs configured in the store; all four are registered as
	/// NonConsumable in InitializePurchasing.
	/// </summary>
	public static string kProductIDNoAds = "noads";
	public static string kProductIDChapter2 = "chapter2";
	public static string kProductIDChapter3 = "chapter3";
	public static string kProductIDVIP = "vippackage";

	/// <summary>
	/// Static, so the store connection is shared by every IAP instance and survives the instance
	/// being replaced.
	/// </summary>
	private static IStoreController m_StoreController;          // The Unity Purchasing system.
	private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

	private OnCallbackSuccess m_initializeCallback = null;
	private OnIAPResult m_callback = null;

	/// <summary>
	/// Initialization gives up after 10 seconds; Update only counts down while an init callback is
	/// pending.
	/// </summary>
	private Timer m_timeout = new Timer(10.0f);
	
	private LocalizedText m_savingText = null;
	
	private bool m_isInitializing = false;
	
    /// <summary>
    /// If already initialized, the callback fires at once with true. While initialization is in
    /// progress, only the latest callback is kept and an earlier one is dropped.
    /// </summary>
    public void InitializePurchasing(OnCallbackSuccess _onInitializeCallback) 
    {
        if (IsInitialized())
        {
	        _onInitializeCallback.Invoke(true);
	        return;
        }
        
        if (m_isInitializing)
        {
	        m_initializeCallback = _onInitializeCallback;
	        return;
        }

        m_isInitializing = true;
        m_initializeCallback = _onInitializeCallback;
        
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(kProductIDNoAds, ProductType.NonConsumable);
        builder.AddProduct(kProductIDChapter2, ProductType.NonConsumable);
        builder.AddProduct(kProductIDChapter3, ProductType.NonConsumable);
        builder.AddProduct(kProductIDVIP, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
        
        // Reset after Initialize so the 10-second window starts from this request.
        m_timeout.Reset();
    }
	
	void Update()
	{
		if (m_initializeCallback != null)
		{
			// On timeout the callback gets false and is cleared, so a later OnInitialized or
			// OnInitializeFailed will not invoke it again.
			if (m_timeout.Update(Time.deltaTime))
			{
				m_initializeCallback.Invoke(false);
				m_initializeCallback = null;
			}
		}
	}

	private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Only one purchase callback is held. A second BuyProduct before a result replaces the first
    /// callback.
    /// </summary>
    public void BuyProduct(string _identifier, OnIAPResult _callback)
	{
		m_callback = _callback;
		BuyProductID(_identifier);
	}	
	
    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

	/// <summary>
	/// Returns 0 when the store is not ready or the product is unknown or unavailable.
	/// </summary>
	public float GetProductPriceRaw(string _productId)
	{
		if (IsInitialized())
		{
			Product product = m_StoreController.products.WithID(_productId);

			if (product != null && product.availableToPurchase)
			{
				return (float)product.metadata.localizedPrice;
			}
		}
		
		return 0.0f;
	}

	/// <summary>
	/// Returns "INVALID" under the same conditions where GetProductPriceRaw returns 0.
	/// </summary>
	public string GetProductPrice(string _productId)
	{
		if (IsInitialized())
		{
			Product product = m_StoreController.products.WithID(_productId);

			if (product != null && product.availableToPurchase)
			{
				return product.metadata.localizedPriceString;
			}
		}
		
		return "INVALID";
	}

	public void SetSavingPercent(LocalizedText _text)
	{
		// Passes null, so no timeout runs for this request. The text is cleared now and refilled
		// by OnInitialized through m_savingText.
		if (!IsInitialized())
		{
			m_savingText = _text;
			m_savingText.Clear();
			InitializePurchasing(null);
		}
		else
		{
			float noAdsPrice = GetProductPriceRaw(kProductIDNoAds);
			float chapter2Price = GetProductPriceRaw(kProductIDChapter2);
			float chapter3Price = GetProductPriceRaw(kProductIDChapter3);
			float vipPackagePrice = GetProductPriceRaw(kProductIDVIP);
			
			// VIP price as a whole percent of the three separate prices, truncated. Example: VIP
			// 5, others 2 + 3 + 4 = 9, so 5 / 9 * 100 = 55.5, which becomes 55.
			int saving = (int)((vipPackagePrice / (noAdsPrice + chapter2Price + chapter3Price)) * 100.0f);	
			
			_text.UpdateNumber(0, saving);
			_text.UpdateText();
		}		
	}
	
    public void RestorePurchases(OnCallbackSuccess _onCallback)
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
	            // Reports true as soon as the store answers, whatever the result is; restored
	            // products arrive separately through ProcessPurchase.
	            _onCallback.Invoke(true);
	            
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
	        _onCallback.Invoke(false);
	        
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
        
	    if (m_initializeCallback != null)
	    {
		    m_initializeCallback.Invoke(true);
		    m_initializeCallback = null;
	    }
	    
		// Finishes a SetSavingPercent request that arrived before the store was ready; prices are
		// only readable now.
		if (m_savingText != null)
		{
			SetSavingPercent(m_savingText);
			m_savingText = null;
		}
   }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check InitializationFailureReason for more information.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        
        if (m_initializeCallback != null)
        {
	        m_initializeCallback.Invoke(false);
	        m_initializeCallback = null;
        }

		if (m_savingText != null)
		{
			m_savingText = null;
		}
	}

	private bool IsProduct(string _id)
	{
		return String.Equals(_id, kProductIDNoAds, StringComparison.Ordinal) ||
		       String.Equals(_id, kProductIDChapter2, StringComparison.Ordinal) ||
		       String.Equals(_id, kProductIDChapter3, StringComparison.Ordinal) ||
		       String.Equals(_id, kProductIDVIP, StringComparison.Ordinal);
	}

	/// <summary>
	/// This also runs for restored purchases, when no callback may be pending, so unlocks are
	/// applied even when m_callback is null.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
	    if (String.Equals(args.purchasedProduct.definition.id, kProductIDNoAds, StringComparison.Ordinal))
	    {
		    Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
		    Model.Instance.EnableNoAds();
		    if (m_callback != null)
		    {
			    m_callback(true, "SUCCESS!");
		    }
	    }
	    else if (String.Equals(args.purchasedProduct.definition.id, kProductIDChapter2, StringComparison.Ordinal))
	    {
		    Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
		    Model.Instance.EnableChapter(2);
		    if (m_callback != null)
		    {
			    m_callback(true, "SUCCESS!");
		    }
	    }
	    else if (String.Equals(args.purchasedProduct.definition.id, kProductIDChapter3, StringComparison.Ordinal))
	    {
		    Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
		    Model.Instance.EnableChapter(3);
		    if (m_callback != null)
		    {
			    m_callback(true, "SUCCESS!");
		    }
	    }
	    else if (String.Equals(args.purchasedProduct.definition.id, kProductIDVIP, StringComparison.Ordinal))
	    {
		    Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
		    // VIP grants both chapters and no-ads, in addition to VIPBought.
		    Model.Instance.EnableChapter(2);
		    Model.Instance.EnableChapter(3);
		    Model.Instance.EnableNoAds();
		    Model.Instance.VIPBought();
		    if (m_callback != null)
		    {
			    m_callback(true, "SUCCESS!");
		    }
	    }
	    else
	    {
		    Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		    if (m_callback != null)
		    {
			    m_callback(false, "Unrecognized product.");
		    }
	    }
	    
	    // Cleared after every result so each BuyProduct gets at most one answer.
	    m_callback = null;
	    
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        
        if (m_callback != null)
        {
	        // A duplicate transaction is reported to the caller as success, with an empty message.
	        if (failureReason == PurchaseFailureReason.DuplicateTransaction)
	        {
		        m_callback(true, string.Empty);
	        }
	        else
	        {
		        m_callback(false, failureReason.ToString());
	        }
	        m_callback = null;
        }
    }
    
    //
    // --- Singleton
    //

    private static IAP instance = default(IAP);
    
    public static IAP Instance
    {
        get {
            if (instance == null)
            {
	            // Created on first access with its own GameObject, which persists across scene
	            // loads so Update keeps running.
	            instance = new GameObject().AddComponent<IAP>();
	            instance.gameObject.name = "IAP";
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    IAP()
    {
    }    
}
