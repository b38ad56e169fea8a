/*
 * Shows a float, rounded to two decimals, in an optional Text field.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UpdateValue : MonoBehaviour {
	public Text text;
	
	public void UpdateText( float _value  ){
		if(text!=null){
			text.text = Math.Round(_value,2).ToString();
		}
	}
}
