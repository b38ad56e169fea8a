using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UserStateManagement
{
	public class JsonHelper
	{
		private Dictionary<string, object> dic;
		
		public object Deserialize(string json)
		{
			return ToObject(JToken.Parse(json));
		}
		
		private object ToObject(JToken token)
		{
			switch (token.Type)
			{
			case JTokenType.Object:
				return token.Children<JProperty>()
					.ToDictionary(prop => prop.Name,
					              prop => ToObject(prop.Value));
			
			case JTokenType.Array:
				return token.Select(ToObject).ToList();
			
			default:
				return ((JValue)token).Value;
			}
		}
		
		/// <summary>
		/// Reads the json key values of persistent or streaming assets folder.
		/// </summary>
		/// <returns>The and deserialize json.</returns>
		/// <param name="jsonPath">Json path.</param>
		/// <param name="isEncrypted">If set to <c>true</c> is encrypted.</param>
		public Dictionary<string, object> ReadAndDeserializeJson (string jsonPath, bool isEncrypted)
		{
			try {
				string contents = FileUtils.ReadContent (jsonPath, isEncrypted);
				object obj = Deserialize (contents);
				dic = obj as Dictionary<string, object>;
			} catch (Exception) {
				dic = new Dictionary<string,object> ();
			}
			return dic.ToDictionary (entry => entry.Key,
				entry => entry.Value);
		}
		
		/// <summary>
		/// Saves the keyvalues of persistent and streaming assets jsons after modification.
		/// This can be used by engine JSON clients to modify the read only key values.
		/// </summary>
		/// <param name="jsonPath">Json path.</param>
		/// <param name="encode">If set to <c>true</c> encode.</param>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void SaveData (string jsonPath, bool encode, string key, object value)
		{
			dic [key] = value;
			string jsonString = JsonConvert.SerializeObject (dic, Formatting.Indented);
			FileUtils.WriteContent (jsonString, jsonPath, encode);
		}
	}
}
