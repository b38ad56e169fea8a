// Stand-in for the Parse Unity SDK (namespace Parse): ParseFile. Its Url is a file:// URL into the store's
// files/ folder (or whatever a store row names; a relative url is taken from the store folder).
using System;
using System.IO;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseFile
    {
        byte[] data;

        public string Name { get; private set; }
        public Uri Url { get; private set; }

        public ParseFile(string name, byte[] data) { Name = name; this.data = data; }

        public ParseFile(string name, Uri url) { Name = name; Url = url; }

        /// <summary>Writes the bytes to &lt;store&gt;/files/ and gives the file its file:// Url.</summary>
        public Task SaveAsync()
        {
            try { lock (ParseStore.Sync) SaveNow(); return Task.CompletedTask; }
            catch (Exception e) { return Task.FromException(e); }
        }

        internal void SaveNow()
        {
            if (Url != null) return;
            string dir = Path.Combine(ParseStore.Dir, "files");
            Directory.CreateDirectory(dir);
            string stored = Guid.NewGuid().ToString("N") + "-" + Path.GetFileName(Name);
            string path = Path.Combine(dir, stored);
            File.WriteAllBytes(path, data ?? new byte[0]);
            Name = stored;
            Url = new Uri(path);
            data = null;
        }

        internal static Uri ResolveUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri : new Uri(Path.GetFullPath(Path.Combine(ParseStore.Dir, url)));
        }
    }
}
