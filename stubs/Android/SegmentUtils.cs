// Stand-in for the game's Java helper SegmentUtils: nothing is sent; each call appends a line to
// segment.log under persistentDataPath and logs it.
namespace AndroidPlugins
{
	public class SegmentUtils
	{
		public void analyticsSetToken(Activity activity, string token) { MixpanelUtils.Write("segment", "set token"); }
		public void analyticsTrack(Activity activity, string eventName) { MixpanelUtils.Write("segment", "track " + eventName); }
		public void analyticsTrackWithProps(Activity activity, string eventName, string propsKeys, string propsValues) { MixpanelUtils.Write("segment", "track " + eventName + " keys=" + propsKeys + " values=" + propsValues); }
		public void analyticsUpdateProfile(Activity activity, string distinctId, string propsKeys, string propsValues) { MixpanelUtils.Write("segment", "profile " + distinctId + " keys=" + propsKeys + " values=" + propsValues); }
	}
}
