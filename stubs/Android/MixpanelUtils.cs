// Stand-in for the game's Java helper MixpanelUtils: nothing is sent; each call appends a line to
// mixpanel.log under persistentDataPath and logs it.
using System;
using System.IO;
using UnityEngine;

namespace AndroidPlugins
{
	public class MixpanelUtils
	{
		public void mixpanelSetToken(Activity activity, string token) { Write("mixpanel", "set token"); }
		public void mixpanelSetPushToken(Activity activity, string pushToken) { Write("mixpanel", "set push token"); }
		public void mixpanelTrack(Activity activity, string eventName) { Write("mixpanel", "track " + eventName); }
		public void mixpanelTrackWithProps(Activity activity, string eventName, string propsKeys, string propsValues) { Write("mixpanel", "track " + eventName + " keys=" + propsKeys + " values=" + propsValues); }
		public void mixpanelSetSuperProperties(Activity activity, string propsKeys, string propsValues) { Write("mixpanel", "super properties keys=" + propsKeys + " values=" + propsValues); }
		public void mixpanelUpdateProfile(Activity activity, string distinctId, string propsKeys, string propsValues) { Write("mixpanel", "profile " + distinctId + " keys=" + propsKeys + " values=" + propsValues); }

		/// <summary>Appends the line to NAME.log in the data folder and logs it.</summary>
		internal static void Write(string name, string line)
		{
			File.AppendAllText(Path.Combine(Application.persistentDataPath, name + ".log"), DateTime.UtcNow.ToString("o") + " " + line + Environment.NewLine);
			Debug.Log("[" + name + "] " + line);
		}
	}
}
