// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): logs what it was given; nothing is sent.
namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void SetUserBirthYear(int birthYear) { Debug.Log("[UnityAnalytics] birth year " + birthYear); }
		public static void SetUserId(string userId) { Debug.Log("[UnityAnalytics] user id " + userId); }
	}
}
