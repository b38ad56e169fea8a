// Stand-in for the game's Java helper AndroidUtils: the APK's assets are the repository's StreamingAssets
// folder (copied or read from there); share requests are logged, and answered done through UnitySendMessage
// to IntroManager.OnShareCompleted (the scene object introManager), as the share sheet does once closed.
using System.IO;
using System.Linq;
using UnityEngine;

namespace AndroidPlugins
{
	public class AndroidUtils
	{
		const string BuildNumber = "1";
		public const string ShareReceiver = "introManager", ShareCallback = "OnShareCompleted";

		static string Asset(string resName) { return Path.Combine(Application.streamingAssetsPath, resName); }

		/// <summary>Copies the asset file, or the asset folder with everything under it, to destPath.</summary>
		public void copyFileOrDir(Activity activity, string resName, string destPath)
		{
			string src = Asset(resName);
			if (Directory.Exists(src)) CopyDir(src, destPath);
			else if (File.Exists(src))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destPath)));
				File.Copy(src, destPath, true);
			}
			else Debug.LogError("[AndroidUtils] no asset " + resName);
		}

		static void CopyDir(string src, string dest)
		{
			Directory.CreateDirectory(dest);
			foreach (string f in Directory.GetFiles(src)) File.Copy(f, Path.Combine(dest, Path.GetFileName(f)), true);
			foreach (string d in Directory.GetDirectories(src)) CopyDir(d, Path.Combine(dest, Path.GetFileName(d)));
		}

		public string readFromAssetsFile(string resName, Activity activity)
		{
			string src = Asset(resName);
			return File.Exists(src) ? File.ReadAllText(src) : null;
		}

		/// <summary>The names of the folders inside the asset folder resName.</summary>
		public string[] getAllDirs(Activity activity, string resName)
		{
			string src = Asset(resName);
			return Directory.Exists(src) ? Directory.GetDirectories(src).Select(Path.GetFileName).OrderBy(n => n).ToArray() : new string[0];
		}

		public string getAppVersion(Activity activity) { return Application.version; }
		public string getBuildNumber(Activity activity) { return BuildNumber; }

		public void shareSimpleText(Activity activity, string text) { Share(text, null, null); }
		public void shareTextWithImage(Activity activity, string text, string imagePath) { Share(text, imagePath, null); }
		public void shareTextWithLink(Activity activity, string text, string url) { Share(text, null, url); }
		public void shareTextImageWithLink(Activity activity, string text, string imagePath, string url) { Share(text, imagePath, url); }

		static void Share(string text, string imagePath, string url)
		{
			Debug.Log("[Share] text=" + text + (imagePath == null ? "" : " image=" + imagePath) + (url == null ? "" : " link=" + url));
			UnityPlayer.UnitySendMessage(ShareReceiver, ShareCallback, "done");
		}
	}
}
