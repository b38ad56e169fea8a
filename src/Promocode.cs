/*
 * Typed view of a Promocode Parse record holding a code, its subscription dates, a duration text,
 * a used flag and the redeeming user's name and mobile. Its helpers turn the duration into an end
 * date counted from now.
 */
using UnityEngine;
using System;
using Parse;

[ParseClassName("Promocode")]
public class Promocode: ParseObject
{
	public Promocode ()
	{
	}
	
	[ParseFieldName("Code")]
	public string Code {
		get{
			return GetProperty<string>("Code");
		}
		set{
			SetProperty<string>(value,"Code");
		}
		
	}
	
	[ParseFieldName("SubscriptionStartDate")]
	public DateTime SubscriptionStartDate {
		get{
			return GetProperty<DateTime>("SubscriptionStartDate");
		}
		set{
			SetProperty<DateTime>(value,"SubscriptionStartDate");
		}
		
	}
	
	[ParseFieldName("SubscriptionEndDate")]
	public DateTime SubscriptionEndDate {
		get{
			return GetProperty<DateTime>("SubscriptionEndDate");
		}
		set{
			SetProperty<DateTime>(value,"SubscriptionEndDate");
		}
		
	}
	
	
	
	[ParseFieldName("Duration")]
	public string Duration {
		get{
			return GetProperty<string>("Duration");
		}
		set{
			SetProperty<string>(value,"Duration");
		}
		
	}
	
	
	[ParseFieldName("Used")]
	public bool Used {
		get{
			return GetProperty<bool>("Used");
		}
		set{
			SetProperty<bool>(value,"Used");
		}
		
	}
	
	
	[ParseFieldName("UserName")]
	public string UserName {
		get{
			return GetProperty<string>("UserName");
		}
		set{
			SetProperty<string>(value,"UserName");
		}
		
	}
	
	
	[ParseFieldName("Mobile")]
	public string Mobile {
		get{
			return GetProperty<string>("Mobile");
		}
		set{
			SetProperty<string>(value,"Mobile");
		}
		
	}
	
	public DateTime GetDurationDate()
	{
		// Counts from the current UTC time, not from the stored start date. For Duration "1y" the
		// result is one year from now, since the day and month parts parse to 0.
		DateTime durationDate = DateTime.UtcNow;
		durationDate = durationDate.AddDays(GetDays());
		durationDate = durationDate.AddMonths(GetMonths());
		durationDate = durationDate.AddYears(GetYears());
		
		return durationDate;
	}
	
	public int GetYears()
	{
		int years = 0;
		// Lower-casing lets "6M" match the m suffix. A value with no unit letter, such as "6",
		// parses as 6 in all three helpers.
		string duration = Duration.ToLower();
		if(duration.EndsWith("y")){
			duration = duration.Replace("y",string.Empty).Trim();
		}
		int.TryParse(duration,out years);
		return years;
	}
	
	public int GetMonths()
	{
		int months = 0;
		string duration = Duration.ToLower();
		if(duration.EndsWith("m")){
			duration = duration.Replace("m",string.Empty).Trim();
		}
		int.TryParse(duration,out months);
		return months;
	}
	
	public int GetDays()
	{
		int days = 0;
		string duration = Duration.ToLower();
		if(duration.EndsWith("d")){
			duration = duration.Replace("d",string.Empty).Trim();
		}
		int.TryParse(duration,out days);
		return days;
	}
}
