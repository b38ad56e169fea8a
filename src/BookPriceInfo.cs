/*
 * Typed view of a BookPriceInfoAndroid Parse record that links a book code and a user group to an
 * in-app purchase product ID, each property backed by the field named in its attribute.
 */
using UnityEngine;
using Parse;

[ParseClassName("BookPriceInfoAndroid")]
public class BookPriceInfo : ParseObject
{
	public BookPriceInfo ()
	{
	}
	
	[ParseFieldName("BookCode")]
	public string BookCode {
		get{
			return GetProperty<string>("BookCode");
		}
		set{
			SetProperty<string>(value,"BookCode");
		}
		
	}
	
	[ParseFieldName("UserGroup")]
	public string UserGroup {
		get{
			return GetProperty<string>("UserGroup");
		}
		set{
			SetProperty<string>(value,"UserGroup");
		}
		
	}
	
	[ParseFieldName("IAPProductID")]
	public string IAPProductID {
		get{
			return GetProperty<string>("IAPProductID");
		}
		set{
			SetProperty<string>(value,"IAPProductID");
		}
	}
}
