/*
 * Drives the store screen: once Firebase reports ready, Update starts the purchasing backend a
 * single time, InitializePage fills the price labels, and Purchase hands a product to the backend
 * while a wait view is shown. PurchaseConfirmed hides that view and grants the product, either
 * unlocking a version or adding diamonds. A promo window, worked out by CheckFirstDay from the day
 * stored under "dtx", swaps the silver purchase for the discount product and shows the discount
 * price. Several methods act on other screens that may be open, such as StateVictory and
 * StateDetailLevel.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Events;
using Firebase.Messaging;

public class IAPInterface : MonoBehaviour
{
    const bool debug = false;

    /// <summary>
    /// Set in Awake; a second instance logs an error but still replaces the first.
    /// </summary>
    static public IAPInterface instance;
	static public int price;

    public enum STATUS { WAITING, INITIALIZING, READY, FAILED}
    /// <summary>
    /// Moves from WAITING to INITIALIZING in Update; this class sets no other value.
    /// </summary>
    static public STATUS status = STATUS.WAITING;

	public Text text_TitleGoldVersion;
	public Text text_PriceGoldVersion;
	public Text text_TitleSilverVersion;
	public Text text_PriceSilverVersion;
	public Text text_TitleDiamonds_400;
	public Text text_PriceDiamonds_400;
	public Text text_TitleDiamonds_1000;
	public Text text_PriceDiamonds_1000;
	public Text text_TitleDiamonds_2000;
	public Text text_PriceDiamonds_2000;
    public GameObject gameObject_Video;
    public GameObject gameObject_GoldVersion;
    public GameObject gameObject_SilverVersion;
    public GameObject gameObject_Restore;
    public GameObject gameObject_PromoIcon;

    /// <summary>
    /// True while the promo window is open; recomputed by CheckFirstDay before each use on the
    /// purchase page.
    /// </summary>
    bool firstDay;

    const int NUMBER_OF_RESULT = 9;
	public GameObject gameObject_PromoDialog;
    public GameObject gameObject_PurchaseDialog;
    public GameObject gameObject_PromoRestore;
    UnityIAPInterface iapInterface;

	public string error
	{ 
		get 
		{ 
			return iapInterface.error;
		}
	}
    void Awake()
    {
        if (instance != null) Debug.LogError("duplicate singleton");
        IAPInterface.instance = this;

		iapInterface = new UnityIAPInterface();
		// Hidden here so the promo only appears through ShowPromoDialog.
		gameObject_PromoDialog.SetActive (false);
	}
    // Start is called before the first frame update
    void Start()
    {
        gameObject_Restore.SetActive(false);
        gameObject_PromoRestore.SetActive(false);

        CheckFirstDay();
    }
	/// <summary>
	/// The title parameter is not used; every title is a fixed string. The discount product only
	/// fills the promo price, which RefreshPurchasePage and ShowPromoDialog later copy into the
	/// silver price label.
	/// </summary>
	public void InitializePage(IapProduct iapProduct, string title, string price)
	{
		switch (iapProduct)
		{
			case IapProduct.SILVER_VERSION:
				text_PriceSilverVersion.text = price;
				text_TitleSilverVersion.text = "Silver Version";
				break;
			case IapProduct.GOLD_VERSION:
				text_PriceGoldVersion.text = price;
				text_TitleGoldVersion.text = "Gold Version";
				break;
			case IapProduct.DISCOUNT_VERSION:
				text_PromoPrice.text = price;
				break;
			case IapProduct.DIAMONDS_400:
				text_PriceDiamonds_400.text = price;
				text_TitleDiamonds_400.text = "400";
				break;
			case IapProduct.DIAMONDS_1000:
				text_PriceDiamonds_1000.text = price;
				text_TitleDiamonds_1000.text = "1000";
				break;
			case IapProduct.DIAMONDS_2000:
				text_PriceDiamonds_2000.text = price;
				text_TitleDiamonds_2000.text = "2000";
				break;
		}
	}
    public void ShowPurchasePage()
    {
        gameObject_PurchaseDialog.SetActive(true);
        Game.Punch(gameObject_PurchaseDialog);
        RefreshPurchasePage();
    }
    /// <summary>
    /// The wait view stays up until PurchaseConfirmed or other code hides it.
    /// </summary>
    public void Purchase(IapProduct iapProduct)
    {
        Game.instance.waitView.SetActive(true);
        // During the promo window the silver button buys the discount product instead, so its
        // price matches the promo price shown on the page.
        if (iapProduct == IapProduct.SILVER_VERSION && firstDay == true)
        {
            iapInterface.Purchase(IapProduct.DISCOUNT_VERSION);
        }
        else
        {
            iapInterface.Purchase(iapProduct);
        }
    }
	/// <summary>
	/// Discount and silver share one branch, so either product unlocks the silver version. The user
	/// role only changes from USER_FREE to USER, and the change is saved only then.
	/// </summary>
	public void PurchaseConfirmed(IapProduct iapProduct)
    {
        Game.instance.waitView.SetActive(false);
        int diamonds = 0;
        switch(iapProduct)
        {
            case IapProduct.DISCOUNT_VERSION:
            case IapProduct.SILVER_VERSION:
                gameObject_PromoDialog.SetActive(false);
                GameFlowService.instance.Unlock(FLOW.SILVER_VERSION, -1);
                if (Game.instance.gameData.user.role == USER_ROLE.USER_FREE)
                {
                    Game.instance.gameData.user.role = USER_ROLE.USER;
                    Game.instance.StartCoroutine(GoogleCloudInterface.instance.SaveUserType());
                }
                break;
            case IapProduct.GOLD_VERSION:
                gameObject_PromoDialog.SetActive(false);
                GameFlowService.instance.Unlock(FLOW.GOLD_VERSION, -1);
                if (Game.instance.gameData.user.role == USER_ROLE.USER_FREE)
                {
                    Game.instance.gameData.user.role = USER_ROLE.USER;
                    Game.instance.StartCoroutine(GoogleCloudInterface.instance.SaveUserType());
                }
                break;
            case IapProduct.DIAMONDS_400:
                diamonds = 400;
                break;
            case IapProduct.DIAMONDS_1000:
                diamonds = 1000;
                break;
            case IapProduct.DIAMONDS_2000:
                diamonds = 2000;
                break;
            default:
                break;
        }
        // Only the diamond products set a nonzero amount, so version purchases skip this step.
        if (diamonds > 0)
        {
            GameFlowService.instance.AddDiamonds(diamonds, "purchase");
        }
        // Asks for the user record to be saved for every confirmed product, including one that
        // matched no case.
        UnityInterface.instance.saveUserRequest = true;
        gameObject_PurchaseDialog.SetActive(false);

        // A victory screen that is open is refreshed so it shows the new unlocks or diamonds.
        StateVictory state = Process.GetProcess<StateVictory>();
        if (state != null)
        {
            state.Refresh();
        }
    }
	public string GetInternalStatus()
	{
		return iapInterface.status.ToString();
	}



    void Update()
    {
        // Moving to INITIALIZING before calling Initialize stops later frames from starting it
        // again.
        if (IAPInterface.status == IAPInterface.STATUS.WAITING && FirebaseInterface.status == FirebaseInterface.STATUS.READY)
        {
            IAPInterface.status = IAPInterface.STATUS.INITIALIZING;
            iapInterface.Initialize();
        }
    }
    /// <summary>
    /// The window covers the stored day and the day after. Example: with 100 stored, day 100 or 101
    /// gives true, and day 102 gives false. With no stored key it is always false.
    /// </summary>
    public void CheckFirstDay()
    {
        if (PlayerPrefs.HasKey("dtx") == true)
        {
            int dayOfYear = PlayerPrefs.GetInt("dtx");
            if (DateTime.Now.DayOfYear == dayOfYear || DateTime.Now.DayOfYear == dayOfYear + 1)
            {
                firstDay = true;
            }
            else
            {
                firstDay = false;
            }
        }
        else
        {
            firstDay = false;
        }
    }
    /// <summary>
    /// Rewards depend on which screens are open. The 20 diamonds are only given when the purchase
    /// dialog is active, and the detail level and victory screens are each told about the video if
    /// they exist.
    /// </summary>
    public void CheckVideoToWin()
    {
        if (gameObject_PurchaseDialog.activeInHierarchy == true)
        {
            GameFlowService.instance.AddDiamonds(20, "video");
            gameObject_PurchaseDialog.SetActive(false);
        }
        StateDetailLevel stateDetailLevel =  Process.GetProcess<StateDetailLevel>();
        if(stateDetailLevel != null)
        {
            if (YoutubeInterface.instance.lockedIcon.activeInHierarchy == true)
            {
                YoutubeInterface.instance.lockedIcon.SetActive(false);
            }
            stateDetailLevel.OnClickHelp();
        }
        StateVictory state = Process.GetProcess<StateVictory>();
        if(state != null)
        {
            state.ViewedVideo();
        }
    }
    /// <summary>
    /// Price labels only change here during the promo window. Outside it, the silver label keeps
    /// whatever value was last written to it.
    /// </summary>
    public void RefreshPurchasePage()
    {
        CheckFirstDay();
        if(firstDay == true)
        {
            text_PriceSilverVersion.text = text_PromoPrice.text;
            gameObject_PromoIcon.SetActive(true);
        }
        else
        {
            gameObject_PromoIcon.SetActive(false);
        }

        // The video button only shows when the "rewardedVideo" placement reports ready.
        if(UnityAdsInterface.instance.IsInterstitialReady("rewardedVideo") == true)
        {
            gameObject_Video.SetActive(true);
        }
        else
        {
            gameObject_Video.SetActive(false);
        }

        // Owning either version hides both version offers, leaving only the diamond packs and
        // video.
        if(GameFlowService.instance.IsUnlocked(FLOW.SILVER_VERSION) || GameFlowService.instance.IsUnlocked(FLOW.GOLD_VERSION))
        {
            gameObject_SilverVersion.SetActive(false);
            gameObject_GoldVersion.SetActive(false);
        }
        else
        {
            gameObject_SilverVersion.SetActive(true);
            gameObject_GoldVersion.SetActive(true);
        }
    }
    public void OnClickRestore()
	{
        Game.instance.waitView.SetActive(true);
		// The wait view shown here is hidden by PurchaseConfirmed.
		iapInterface.RestorePurchases ();		
	}
	public void OnClick_PromoDialogBuy()
	{
		// Goes through GameFlowService rather than calling Purchase on this class directly.
		GameFlowService.instance.Purchase(IapProduct.DISCOUNT_VERSION);
        gameObject_PromoDialog.SetActive(false);
    }
    /// <summary>
    /// The first call stores today's day under "dtx" and starts the promo window. Later calls only
    /// recompute it, so the window always counts from the first time the dialog was shown.
    /// </summary>
    public void ShowPromoDialog()
    {
        if (PlayerPrefs.HasKey("dtx") == true)
        {
            CheckFirstDay();
        }
        else
        {
            PlayerPrefs.SetInt("dtx", DateTime.Now.DayOfYear);
            firstDay = true;
        }
        GoogleAnalytics.LogEvent("Show", "PROMO PAGE", string.Empty, -33333);
        gameObject_PromoDialog.SetActive(true);
        text_PromoIcon.text = Local.Get("Full Version");
        text_PromoDesc.text = Local.Get("WELCOME PROMO 1") + "\n" + Local.Get("WELCOME PROMO 2") + "\n\n" + Local.Get("WELCOME PROMO 3");
        text_PromoDescLimit.text = Local.Get("WELCOME LIMIT");
        text_PromoNo.text = Local.Get("NO");

        // Copies the discount price into the silver label, just as RefreshPurchasePage does.
        if (firstDay == true)
        {
            text_PriceSilverVersion.text = text_PromoPrice.text;
        }
    }
    public Text text_PromoDesc;
    public Text text_PromoDescLimit;
    public Text text_PromoIcon;
    public Text text_PromoPrice;
    public Text text_PromoNo;
}
