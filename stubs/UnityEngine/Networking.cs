// Stand-in for Unity's WWW, WWWForm and UnityEngine.Networking.UnityWebRequest. file:// URLs read the
// file; a host that a local replacement has registered (Web.Handle) is answered in process; any other
// host fails as an unreachable network would: no request leaves this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	/// <summary>The replacements of outside HTTP services: host → handler (method, url, form fields) → (status, body).</summary>
	public static class Web
	{
		static readonly Dictionary<string, Func<string, Uri, Dictionary<string, string>, (int, byte[])>> handlers = new Dictionary<string, Func<string, Uri, Dictionary<string, string>, (int, byte[])>>(StringComparer.OrdinalIgnoreCase);
		public static void Handle(string host, Func<string, Uri, Dictionary<string, string>, (int, byte[])> handler) { handlers[host] = handler; }

		internal static (byte[] body, string error) Request(string url, WWWForm form)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return (new byte[0], "Malformed URL: " + url);
			if (uri.IsFile)
			{
				string path = Uri.UnescapeDataString(uri.LocalPath);
				return File.Exists(path) ? (File.ReadAllBytes(path), null) : (new byte[0], "404 Not Found");
			}
			if (handlers.TryGetValue(uri.Host, out var handler))
			{
				var (status, body) = handler(form == null ? "GET" : "POST", uri, form == null ? new Dictionary<string, string>() : form.fields);
				return (body, status >= 400 ? status + " Error" : null);
			}
			Debug.Log("[Web] no route to " + uri.Host);
			return (new byte[0], "Cannot resolve destination host");
		}
	}

	public class WWWForm
	{
		internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string name, string value) { fields[name] = value; }
		public void AddField(string name, int value) { fields[name] = value.ToString(); }
		/// <summary>
		/// The bytes become a base64 text field in this stub, whereas Unity sends them as a
		/// multipart file part.
		/// </summary>
		public void AddBinaryData(string name, byte[] data, string fileName = null, string mimeType = null) { fields[name] = Convert.ToBase64String(data); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); } }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		public string url { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public override bool keepWaiting { get { return false; } }
		public WWW(string url) : this(url, (WWWForm)null) { }
		/// <summary>
		/// The request runs to completion inside the constructor, so isDone is always true here;
		/// Unity's WWW fetches in the background.
		/// </summary>
		public WWW(string url, WWWForm form) { this.url = url; var r = Web.Request(url, form); bytes = r.body; error = r.error; }
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType type)
		{
			if (error != null) return null;
			string path = Path.Combine(Path.GetTempPath(), "www-" + Guid.NewGuid().ToString("N") + ".wav");
			File.WriteAllBytes(path, bytes);
			AudioClip clip = AudioClip.FromFile(path);
			File.Delete(path);
			clip.name = Path.GetFileNameWithoutExtension(url);
			return clip;
		}
		public AudioClip GetAudioClip(bool threeD = false) { return GetAudioClip(threeD, false, AudioType.WAV); }
		public void Dispose() { }
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public byte[] data { get; internal set; } = new byte[0];
		public string text { get { return Encoding.UTF8.GetString(data); } }
	}

	public class UnityWebRequest : IDisposable
	{
		readonly WWWForm form;
		public string url { get; set; }
		public string method { get; set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }
		public bool isNetworkError { get { return error != null; } }
		/// <summary>
		/// Always false in this stub, unlike Unity, where a response code of 400 or above sets it;
		/// here such a status comes back as an error string, so isNetworkError is true.
		/// </summary>
		public bool isHttpError { get { return false; } }
		public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
		UnityWebRequest(string url, string method, WWWForm form) { this.url = url; this.method = method; this.form = form; }
		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", null); }
		public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest(uri, "POST", formData ?? new WWWForm()); }
		public AsyncOperation SendWebRequest()
		{
			var r = Web.Request(url, form);
			downloadHandler.data = r.body; error = r.error; isDone = true;
			return new AsyncOperation();
		}
		public AsyncOperation Send() { return SendWebRequest(); }
		public void Dispose() { }
	}
}
