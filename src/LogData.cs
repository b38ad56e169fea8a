/*
 * Typed view of a LogDataAndroid Parse record that pairs a user name with an uploaded data file.
 */
using UnityEngine;
using Parse;

[ParseClassName("LogDataAndroid")]
public class LogData : ParseObject
{
	public LogData ()
	{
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
	
	[ParseFieldName("Data")]
	public ParseFile Data {
		get{
			return GetProperty<ParseFile>("Data");
		}
		set{
			SetProperty<ParseFile>(value,"Data");
		}
		
	}
}
