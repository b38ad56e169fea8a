// Stand-in for the Parse Unity SDK (namespace Parse): client set-up, the local store, cloud code, errors.
// The "server" is a folder of JSON files, one per class: <StoreDirectory>/<ClassName>.json holds an array of rows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Parse
{
    public static class ParseClient
    {
        static string storeDirectory;

        /// <summary>The store folder: the value set here (the Player sets none), else env PARSE_STORE_DIR, else ParseStore/ in the data folder (persistentDataPath, the Player's --data).</summary>
        public static string StoreDirectory
        {
            get
            {
                if (!string.IsNullOrEmpty(storeDirectory)) return storeDirectory;
                string env = Environment.GetEnvironmentVariable("PARSE_STORE_DIR");
                return !string.IsNullOrEmpty(env) ? env : Path.Combine(UnityEngine.Application.persistentDataPath, "ParseStore");
            }
            set { storeDirectory = value; }
        }

        public static string ApplicationId { get; private set; }
        public static void Initialize(string applicationId, string dotnetKey) => ApplicationId = applicationId;
    }

    /// <summary>Cloud functions are the game's server and are not rebuilt here.</summary>
    public static class ParseCloud
    {
        public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
        {
            return Task.FromException<T>(new ParseException(ParseException.ErrorCode.ScriptFailed,
                "Cloud function '" + name + "' is not available (no Parse server here)."));
        }
    }

    public class ParseException : Exception
    {
        public enum ErrorCode { OtherCause = -1, ObjectNotFound = 101, ScriptFailed = 141, UsernameMissing = 200, PasswordMissing = 201, UsernameTaken = 202 }
        public ErrorCode Code { get; private set; }
        public ParseException(ErrorCode code, string message) : base(message) { Code = code; }
    }

    /// <summary>The local store: reads and writes the class files. Every access holds Sync.</summary>
    internal static class ParseStore
    {
        internal static readonly object Sync = new object();
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        internal static string Dir => ParseClient.StoreDirectory;
        internal static string PathOf(string name) => Path.Combine(Dir, name + ".json");

        internal static JToken ReadJson(string name)
        {
            string p = PathOf(name);
            return File.Exists(p) ? JsonConvert.DeserializeObject<JToken>(File.ReadAllText(p), Settings) : null;
        }

        internal static void WriteJson(string name, JToken json)
        {
            Directory.CreateDirectory(Dir);
            string p = PathOf(name), tmp = p + ".tmp";
            File.WriteAllText(tmp, json.ToString(Formatting.Indented));
            File.Move(tmp, p, true);
        }

        internal static List<JObject> Load(string className)
        {
            var rows = new List<JObject>();
            if (ReadJson(className) is JArray arr)
                foreach (var t in arr) if (t is JObject o) rows.Add(o);
            return rows;
        }

        internal static void Save(string className, List<JObject> rows) => WriteJson(className, new JArray(rows));
    }
}
