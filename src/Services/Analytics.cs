/*
 * Hands analytics events and profile updates to the Mixpanel plugin (MixpanelAndroidUtils). The
 * plugin takes properties as two strings: the keys and the values, each a JSON array, in the same
 * order. A profile is the current Parse user's (by object id), else the device's.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Parse;
using UnityEngine;

namespace GameState
{
	public class Analytics
	{
		public static readonly Analytics instance = new Analytics();

		/// <summary>Tracks the event, with its properties when there are any (null is none).</summary>
		public void SendEvent(string name, Dictionary<string, object> properties)
		{
			if (properties == null || properties.Count == 0)
			{
				MixpanelAndroidUtils.mixpanelTrack(name);
			}
			else
			{
				MixpanelAndroidUtils.mixpanelTrackWithProps(name, Keys(properties), Values(properties));
			}
		}

		public void updateProfile(Dictionary<string, object> properties)
		{
			ParseUser user = ParseUser.CurrentUser;
			string distinctId = user != null && user.ObjectId != null ? user.ObjectId : SystemInfo.deviceUniqueIdentifier;
			MixpanelAndroidUtils.mixpanelUpdateProfile(distinctId, Keys(properties), Values(properties));
		}

		private static string Keys(Dictionary<string, object> properties)
		{
			return JsonConvert.SerializeObject(properties.Keys.ToList());
		}

		private static string Values(Dictionary<string, object> properties)
		{
			return JsonConvert.SerializeObject(properties.Values.ToList());
		}
	}
}
