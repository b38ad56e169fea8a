/*
 * Scene-persistent singleton that picks the platform purchase manager and forwards each purchase
 * request to it. On an iPhone player it uses IOSIAPManager, on any other platform
 * AndroidIAPManager. It also routes the callbacks that only one of them understands: payment
 * results go to the Android manager and receipt validation to the iOS one.
 */
using System;
using UnityEngine;

public class GameIAPHandler : MonoBehaviour {

    public static GameIAPHandler instance;
    private IAPManager iapManager;
	
	public GameIAPHandler () {}

	private void MakeSingleton()
	{
		// The first instance builds its manager and survives scene loads; a later one removes only
		// this component, leaving its GameObject in place.
		if (instance == null)
		{
			instance = this;
			Initialize ();
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(this);
		}
	}

    void Awake()
    {
        MakeSingleton();
    }

    public void Initialize()
    {
        iapManager = Application.platform == RuntimePlatform.IPhonePlayer ? (IAPManager)new IOSIAPManager(this) : new AndroidIAPManager(this);
    }

	public bool IsInitialized()
	{
		return iapManager.IsInitialized();
	}

	public void Init(Action<string> k)
	{
		iapManager.Init(k);
	}

    public void RestorePurchases(Action<bool> onComplete)
    {
        // Before the product list has loaded, restore reports false at once without reaching the
        // manager.
        if (!IsInitialized())
        {
            onComplete(false);
            return;
        }
        iapManager.RestorePurchases(onComplete);
    }

	public IAPDetails GetIAPDetails(string productId)
	{
		return iapManager.GetIAPDetails(productId);
	}

	public void PurchaseProduct(string productID, Action<string, string, IAPDetails> k)
	{
		iapManager.PurchaseProduct(productID, k);
	}

	public void WechatPaymentCallback(string errorCode)
	{
		// An exact type comparison, so on an iPhone player the payment result is ignored.
		if(iapManager.GetType() == typeof(AndroidIAPManager))
		{
			AndroidIAPManager am = (AndroidIAPManager)iapManager;
			am.OnPurchaseComplete(errorCode);
		}
	}

    public void ValidateAppReceiptIfExist()
    {
        if (iapManager.GetType() == typeof(IOSIAPManager))
        {
            IOSIAPManager im = (IOSIAPManager)iapManager;
            im.ValidateAppReceiptIfExist();
        }
    }
}

/// <summary>
/// Product identifiers for four auto-renewing durations, each as a generic name and a
/// store-specific ID.
/// </summary>
public class IAPConsts
{
    //Common
    public const string kGenericIDAutoRenewOneWeek = "autorenewable_oneweek";
    public const string kGenericIDAutoRenewOneMonth = "autorenewable_onemonth";
    public const string kGenericIDAutoRenewSixMonth = "autorenewable_sixmonth";
    public const string kGenericIDAutoRenewOneYear = "autorenewable_oneyear";

	public const string kStoreSpecificIDAutoRenewOneWeek = "com.evdabex.chongchongeats.1week";
	public const string kStoreSpecificIDAutoRenewOneMonth = "com.evdabex.chongchongeats.1month";
	public const string kStoreSpecificIDAutoRenewSixMonth = "com.evdabex.chongchongeats.6months";
	public const string kStoreSpecificIDAutoRenewOneYear = "com.evdabex.chongchongeats.1year";
}
