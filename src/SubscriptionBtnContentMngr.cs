/*
 * Fills the four text labels of one subscription option button from strings the caller has already
 * formatted; each setter copies its argument into its label unchanged, with no price parsing or
 * percentage maths.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionBtnContentMngr : MonoBehaviour
{
    [SerializeField]
    private Sprite sprite_BestVal;

    [SerializeField]
    private Sprite sprite_Normal;

    public Text text_PeriodOfSubscription;
    public Text text_originalPrice;
    public Text text_discountedPrice;
    public Text text_discountPercentage;

	public void SetPeriodOfSubscription(string subscriptionPeriod)
	{
		this.text_PeriodOfSubscription.text = subscriptionPeriod;
	}

	public void SetListPrice(string originalPrice)
	{
		this.text_originalPrice.text = originalPrice;
	}

	public void SetSellingPrice(string discountedPrice)
	{
		this.text_discountedPrice.text = discountedPrice;
	}

	public void SetDiscountPercentage(string discountedPercentage)
	{
		this.text_discountPercentage.text = discountedPercentage;
	}
}
