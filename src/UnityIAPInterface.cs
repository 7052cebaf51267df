/*
 * Acts as the Unity IAP store listener: Initialize registers the six products and starts
 * asynchronous setup, after which Unity IAP calls OnInitialized or OnInitializeFailed, and later
 * ProcessPurchase or OnPurchaseFailed for each purchase. OnInitialized stores the controller and
 * extensions that Purchase and RestorePurchases depend on, checks receipts on owned version
 * products to unlock game flows, and passes each product's localized title and price to
 * IAPInterface. status starts at READY, becomes INITIALIZING while setup runs, and ends at READY
 * or FAILED. Confirmed purchases are handed to IAPInterface.PurchaseConfirmed, and the shared wait
 * view is hidden once a purchase or a restore ends.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Analytics;

public class UnityIAPInterface : IStoreListener
{
  public enum STATUS
  {
    NONE,
    INITIALIZING,
    READY,
    FAILED,
    FULL_VERSION,
    FREE_VERSION
  }

  private static Action<bool> dd;
  private bool debug = false;

  private IStoreController controller = null;
  private IExtensionProvider extensions = null;

  public STATUS status;
  public String error;

  public UnityIAPInterface()
	{
    // Initialize accepts only READY, so the object must start in that state to be set up at all.
    status = STATUS.READY;
  }

  public object GooglePlayTangle { get; private set; }

  public void Initialize()
	{
    // Blocks a second call while setup is running and any call after a failure, since FAILED is
    // never reset here.
    if (status != STATUS.READY)
		{
      Debug.LogError("Initialize impossible: iap not ready");
      return;
    }
    if (debug) Debug.Log("Initialize()");

    var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
    // Each call uses the extension that registers the generic ID with its Google and Apple
    // overrides.
    builder.AddProduct(IapProduct.GOLD_VERSION);
    builder.AddProduct(IapProduct.SILVER_VERSION);
    builder.AddProduct(IapProduct.DISCOUNT_VERSION);
    builder.AddProduct(IapProduct.DIAMONDS_400);
    builder.AddProduct(IapProduct.DIAMONDS_1000);
    builder.AddProduct(IapProduct.DIAMONDS_2000);

    status = STATUS.INITIALIZING;
    // Setup completes asynchronously through the callbacks below.
    UnityPurchasing.Initialize(this, builder);
  }

  /// <summary>
  /// Called by Unity IAP once setup succeeds; also the only place that sets controller and
  /// extensions, so IsInitialized turns true here.
  /// </summary>
  public void OnInitialized( IStoreController controller, IExtensionProvider extensions)
	{
    if (debug) Debug.Log("OnInitialized()");

    status = STATUS.READY;
    this.controller = controller;
    this.extensions = extensions;

    foreach (var item in controller.products.all)
		{
      // Prefix matching, so any id beginning with the silver or discount generic ID counts; both
      // unlock the same silver flow.
      if (item.definition.id.StartsWith(IapProduct.SILVER_VERSION.GetProductID()) || item.definition.id.StartsWith(IapProduct.DISCOUNT_VERSION.GetProductID()))
      {
        // Only owned products with a valid receipt are checked, so from here CheckSilverVersion
        // always takes its unlock path.
        if (item.receipt != null && IsReceiptValid(item))
          CheckSilverVersion(item);
      }

      if (item.definition.id.StartsWith(IapProduct.GOLD_VERSION.GetProductID()) && item.receipt != null && IsReceiptValid(item))
        CheckGoldVersion(item);

      // Runs for every product, owned or not, so each one's page gets its localized title and
      // price.
      IAPInterface.instance.InitializePage(item.definition.GetIapProduct(), item.metadata.localizedTitle, item.metadata.localizedPriceString);
    }
  }

  private bool IsReceiptValid(Product product)
  {
    // The validator checks the receipt against the Google and Apple tangle data and the app's
    // bundle identifier; Validate throws IAPSecurityException when the receipt fails.
    var validator = new CrossPlatformValidator(UnityEngine.Purchasing.Security.GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
    try
    {
      validator.Validate(product.receipt);
      return true;
    }
    catch (IAPSecurityException)
    {
      Debug.Log("Invalid receipt, not unlocking content");
      return false;
    }
  }

  /// <summary>
  /// A null receipt relocks the gold flow; otherwise it unlocks it, hides the promo dialog and
  /// upgrades a free user.
  /// </summary>
  private void CheckGoldVersion(Product product)
	{
    if (product != null)
		{
      if (product.receipt == null)
      {
        if (debug) Debug.LogError("Cannot find product IAP_GOLD_VERSION");
        GameFlowService.instance.Relock(FLOW.GOLD_VERSION);
      }

      else
      {
        if (debug) Debug.Log("Find product IAP_GOLD_VERSION");
        IAPInterface.instance.gameObject_PromoDialog.SetActive(false);

        GameFlowService.instance.Unlock(FLOW.GOLD_VERSION);

        // Only a free user is promoted, so existing roles are not overwritten; the save coroutine
        // runs on Game.instance because this class is not a MonoBehaviour.
        if (Game.instance.gameData.user.role == USER_ROLE.USER_FREE)
        {
          Game.instance.gameData.user.role = USER_ROLE.USER;
          Game.instance.StartCoroutine(GoogleCloudInterface.instance.SaveUserType());
        }
      }
    }

    else
    {
      GoogleAnalytics.LogEvent("Error", "UnityIAPInterface", "NULL product IAP_FULL_VERSION", -33333);
      Debug.LogError("NULL product IAP_FULL_VERSION");
    }
  }

  /// <summary>
  /// Same steps as CheckGoldVersion, applied to the silver flow.
  /// </summary>
  private void CheckSilverVersion(Product product)
	{
    if (product != null)
    {
      if (product.receipt == null)
      {
        if (debug) Debug.LogError("Cannot find product IAP_FULL_VERSION");
        GameFlowService.instance.Relock(FLOW.SILVER_VERSION);
      }

      else
      {
        if (debug) Debug.Log("Find product IAP_FULL_VERSION");
        IAPInterface.instance.gameObject_PromoDialog.SetActive(false);

        GameFlowService.instance.Unlock(FLOW.SILVER_VERSION);

        if (Game.instance.gameData.user.role == USER_ROLE.USER_FREE)
        {
          Game.instance.gameData.user.role = USER_ROLE.USER;
          Game.instance.StartCoroutine(GoogleCloudInterface.instance.SaveUserType());
        }
      }
    }
    else
    {
      GoogleAnalytics.LogEvent("Error", "UnityIAPInterface", "NULL product IAP_FULL_VERSION", -33333);
      Debug.LogError("NULL product IAP_FULL_VERSION");
    }
  }

  /// <summary>
  /// Leaves status at FAILED, which makes Initialize refuse later calls.
  /// </summary>
  public void OnInitializeFailed(InitializationFailureReason error)
	{
    status = STATUS.FAILED;
    Debug.LogErrorFormat("OnInitializeFailed {0}", error);
    GoogleAnalytics.LogEvent("Error", "UnityIAPInterface", "Init failed " + error.ToString() + " " + GoogleAnalytics.instance.GetInstaller(), -33333);
  }

  private bool IsInitialized()
	{
    // Both are set together in OnInitialized, so either being null means setup has not succeeded.
    return controller != null && extensions != null;
  }

  public void Purchase(IapProduct iapProduct)
	{
    Debug.Log("Purchase " + iapProduct.GetProductID());
    try
    {
      if (IsInitialized())
      {
        // The lookup uses the generic ID, which matches the internal id assigned by AddProduct on
        // every store.
        Product product = controller.products.WithID(iapProduct.GetProductID());
        if (product != null && product.availableToPurchase)
        {
          if (debug) Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
          // The result arrives later through ProcessPurchase or OnPurchaseFailed.
          controller.InitiatePurchase(product);
        }
        else Debug.Log("BuyProductID (" + iapProduct.GetProductID() + "): FAIL. Not purchasing product, either is not found or is not available for purchase");
      }
      else
      {
        if (debug) Debug.Log("BuyProductID FAIL. Not initialized.");
        GoogleAnalytics.LogEvent("Error", "UnityIAPInterface", "BuyProductID FAIL. Not initialized.", -33333);
      }
    }
    catch (Exception e)
    {
      GoogleAnalytics.LogEvent("Error", "UnityIAPInterface", "BuyProductID failed " + e.ToString(), -33333);
      if (debug) Debug.LogError("BuyProductID: FAIL. Exception during purchase. " + e);
    }
  }

  public void RestorePurchases()
	{
    if (!IsInitialized())
		{
      // Hides the wait view here because no restore callback will follow.
      Game.instance.waitView.SetActive(false);
      Debug.Log("RestorePurchases FAIL. Not initialized.");
      return;
    }

    // Restoring is only attempted on Apple platforms; restored transactions come back through
    // ProcessPurchase.
    if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
    {
      Debug.Log("RestorePurchases started ...");
      var apple = extensions.GetExtension<IAppleExtensions>();
      apple.RestoreTransactions((result) => {
        Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
      });
    }
    else Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
  }

  /// <summary>
  /// Called for each completed or restored purchase; it validates the receipt, records analytics
  /// and forwards valid products to IAPInterface.
  /// </summary>
  public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
    error = null;

    // Random transaction id for Google Analytics, from 10 to 999999, since Random.Range excludes
    // the integer upper bound.
    string idTransaction = UnityEngine.Random.Range(10, 1000000).ToString();
    bool validPurchase = true;
    var validator = new CrossPlatformValidator(UnityEngine.Purchasing.Security.GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
    try
    {
      // On success, logs the product ID, purchase date and transaction ID of each receipt entry.
      var result = validator.Validate(e.purchasedProduct.receipt);
      Debug.Log("Receipt is valid. Contents:");
      foreach (IPurchaseReceipt productReceipt in result)
      {
        Debug.Log(productReceipt.productID);
        Debug.Log(productReceipt.purchaseDate);
        Debug.Log(productReceipt.transactionID);
      }
    }
    catch (IAPSecurityException ex)
    {
      // Logs the first 40 characters of the exception text against the user's ID.
      GoogleAnalytics.LogEvent("Invalid receipt", ex.ToString().Substring(0, 40), Game.instance.gameData.user.ID, -33333);
      Debug.Log("Invalid receipt, not unlocking content");
      // https://docs.unity3d.com/2018.2/Documentation/ScriptReference/Purchasing.Security.IAPSecurityException.html
      validPurchase = false;
    }

    Product purchasedProduct = e.purchasedProduct;
    // An invalid receipt skips the analytics and the confirmation but still reaches the code after
    // this block.
    if (validPurchase && purchasedProduct != null && purchasedProduct.definition != null)
		{
      string productId = purchasedProduct.definition.id;

      // Transactions are recorded in analytics only while the silver flow is still locked.
      if (!GameFlowService.instance.IsUnlocked(FLOW.SILVER_VERSION))
      {
        // https://docs.unity3d.com/Manual/UnityAnalyticsTransactions.html
        Analytics.Transaction(productId, purchasedProduct.metadata.localizedPrice, purchasedProduct.metadata.isoCurrencyCode, purchasedProduct.receipt, null);
        GoogleAnalytics.LogTransaction(idTransaction, productId, purchasedProduct.metadata.localizedPrice, purchasedProduct.metadata.isoCurrencyCode);
        GoogleAnalytics.LogEvent("Buy", productId, string.Empty, (double)purchasedProduct.metadata.localizedPrice);
      }

      // Maps the generic id back to an IapProduct; an unmatched id arrives as UNKNOWN.
      IAPInterface.instance.PurchaseConfirmed(purchasedProduct.definition.GetIapProduct());
    }

    Game.instance.waitView.SetActive(false);
    // Complete is returned on every path, which tells Unity IAP that the purchase no longer needs
    // processing.
    return PurchaseProcessingResult.Complete;
  }

  public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
  {
    if (debug) Debug.LogError("OnPurchaseFailed " + p.ToString());

    // User cancellations are not sent to analytics; the wait view is hidden in every case.
    if (p != PurchaseFailureReason.UserCancelled)
      GoogleAnalytics.LogEvent("Error", "UnityIAPInterface", "Purchase failed " + p.ToString(), -33333);
    Game.instance.waitView.SetActive(false);
  }
}
