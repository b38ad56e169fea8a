/*
 * Drives the subscription purchase popup. Start wires the buttons and shows or hides the trial,
 * red-packet and promo-code options from app state and remote settings, while ShowScreen fills in
 * prices and the expiry heading. A purchase first checks that WeChat is installed, initializes the
 * store handler if product details are missing, then buys through GameIAPHandler; on success it
 * saves the user, or opens registration for an unregistered user. Restoring opens a separate popup
 * and copies subscription dates from the returned user. HideScreen re-enables bookshelf
 * navigation, destroys the popup and unloads its asset bundle, and most flows end by calling it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Parse;
using GameState.Internal;
using YYM;

public class UI_Popup_Inapp : MonoBehaviour
{
    //Variables;
    public static UI_Popup_Inapp instance;

    public InAppType inAppType;


    public UIButton button_RestorePurchase;
    public UIButton button_PromoCode;
    public UIButton button_BuySubscription_Yearly;
    public UIButton button_BuySubscription_SixMonths;
    public UIButton button_BuySubscription_Monthly;
    public UIButton button_Cancel;
    public UIButton button_MoreInfo;
    public UIButton button_PurchaseTrial;
    public UIButton button_RedPacket;
	public GameObject parent_PurchaseTrial;
	public Text text_Heading;

    /// <summary>
    /// Set when a purchase starts and later only logged in OnUserCreation.
    /// </summary>
    private string productIdToBuy = string.Empty;

    //Methods;
    private void Awake()
    {
        // The WeChat plugin is initialized with the app id from WeChatPluginSettings before
        // instance is assigned.
        InitializeWeChatPlugin();
        instance = this;
    }

    private void InitializeWeChatPlugin()
    {
        string appId = WeChatPluginSettings.AppID;
        WeChatPluginAndroid.Init(appId);
    }

    void Start()
    {
        // Navigation stays blocked while the popup is open; HideScreen turns it back on.
        BookShelfScreenManager.instance.CanNavigate = false;

        button_BuySubscription_Yearly.SetListener(() =>
        {
            OnButtonClick_Subscription_Yearly();
        });

        button_BuySubscription_SixMonths.SetListener(() =>
        {
            OnButtonClick_Subscription_SixMonths();
        });

        button_BuySubscription_Monthly.SetListener(() =>
        {
            OnButtonClick_Subscription_Monthly();
        });

        button_RestorePurchase.SetListener(() =>
        {
            OnButtonClick_RestorePurchases();
        });
        button_MoreInfo.SetListener(() =>
        {
            OnButtonClick_MoreInfo();
        });

        // The trial button is optional in the layout; when it is present, app state decides
        // whether it and its parent are shown.
        if (button_PurchaseTrial != null)
        {
            if (GameInitManager.instance.stateManager.appStateController.ShowAppPreview())
            {
                button_PurchaseTrial.Show(1f);
                button_PurchaseTrial.SetListener(() =>
                {
                    this.OnButtonClick_PurchaseTrial();
                });
				if (parent_PurchaseTrial) {
					parent_PurchaseTrial.SetActive(true);
				}
            }
            else
            {
                button_PurchaseTrial.Hide();
				if (parent_PurchaseTrial) {
					parent_PurchaseTrial.SetActive(false);
				}
            }
        }


        button_Cancel.SetListener(() =>
        {
            HideScreen();
        });

        // Remote settings switch the red-packet button; its handler only logs an error when either
        // manager is missing.
        if (RemoteSettingsHelper.instance.ShowRedPacketIcon)
        {
            button_RedPacket.Show(1f);
            button_RedPacket.SetListener(() =>
            {
                if (GameSupportManagers.instance != null)
                {
                    if (GameSupportManagers.instance.introManager != null)
                    {
                        GameSupportManagers.instance.introManager.OnButtonClick_RedPacket();
                    }
                    else {
                        DebugExtension.LogError("IntroMangager is NULL");
                    }
                }
                else {
                    DebugExtension.LogError("GameSupportManagers.instance is NULL");
                }
            });
        }
        else {
            button_RedPacket.Hide();
        }

        // Promo code entry likewise appears only when it is enabled remotely.
        if (RemoteSettingsHelper.instance.EnablePromocode)
        {
            button_PromoCode.Show(1f);
            button_PromoCode.SetListener(() =>
            {
                OnButtonClick_Promocode();
            });
        }
        else {
            button_PromoCode.Hide();
        }
    }

    #region IAP Subscription methods;

    public void OnButtonClick_Subscription_Yearly()
    {
        PurchaseProductAndRegister("autorenewable_oneyear");
    }

    public void OnButtonClick_Subscription_SixMonths()
    {
        PurchaseProductAndRegister("autorenewable_sixmonth");
    }

    public void OnButtonClick_Subscription_Monthly()
    {
        PurchaseProductAndRegister("autorenewable_onemonth");
    }

	public void GetDaysRemainingAndDisplayHeading() {

		DateTime endDate = GameInitManager.instance.stateManager.appStateController.GetSubscriptionEndDate();
		// Days counts whole days and truncates toward zero, so an end date 10 days after today
		// gives 10 and one less than a day ahead gives 0.
		TimeSpan span = endDate.Subtract(System.DateTime.Today);
		int totalDaysRemaining = span.Days;

		// Only the Type_03 layout changes its heading; other layouts keep their own text.
		if (inAppType == InAppType.Type_03) {
			// Zero or fewer days reads as expired; otherwise the count fills in the localized
			// renewal message.
			if (totalDaysRemaining <= 0) {
				text_Heading.text = "TEXT_SUBSCRIPTION_EXPIRED_WARNING".Localize();
			}
			else {
				text_Heading.text = string.Format("TEXT_SUBSCRIPTION_RENEWAL_REQUEST".Localize(),totalDaysRemaining);
			}
		}
	}

    public void OnButtonClick_RestorePurchases()
    {
        // If the store handler is not ready, it is initialized behind a loading popup, and the
        // restore starts only when init reports no error.
        if (GameIAPHandler.instance.IsInitialized())
        {
            StartRestore();
        }
        else
        {
            ScreenManager.instance.ShowLoadingPopup();
            GameIAPHandler.instance.Init((string error) =>
            {
                ScreenManager.instance.HideLoadingPopup();
                if (error == null)
                {
                    StartRestore();
                }
                else
                {
                    new MobileNativeMessage("TEXT_HEADER_ERROR".Localize(), "TEXT_POPUP_MSG_CONNECTION_FAILED_APP_STORE".Localize(), "OK".Localize());
                }
            });
        }
    }

    public void StartRestore()
    {
        // StartRestore always uses this popup-based restore.
        OnButtonClick_Restore_Android();
        FSEventManager.Instance.SendEvent("Purchase Restore Tapped");
    }

    public void OnButtonClick_Restore_Android()
    {
        GameObject popup_restorePurchase = ResourceLoader.instance.CreatePopup_RestorePurchase();
        Popup_RestorePurchase restorePopup = popup_restorePurchase.GetComponent<Popup_RestorePurchase>();

        // The callback receives the user found by the restore popup, or null.
        restorePopup.ShowScreen((ParseUser user) =>
        {
            if (user != null)
            {
                // The dates keep DateTime's default when a string is missing or fails to parse;
                // TryParseExact also writes the default on failure.
                DateTime startDate = new DateTime(), endDate = new DateTime();
                string dateStr = string.Empty;
                bool parseResult = user.TryGetValue<string>(GameStateName.SubscriptionStartDate.ToString(), out dateStr);
                if (parseResult && !dateStr.Trim().Equals(string.Empty))
                {
                    // The expected text is a four-digit year, month and day joined by dashes, then
                    // a space and a 24-hour time with seconds.
                    DateTime.TryParseExact(dateStr, "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out startDate);
                }
                parseResult = user.TryGetValue<string>(GameStateName.SubscriptionEndDate.ToString(), out dateStr);
                if (parseResult && !dateStr.Trim().Equals(string.Empty))
                {
                    DateTime.TryParseExact(dateStr, "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out endDate);
                    // Dates are stored only when an end-date string exists, and the start date may
                    // still be the default.
                    GameInitManager.instance.stateManager.appStateController.SetSubscriptionStartDateEndDate(startDate, endDate);
                }
            }

            // Hides the store popup before showing the message that describes the resulting state.
            HideScreen();

            new MobileNativeMessage(string.Empty, GetSubscriptionDisplayText(), "OK".Localize());
        }
        );
    }

    public string GetSubscriptionDisplayText()
    {
        SubscriptionState subscription = GameInitManager.instance.stateManager.appStateController.GetSubscriptionState();
        DateTime endDate = GameInitManager.instance.stateManager.appStateController.GetSubscriptionEndDate();
        // Day, full month name and four-digit year, formatted with the current culture.
        string endDateStr = endDate.ToString("dd MMMM yyyy");

        string displayMessage = string.Empty;

        // Trial, Subscribed and Expired each get their own text; any other state reads as unknown.
        if (subscription == SubscriptionState.Trial)
        {
            displayMessage = "Enjoy your Trial".Localize();
        }
        else if (subscription == SubscriptionState.Subscribed)
        {
            displayMessage = string.Format("TEXT_SUBSCRIPTION_STATE_RENEWAL".Localize(), endDateStr);
        }
        else if (subscription == SubscriptionState.Expired)
        {
            displayMessage = string.Format("TEXT_SUBSCRIPTION_STATE_EXPIRED".Localize(), endDateStr);
        }
        else
        {
            displayMessage = "TEXT_SUBSCRIPTION_STATE_UNKNOWN".Localize();
        }
        Debug.Log("GetSubscriptionDisplayText:" + displayMessage);
        return displayMessage;
    }

    private void OnButtonClick_Restore()
    {

        ScreenManager.instance.ShowLoadingPopup();
        GameIAPHandler.instance.RestorePurchases((bool result) =>
        {
            DebugExtension.LogFlow("RestorePurchases status:" + result);
            ScreenManager.instance.HideLoadingPopup();
            if (result)
            {
                new MobileNativeMessage("TEXT_HEADER_RESTORE".Localize(), "TEXT_POPUP_MSG_SUBSCRIPTION_RESTORED".Localize(), "OK".Localize());
            }
            else
            {
                new MobileNativeMessage("TEXT_HEADER_ERROR".Localize(), "TEXT_POPUP_MSG_SUBSCRIPTION_RESTORE_FAILED".Localize(), "OK".Localize());
            }
            HideScreen();
        });
    }
    #region IAP Subscription Buy methods;

    public void PurchaseProductAndRegister(string productID)
    {
        // Always takes the Android route, which requires WeChat.
        PurchaseProductAndRegister_Android(productID);
    }

    private void PurchaseProductAndRegister_iOS(string productID)
    {
        productIdToBuy = productID;

        FSEventManager.Instance.SendEvent("Subscribe Button Tapped", new Dictionary<string, object>() { { "subscription_type", productID } });
        PurchaseProduct(productIdToBuy);
    }

    private void PurchaseProductAndRegister_Android(string productID)
    {
        // Without WeChat the purchase never starts and only an error message is shown.
        bool IsWeChatInstalled = WeChatPluginAndroid.IsWeChatInstalled();
        if (IsWeChatInstalled)
        {
            productIdToBuy = productID;

            FSEventManager.Instance.SendEvent("Subscribe Button Tapped", new Dictionary<string, object>() { { "subscription_type", productID } });
            PurchaseProduct(productIdToBuy);
        }
        else
        {
            new MobileNativeMessage("Error".Localize(), "Please Install WeChat to use this feature".Localize(), "OK".Localize());
        }
    }

    public void OnButtonClick_MoreInfo()
    {
        ResourceLoader.instance.CreateAndShowPopup_MoreInfo();
        FSEventManager.Instance.SendEvent("More Info Tapped");
    }

    public void OnButtonClick_PurchaseTrial()
    {
        // Sets the preview state and closes the store without any payment.
        PurchasePreview();
        HideScreen();
    }


    public void OnButtonClick_Promocode()
    {
        // A successful promo entry closes the store; the second callback does nothing.
        ResourceLoader.instance.CreatePopup_PromoCodeEntry(() =>
        {
            HideScreen();
        },
        () =>
        {
        }
        );
    }


    public void PurchasePreview()
    {
        GameInitManager.instance.stateManager.appStateController.SetSubscriptionStateToPreview();
        FSEventManager.Instance.SendEvent("Purchase Preview Tapped");
    }

    private void PurchaseProduct(string productID)
    {
        // Null details lead to a reachability check and a store init before buying.
        IAPDetails productToBuy = GameIAPHandler.instance.GetIAPDetails(productID);

        if (productToBuy != null)
        {
            DebugExtension.LogFlow("PurchaseProduct product found:" + productID);
            StartPurchasing(productID);
        }
        else
        {
            DebugExtension.LogFlow("PurchaseProduct product not found:" + productID);

            NetworkReachability r = Application.internetReachability;
            // With no network, the init is not attempted.
            if (r == NetworkReachability.NotReachable)
            {
                new MobileNativeMessage("TEXT_HEADER_ERROR".Localize(), "TEXT_POPUP_MSG_CONNECTION_FAILED_APP_STORE".Localize(), "OK".Localize());
                return;
            }
            ScreenManager.instance.ShowLoadingPopup();
            GameIAPHandler.instance.Init((string error) =>
            {
                ScreenManager.instance.HideLoadingPopup();
                if (error == null)
                {
                    StartPurchasing(productID);
                }
                else
                {
                    new MobileNativeMessage("TEXT_HEADER_ERROR".Localize(), "TEXT_POPUP_MSG_CONNECTION_FAILED_APP_STORE".Localize(), "OK".Localize());
                }
            });
        }
    }


    public void StartPurchasing(string productID)
    {
        // The loading popup covers the whole purchase and is hidden as soon as the callback
        // starts.
        ScreenManager.instance.ShowLoadingPopup();
        GameIAPHandler.instance.PurchaseProduct(productID, (string error, string receipt, IAPDetails product) =>
        {
            Dictionary<string, object> eventProps = new Dictionary<string, object>();
            ScreenManager.instance.HideLoadingPopup();
            if (error != null)
            {
                string errorTmp = error;
                // The codes "-1" and "-2" show a generic localized failure; any other error text
                // is shown as received.
                if (error.Equals("-1") || error.Equals("-2"))
                {
                    errorTmp = "TEXT_POPUP_MSG_PURCHASE_FAILED".Localize();
                }
                new MobileNativeMessage("TEXT_HEADER_PURCHASE_ERROR".Localize(), errorTmp, "OK".Localize());
                eventProps["Status"] = 0;
                eventProps["Error"] = error;
            }
            else
            {
                eventProps["Status"] = 1;
                // Success events record price, store id and product type, while failures record
                // the raw error with Status 0.
                eventProps["price"] = product.Price;
                eventProps["product"] = product.StoreSpecificID;
                eventProps["productType"] = product.ProductType;
                Debug.LogWarning("PurchasedProduct:" + product.StoreSpecificID);

                // Registered users have their game state saved now; others are sent to
                // registration, whose success callback saves it.
                if (FSUserUtility.IsRegisteredUser(ParseUser.CurrentUser))
                {
                    //Already a registered user;
                    GameInitManager.instance.stateManager.appStateController.SaveGameUser();
                }
                else
                {
                    //LoginOption is skipped user created anonymously => SignIn;
                    SwitchToRegister();
                }
            }
            FSEventManager.Instance.SendEvent("Purchase Completed", eventProps);
            // Runs after success and failure alike, so the popup closes either way; registration
            // opens in its own popup.
            HideScreen();
        });
    }
    #endregion

    public void ShowScreen(string source)
    {
        // Stops other prompts, then moves the popup on screen and refreshes its prices and
        // heading.
        PromptManager.instance.StopPrompting();
        transform.localPosition = new Vector2(0, 0);
        SwitchToPurchaseDetails();
		GetDaysRemainingAndDisplayHeading();
        FSEventManager.Instance.SendEvent("Purchase Screen Shown", new Dictionary<string, object>() { { "source", source } });
    }

    public void HideScreen()
    {
        BookShelfScreenManager.instance.CanNavigate = true;
        // Refreshes the subscription status, passing "Library" as the source.
        GameSupportManagers.instance.introManager.UpdateSubscriptionStatus("Library");

        FSEventManager.Instance.SendEvent("Purchase Screen Dismissed");
        ResourceLoader.instance.DestroyPopup(gameObject);

        // Looks up the bundle name for the Subscription feature and unloads that file under
        // persistentDataPath/appassets after the popup is destroyed.
        string appassetsFile = GameInitManager.instance.stateManager.appStateController.GetAppAssetsBundleName(AppAssetFeature.Subscription.ToString());

        ILoadAssets.Unload(Application.persistentDataPath + "/appassets/" + appassetsFile, true);
    }


    public void OnUserCreation()
    {
        DebugExtension.LogFlow("OnUserCreation");
        Dictionary<string, object> props = new Dictionary<string, object>();
        props["page"] = "Library";
        props["source"] = "Purchase";
        FSEventManager.Instance.SendEvent("Registration After Skipping", props);

        // The product id is only logged; no purchase is resumed here.
        DebugExtension.LogFlow("OnUserCreation :PID" + productIdToBuy);
    }

    public void OnCancelRegister()
    {
        HideScreen();
    }

    public void SwitchToRegister()
    {
        // The cancel callback is empty, so cancelling registration leaves the game user unsaved.
        ResourceLoader.instance.CreatePopup_Register(
            () =>
            {
                GameInitManager.instance.stateManager.appStateController.SaveGameUser();
            }
        ,
            () =>
            {
            }
        );
    }
    #endregion

    #region UIUpdates;
    public void SwitchToPurchaseDetails()
    {
        SetUI();
    }
    #endregion

    #region UIHandling

    public void SetUI()
    {
        // Durations are in months and scale the one-month price into a list price for comparison.
        SetUIButtons_WithDetails(button_BuySubscription_Yearly, "autorenewable_oneyear", 12);
        SetUIButtons_WithDetails(button_BuySubscription_SixMonths, "autorenewable_sixmonth", 6);
        SetUIButtons_WithDetails(button_BuySubscription_Monthly, "autorenewable_onemonth", 1);
    }

    public void SetUIButtons_WithDetails(UIButton uiBtn, string productID, int Duration)
    {
        IAPDetails productDetails = GameIAPHandler.instance.GetIAPDetails(productID);
        // Buttons whose product has no store details are left as they were, neither activated nor
        // priced.
        if (productDetails != null)
        {
            IAPDetails monthlyProductDetails = GameIAPHandler.instance.GetIAPDetails("autorenewable_onemonth");
            uiBtn.gameObject.SetActive(true);

            SubscriptionBtnContentMngr btn = uiBtn.GetComponent<SubscriptionBtnContentMngr>();

            float cost = productDetails.GetCost();

            float monthCost = monthlyProductDetails.GetCost();
            // For example, a monthly cost of 10 with Duration 12 gives a list price of 120.
            float listCost = monthCost * Duration;
            float rndListCost = (float)Math.Round(listCost, 2);

            float discountPercentage = 0f;
            // The guard leaves the value at 0 when the list price is zero; otherwise it holds cost
            // over list cost rounded to two places, e.g. 90 / 120 = 0.75.
            if (listCost != 0)
                discountPercentage = (float)(Math.Round(cost / listCost, 2));

            // Each price shows the number followed by the product's currency symbol, with the list
            // price rounded to two places.
            btn.SetSellingPrice(cost + " " + productDetails.GetCostSymbol());
            btn.SetListPrice(rndListCost + " " + productDetails.GetCostSymbol());

            string subscriptionFiles = GameInitManager.instance.stateManager.appStateController.GetAppAssetsKeyName(AppAssetFeature.Subscription.ToString());

            // Only the page_A and page_B asset layouts show discount text.
            if (subscriptionFiles.Equals("page_A") || subscriptionFiles.Equals("page_B"))
                btn.SetDiscountPercentage(discountPercentage + " % OFF");
        }
    }
    #endregion
}
