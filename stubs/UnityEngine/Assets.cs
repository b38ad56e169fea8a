// Stand-in for Unity's assets: Sprite, Texture2D, RenderTexture, Graphics, AudioClip, TextAsset,
// Resources (reads the repository's Resources/ folder) and AssetBundle (a bundle is a folder of files).
// Art is a blank placeholder of the file's size; a clip's length comes from its WAV header.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Assets keep names, sizes and lengths, but images and clips are never decoded, so pixel data,
	/// sprite geometry and audio samples differ from what Unity would load.
	/// </summary>
	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		Color[] pixels;
		internal byte[] encoded;
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public Texture2D(int width, int height) { Resize(width, height); }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
		public bool Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; return true; }
		public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		/// <summary>
		/// Unlike Unity, which blends the four nearest pixels, this returns the one pixel at the
		/// truncated, clamped coordinate.
		/// </summary>
		public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * width), (int)(v * height)); }
		public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
		/// <summary>
		/// ReadPixels and Apply do nothing here, whereas Unity's ReadPixels copies from the active
		/// render target and Apply uploads the pixels to the GPU.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		/// <summary>Keeps the bytes it was given and reads the size from a PNG header.</summary>
		public bool LoadImage(byte[] data)
		{
			encoded = data;
			// Only a PNG header sets the size, so a JPEG keeps the texture's current size, and any
			// non-empty data counts as loaded; Unity decodes both formats and returns false on
			// data it can't read.
			if (data != null && data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
				Resize(BigEndian(data, 16), BigEndian(data, 20));
			return data != null && data.Length > 0;
		}
		static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }
		/// <summary>A valid PNG of this texture's size (its pixels are not drawn: a blank image).</summary>
		public byte[] EncodeToPNG() { return Png.Blank(width, height); }
		/// <summary>
		/// Gives PNG bytes and ignores quality, unlike Unity, which encodes a JPEG.
		/// </summary>
		public byte[] EncodeToJPG(int quality = 75) { return EncodeToPNG(); }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public static RenderTexture GetTemporary(int width, int height, int depth = 0) { return new RenderTexture(width, height, depth); }
		public static void ReleaseTemporary(RenderTexture t) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		/// <summary>
		/// Ignores pivot and pixelsPerUnit, always using 100 pixels per unit centred at zero,
		/// unlike Unity's sprite bounds.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0)); } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
		}
		internal static Sprite Blank(string name, int w = 2, int h = 2)
		{
			var s = Create(new Texture2D(w, h) { name = name }, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
			s.name = name;
			return s;
		}
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
	}

	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
	public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20, AUDIOQUEUE = 21 }

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public int samples { get { return (int)(length * frequency); } }
		public int frequency { get { return 16000; } }
		public int channels { get { return 1; } }
		public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
		internal static AudioClip Silent(string name, float length) { return new AudioClip { name = name, length = length }; }
		/// <summary>A clip from a file: its length from a WAV header, else one second.</summary>
		internal static AudioClip FromFile(string path)
		{
			float len = 1f;
			try
			{
				byte[] d = File.ReadAllBytes(path);
				if (d.Length > 44 && d[0] == 'R' && d[8] == 'W')
				{
					int byteRate = BitConverter.ToInt32(d, 28);
					if (byteRate > 0) len = (float)(d.Length - 44) / byteRate;
				}
			}
			catch (IOException) { }
			return Silent(Path.GetFileNameWithoutExtension(path), len);
		}
		public bool LoadAudioData() { return true; }
		public void UnloadAudioData() { }
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public byte[] bytes { get; private set; }
		public TextAsset() : this("") { }
		public TextAsset(string text) { this.text = text; bytes = System.Text.Encoding.UTF8.GetBytes(text); }
		internal static TextAsset FromFile(string path)
		{
			byte[] b = File.ReadAllBytes(path);
			return new TextAsset(File.ReadAllText(path)) { bytes = b, name = Path.GetFileNameWithoutExtension(path) };
		}
	}

	/// <summary>Loads an asset file by its kind: a view file is a prefab, then text, images and clips.</summary>
	internal static class AssetFiles
	{
		static readonly string[] images = { ".png", ".jpg", ".jpeg" }, clips = { ".wav", ".mp3", ".ogg" }, texts = { ".txt", ".json", ".bytes", ".xml", ".csv", ".lua" };

		/// <summary>The file in folder named name (any extension, case-insensitive), or null.</summary>
		internal static string Find(string folder, string name)
		{
			string dir = Path.Combine(folder, Path.GetDirectoryName(name) ?? "");
			string file = Path.GetFileName(name);
			if (!Directory.Exists(dir)) return null;
			return Directory.GetFiles(dir).Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), file, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(Path.GetFileName(f), file, StringComparison.OrdinalIgnoreCase)).OrderBy(f => f.EndsWith(".meta") ? 1 : 0).FirstOrDefault();
		}

		internal static Object Load(string path, Type type, string fileName, bool prefabWhenMissing)
		{
			string ext = path == null ? "" : Path.GetExtension(path).ToLowerInvariant();
			bool wantsObject = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			if (path == null || ext == ".json" && (wantsObject || type == typeof(Object)) && JsonView.IsView(path))
			{
				if (path == null && !prefabWhenMissing && !wantsObject) return null;
				GameObject prefab = JsonView.Prefab(path, Path.GetFileNameWithoutExtension(fileName));
				return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
			}
			if (images.Contains(ext))
			{
				var tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(path) };
				tex.LoadImage(File.ReadAllBytes(path));
				if (type == typeof(Sprite)) { Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)); s.name = tex.name; return s; }
				return type.IsAssignableFrom(typeof(Texture2D)) ? tex : null;
			}
			if (clips.Contains(ext)) return type.IsAssignableFrom(typeof(AudioClip)) ? AudioClip.FromFile(path) : null;
			if (texts.Contains(ext) || ext == "") return type.IsAssignableFrom(typeof(TextAsset)) ? TextAsset.FromFile(path) : null;
			return null;
		}
	}

	public static class Resources
	{
		static string Folder { get { return Path.Combine(Engine.ProjectRoot, "Resources"); } }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			string file = AssetFiles.Find(Folder, path);
			// Unity returns null for a missing asset, but here a missing path containing Prefabs/,
			// or one asked for as a GameObject or Component, yields a built prefab.
			return AssetFiles.Load(file, type, path, path.Contains("Prefabs/"));
		}
		public static void UnloadAsset(Object asset) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class AssetBundle : Object
	{
		string folder;
		static readonly System.Collections.Generic.List<AssetBundle> loaded = new System.Collections.Generic.List<AssetBundle>();
		/// <summary>A bundle is a folder of files, or those files packed in one zip file (as the game keeps
		/// bundles: one file each); null when it is missing or already loaded.</summary>
		public static AssetBundle LoadFromFile(string path)
		{
			path = Path.GetFullPath(path);
			if (!Directory.Exists(path) && !File.Exists(path) || loaded.Any(b => b.name == path)) return null;
			string folder = path;
			if (File.Exists(path))
			{
				folder = Path.Combine(Path.GetTempPath(), "bundle-" + Guid.NewGuid().ToString("N"));
				try { System.IO.Compression.ZipFile.ExtractToDirectory(path, folder); }
				catch (InvalidDataException) { Debug.LogError("Failed to read data for the AssetBundle '" + path + "'"); return null; }
			}
			var bundle = new AssetBundle { folder = folder, name = path };
			loaded.Add(bundle);
			return bundle;
		}
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public Object LoadAsset(string name, Type type)
		{
			string file = AssetFiles.Find(folder, name) ?? Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
				.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileName(name), StringComparison.OrdinalIgnoreCase));
			Object asset = file == null ? null : AssetFiles.Load(file, type, name, false);
			if (asset is Texture || asset is Sprite) asset.name = Path.GetFileName(this.name) + "/" + asset.name;
			return asset;
		}
		/// <summary>
		/// Unity lists lowercase asset paths with their extensions; here each entry is a bare
		/// lowercase file name without its extension.
		/// </summary>
		public string[] GetAllAssetNames() { return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(f => Path.GetFileNameWithoutExtension(f).ToLowerInvariant()).ToArray(); }
		/// <summary>
		/// The argument is ignored and objects loaded from the bundle stay usable, whereas Unity
		/// destroys them when it is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { loaded.Remove(this); }
		public static void UnloadAllAssetBundles(bool unloadAllObjects) { loaded.Clear(); }
	}

	/// <summary>Writes a blank PNG of a size (used where the game saves an image).</summary>
	internal static class Png
	{
		internal static byte[] Blank(int width, int height)
		{
			width = Math.Max(1, width); height = Math.Max(1, height);
			var raw = new MemoryStream();
			for (int y = 0; y < height; y++) { raw.WriteByte(0); raw.Write(new byte[width * 4], 0, width * 4); }
			var z = new MemoryStream();
			using (var ds = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Fastest, true)) raw.WriteTo(ds);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new MemoryStream();
			WriteInt(ihdr, width); WriteInt(ihdr, height); ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", ihdr.ToArray()); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void WriteInt(Stream s, int v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4); }
		static void Chunk(Stream s, string type, byte[] data)
		{
			WriteInt(s, data.Length);
			byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
			s.Write(t, 0, 4); s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in t.Concat(data)) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
			WriteInt(s, (int)~crc);
		}
	}
}
