/*
 * Typed view of an AudioResourcesAndroid Parse record. It holds an uploaded audio file, the words
 * tied to it, a user name and an accuracy value, and every property reads and writes the field
 * named in its attribute.
 */
using UnityEngine;
using Parse;

[ParseClassName("AudioResourcesAndroid")]
public class AudioResources: ParseObject
{
	public AudioResources ()
	{
	}
	
	[ParseFieldName("Name")]
	public string Name {
		get{
			return GetProperty<string>("Name");
		}
		set{
			SetProperty<string>(value,"Name");
		}
		
	}
	
	[ParseFieldName("resource")]
	public ParseFile resource{
		get{
			return GetProperty<ParseFile>("resource");
		}
		set{
			SetProperty<ParseFile>(value,"resource");
		}
		
	}
	
	
	[ParseFieldName("spokenWord")]
	public string spokenWord {
		get{
			return GetProperty<string>("spokenWord");
		}
		set{
			SetProperty<string>(value,"spokenWord");
		}
		
	}
	
	
	[ParseFieldName("wordtoSpeak")]
	public string wordtoSpeak {
		get{
			return GetProperty<string>("wordtoSpeak");
		}
		set{
			SetProperty<string>(value,"wordtoSpeak");
		}
		
	}
	
	
	[ParseFieldName("username")]
	public string username {
		get{
			return GetProperty<string>("username");
		}
		set{
			SetProperty<string>(value,"username");
		}
		
	}
	
	
	
	[ParseFieldName("wordDetected")]
	public string wordDetected {
		get{
			return GetProperty<string>("wordDetected");
		}
		set{
			SetProperty<string>(value,"wordDetected");
		}
		
	}
	
	/// <summary>
	/// Accuracy is kept as text, so a caller that needs a number must parse it.
	/// </summary>
	[ParseFieldName("accuracy")]
	public string accuracy {
		get{
			return GetProperty<string>("accuracy");
		}
		set{
			SetProperty<string>(value,"accuracy");
		}
		
	}
}
