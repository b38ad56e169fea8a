/*
 * Base for the platform purchase managers: it holds the product map, the host MonoBehaviour and
 * the pending init and purchase callbacks that subclasses fill and invoke, and it loads products
 * for the user's group from Parse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Parse;
using System.Collections;

public abstract class IAPManager
{
	protected Dictionary<string, IAPDetails> productIAPMap;
	
	protected MonoBehaviour mono;

	protected Action<string> initAction;

	protected Action<string, string, IAPDetails> purchaseAction;

	public abstract void Init(Action<string> onInit);

	public abstract bool IsInitialized();
	
	public abstract IAPDetails GetIAPDetails(string productID);

	public abstract void RestorePurchases(Action<bool> onComplete);

	public abstract void PurchaseProduct(string productID, Action<string, string, IAPDetails> k);


	/// <summary>
	/// A null error means success.
	/// </summary>
	public void OnInitComplete(string error = null)
	{
		Debug.Log("OnInitComplete:" + error);
		if (initAction != null)
		{
			initAction.Invoke(error);
		}
	}

	/// <summary>
	/// The continuation of FindAsync is queued onto the main thread through SceneLoom.Loom before
	/// the map or callback is touched. A failed query leaves the previous products in place and
	/// reports "error"; on success the map is rebuilt keyed by ID, a repeated ID keeping the last
	/// row.
	/// </summary>
	public void GetProductDetailsFromParse(Action<string> onComplete)
	{
		string group = GameInitManager.instance.stateManager.appStateController.GetUserGroup();
		var query = new ParseQuery<IAPDetails>().WhereEqualTo("UserGroup", group);
		query.FindAsync().ContinueWith(t =>
		{
			SceneLoom.Loom.QueueOnMainThread(() => {
				if (t.IsCompleted && t.Exception == null)
				{
					productIAPMap.Clear();

					IEnumerable<IAPDetails> iaps = t.Result;
					foreach (IAPDetails iap in iaps)
					{
						this.productIAPMap[iap.ID] = iap;
						string type = iap.ProductType;
					}
					if (onComplete != null)
					{
						onComplete(null);

					}
				}
				else if (onComplete != null)
				{
					onComplete("error");

				}
			});
		});
	}
}
