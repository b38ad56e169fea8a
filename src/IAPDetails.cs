/*
 * Typed view of a SubscriptionDetailsAndroid Parse record that describes a store product. Its
 * helpers split the price text into an amount and a currency, and turn the period text into a
 * subscription end date.
 */
using UnityEngine;
using System;
using Parse;

[ParseClassName("SubscriptionDetailsAndroid")]
public class IAPDetails: ParseObject
{
	/// <summary>
	/// A plain field with no Parse field name, so it is not part of the saved record and starts
	/// false.
	/// </summary>
	private bool availableToPurchase = false;
	
	public IAPDetails ()
	{
	}
	
	[ParseFieldName("ID")]
	public string ID {
		get{
			return GetProperty<string>("ID");
		}
		set{
			SetProperty<string>(value,"ID");
		}
		
	}
	
	[ParseFieldName("StoreSpecificID")]
	public string StoreSpecificID {
		get{
			return GetProperty<string>("StoreSpecificID");
		}
		set{
			SetProperty<string>(value,"StoreSpecificID");
		}
		
	}
	
	[ParseFieldName("ProductType")]
	public string ProductType {
		get{
			return GetProperty<string>("ProductType");
		}
		set{
			SetProperty<string>(value,"ProductType");
		}
		
	}
	
	[ParseFieldName("StoriesAllowedLifetime")]
	public int StoriesAllowedLifetime {
		get{
			return GetProperty<int>("StoriesAllowedLifetime");
		}
		set{
			SetProperty<int>(value,"StoriesAllowedLifetime");
		}
		
	}
	
	[ParseFieldName("StoriesAllowedPerDay")]
	public int StoriesAllowedPerDay {
		get{
			return GetProperty<int>("StoriesAllowedPerDay");
		}
		set{
			SetProperty<int>(value,"StoriesAllowedPerDay");
		}
		
	}
	
	[ParseFieldName("SubscriptionPeriod")]
	public string SubscriptionPeriod {
		get{
			return GetProperty<string>("SubscriptionPeriod");
		}
		set{
			SetProperty<string>(value,"SubscriptionPeriod");
		}
		
	}
	
	[ParseFieldName("Details")]
	public string Details {
		get{
			return GetProperty<string>("Details");
		}
		set{
			SetProperty<string>(value,"Details");
		}
		
	}
	
	[ParseFieldName("Price")]
	public string Price {
		get{
			return GetProperty<string>("Price");
		}
		set{
			SetProperty<string>(value,"Price");
		}
		
	}
	
	public bool AvailableToPurchase{
		get{
			return availableToPurchase;
		}
		set{
			availableToPurchase = value;
		}
	}
	
	
	public int GetCost()
	{
		int cost = 0;
		// Price is expected as an amount and a symbol split by one space, so "30 RMB" gives cost
		// 30 and symbol RMB. Any other shape gives 0 and the default RMB.
		string[] strArr = Price.Split(' ');
		if(strArr.Length == 2){
			int.TryParse(strArr[0],out cost);
		}
		return cost;
	}
	
	public string GetCostSymbol()
	{
		string symbol = "RMB";
		string[] strArr = Price.Split(' ');
		if(strArr.Length == 2)
		{
			symbol = strArr[1];
		}
		return symbol;
	}
	public DateTime GetDurationDate(DateTime currentDate)
	{
		DateTime durationDate = currentDate;
		// A subscription still running is extended from its current end, while an expired one
		// starts from now. Days, then months, then years are added.
		if(DateTime.Compare(DateTime.UtcNow,currentDate) > 0){
			durationDate = DateTime.UtcNow;
		}
		durationDate = durationDate.AddDays(GetDays());
		durationDate = durationDate.AddMonths(GetMonths());
		durationDate = durationDate.AddYears(GetYears());
		
		return durationDate;
	}
	
	public int GetYears()
	{
		int years = 0;
		string duration = SubscriptionPeriod.ToLower();
		// The period holds one unit, so "3m" gives GetMonths 3, while GetYears and GetDays cannot
		// parse "3m" and return 0.
		if(duration.EndsWith("y")){
			duration = duration.Replace("y",string.Empty).Trim();
		}
		int.TryParse(duration,out years);
		return years;
	}
	
	public int GetMonths()
	{
		int months = 0;
		string duration = SubscriptionPeriod.ToLower();
		if(duration.EndsWith("m")){
			duration = duration.Replace("m",string.Empty).Trim();
		}
		int.TryParse(duration,out months);
		return months;
	}
	
	public int GetDays()
	{
		int days = 0;
		string duration = SubscriptionPeriod.ToLower();
		if(duration.EndsWith("d")){
			duration = duration.Replace("d",string.Empty).Trim();
		}
		int.TryParse(duration,out days);
		return days;
	}
}
