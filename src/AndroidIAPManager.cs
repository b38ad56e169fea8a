/*
 * Android purchase flow: product details are loaded from Parse into the inherited product map, a
 * purchase hands a JSON order description to WechatPaymentUtils, and the result comes back later
 * through OnPurchaseComplete. The product being bought is kept in productToBuy between those two
 * calls, so a purchase must be started with PurchaseProduct before its completion is reported. A
 * success code extends the stored subscription dates and records the purchase in the user profile.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class AndroidIAPManager : IAPManager
{
	/// <summary>
	/// Set by PurchaseProduct and read when the payment result arrives; null when the requested ID
	/// was not in the map.
	/// </summary>
	private IAPDetails productToBuy;

	public AndroidIAPManager(MonoBehaviour mono)
	{
		this.mono = mono;
		productIAPMap = new Dictionary<string, IAPDetails>();
    }

    public override void Init(Action<string> onInit)
    {
		Debug.Log("AndroidIAPManagerInit");
	    initAction = onInit;
        // Counts as initialized once the map holds at least one product, so a query that returned
        // nothing makes each Init query again; an initialized manager reports success at once with
        // a null error.
        if (IsInitialized())
        {
            OnInitComplete();
            return;
        }
		GetProductDetailsFromParse((string error) =>
		{
			OnInitComplete(error);
		}
		);
    }

    public override bool IsInitialized()
    {
        return productIAPMap.Keys.Count > 0;
    }

	public override IAPDetails GetIAPDetails(string productID)
	{
		if(productIAPMap.ContainsKey(productID))
		{
			return productIAPMap[productID];
		}
		return null;
	}

    public override void RestorePurchases(Action<bool> onComplete)
    {
		
    }


	public override void PurchaseProduct(string productID, Action<string, string, IAPDetails> k)
	{
		productToBuy = GetIAPDetails(productID);
		purchaseAction = k;

		if(productToBuy != null)
		{
		    Debug.Log("PurchaseProduct0");
			WechatPaymentUtils.PurchaserProduct(GenarateJsonData(productToBuy));
		}
        else
        {
            Debug.Log("PurchaseProduct1");
            k("error", null, productToBuy);
        }
	}

	public void OnPurchaseComplete(string errorcode)
	{
		Debug.Log("OnPurchaseComplete "+errorcode);
		// The code "0" is treated as success; any other code is passed to the callback as the
		// error, and the receipt argument is always the fixed text "no receipt".
		if(errorcode.Equals("0"))
		{
            UpdateSubscriptionStateFromProduct(productToBuy);
		}
			
		if (purchaseAction != null)
		{
			purchaseAction.Invoke(errorcode.Equals("0")?null : errorcode, "no receipt", productToBuy);
		}
	}

    public void UpdateSubscriptionStateFromProduct(IAPDetails iapDetails)
    {
		// The current end date is extended by the product's duration and passed as the second
		// argument, while the stored start date is passed back unchanged as the first.
		DateTime start = GameInitManager.instance.stateManager.appStateController.GetSubscriptionEndDate();
		DateTime end = GameInitManager.instance.stateManager.appStateController.GetSubscriptionStartDate();

		start = iapDetails.GetDurationDate(start);

		GameInitManager.instance.stateManager.appStateController.SetSubscriptionDateFromReceipt(end, start);

		var info = new Dictionary<string, object>();
		info["purchased"] = iapDetails.ID;
	    info["purchased_date"] = DateTime.UtcNow.ToString();
		FSEventManager.Instance.UpdateProfile(info);
	}


	private string GenarateJsonData(IAPDetails iap)
	{
		// Cost, cost symbol and the product Details text come from the IAPDetails; the remaining
		// fields are fixed literals.
		Dictionary<string, object> info = new Dictionary<string, object>()
		{
			{"total_fee",iap.GetCost()},
			{"device_info","Unity"},
			{"body",iap.Details},
			{"detail",iap.Details},
			{"attach","Please mail it by Shunfeng"},
			{"fee_type",iap.GetCostSymbol()},
			{"goods_tag","No discount"},
			{"scene_info",new Dictionary<string, object>()
				{
					{"store_id","12312"},
					{"store_name","Wechat Pay"}
				}
			}
		};

		string json = JsonConvert.SerializeObject(info);

		Debug.Log ("GenarateJsonData:" + json);
		return json;
	}
}
