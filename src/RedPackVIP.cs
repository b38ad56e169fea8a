/*
 * Maps the Parse class "RedPackVIP" to a typed object. Each property reads and writes the field
 * named in its ParseFieldName attribute, using the same key for both the getter and the setter.
 */
using UnityEngine;
using Parse;
using UnityEngine.UI;
using SmartLocalization;

[ParseClassName("RedPackVIP")]
public class RedPackVIP : ParseObject  {

	public RedPackVIP ()
	{

	}

	[ParseFieldName("VIPKey")]
	public string VIPKey
	{
		get { return GetProperty<string>("VIPKey"); }
		set { SetProperty<string>(value, "VIPKey"); }
	}

	[ParseFieldName("UserName")]
	public string UserName
	{
		get { return GetProperty<string>("UserName"); }
		set { SetProperty<string>(value, "UserName"); }
	}

	[ParseFieldName("NoOfTokens")]
	public int NoOfTokens
	{
		get { return GetProperty<int>("NoOfTokens"); }
		set { SetProperty<int>(value, "NoOfTokens"); }
	}

	/// <summary>
	/// No code ties NoOfTokensRedeemed to NoOfTokens, so any int, including a value above
	/// NoOfTokens, can be stored.
	/// </summary>
	[ParseFieldName("NoOfTokensRedeemed")]
	public int NoOfTokensRedeemed
	{
		get { return GetProperty<int>("NoOfTokensRedeemed"); }
		set { SetProperty<int>(value, "NoOfTokensRedeemed"); }
	}

	[ParseFieldName("InstalledUsers")]
	public string InstalledUsers
	{
		get { return GetProperty<string>("InstalledUsers"); }
		set { SetProperty<string>(value, "InstalledUsers"); }
	}



}
