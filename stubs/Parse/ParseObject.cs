// Stand-in for the Parse Unity SDK (namespace Parse): ParseObject, its attributes and value encoding.
// Rows in the store: field names as keys plus objectId, createdAt, updatedAt. Dates are
// {"__type":"Date","iso":..}, files {"__type":"File","name":..,"url":..}; lists and dictionaries plain JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ParseClassNameAttribute(string className) : Attribute { public string ClassName { get; } = className; }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ParseFieldNameAttribute(string fieldName) : Attribute { public string FieldName { get; } = fieldName; }

    public class ParseObject
    {
        static readonly Dictionary<string, Type> subclasses = new Dictionary<string, Type>();
        static readonly Random random = new Random();
        const string IdChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        readonly Dictionary<string, object> data = new Dictionary<string, object>();

        public string ClassName { get; private set; }
        public string ObjectId { get; set; }
        public DateTime? CreatedAt { get; private set; }
        public DateTime? UpdatedAt { get; private set; }

        public ParseObject(string className) { ClassName = className; }

        protected ParseObject() { ClassName = ClassNameOf(GetType()); }

        public static void RegisterSubclass<T>() where T : ParseObject, new() => ClassNameOf(typeof(T));
        public static ParseQuery<ParseObject> GetQuery(string className) => new ParseQuery<ParseObject>(className);

        internal static string ClassNameOf(Type type)
        {
            var attr = type.GetCustomAttribute<ParseClassNameAttribute>(false);
            if (attr == null)
                throw new ArgumentException(type.Name + " has no [ParseClassName] attribute.");
            lock (subclasses) subclasses[attr.ClassName] = type;
            return attr.ClassName;
        }

        /// <summary>An object of class className (its registered subclass, or type) holding a store row.</summary>
        internal static ParseObject FromRow(string className, Type type, JObject row)
        {
            Type registered;
            lock (subclasses) subclasses.TryGetValue(className, out registered);
            if (type == typeof(ParseObject) && registered != null) type = registered;
            var obj = type == typeof(ParseObject) ? new ParseObject(className) : (ParseObject)Activator.CreateInstance(type);
            obj.ClassName = className;
            obj.LoadRow(row);
            return obj;
        }

        internal void LoadRow(JObject row)
        {
            lock (data)
            {
                data.Clear();
                foreach (var p in row.Properties())
                {
                    if (p.Name == "objectId") ObjectId = (string)p.Value;
                    else if (p.Name == "createdAt") CreatedAt = DecodeDate(p.Value);
                    else if (p.Name == "updatedAt") UpdatedAt = DecodeDate(p.Value);
                    else if (!p.Name.StartsWith("_")) data[p.Name] = Decode(p.Value);
                }
            }
        }

        public object this[string key]
        {
            get { lock (data) return data[key]; }
            set { lock (data) data[key] = value; }
        }

        public bool ContainsKey(string key) { lock (data) return data.ContainsKey(key); }
        internal void Remove(string key) { lock (data) data.Remove(key); }
        public T Get<T>(string key) => ConvertTo<T>(this[key]);

        public bool TryGetValue<T>(string key, out T result)
        {
            result = default(T);
            object value;
            lock (data) if (!data.TryGetValue(key, out value)) return false;
            try { result = ConvertTo<T>(value); return true; }
            catch (InvalidCastException) { return false; }
            catch (FormatException) { return false; }
        }

        protected T GetProperty<T>([CallerMemberName] string propertyName = null) => TryGetValue(FieldOf(propertyName), out T result) ? result : default(T);
        protected void SetProperty<T>(T value, [CallerMemberName] string propertyName = null) => this[FieldOf(propertyName)] = value;

        string FieldOf(string propertyName)
        {
            var prop = GetType().GetProperties().FirstOrDefault(p => p.Name == propertyName);
            var attr = prop == null ? null : prop.GetCustomAttribute<ParseFieldNameAttribute>();
            return attr != null ? attr.FieldName : propertyName;
        }

        /// <summary>
        /// Runs the save synchronously under the store lock and returns a task that has already
        /// finished, or failed if SaveNow threw. The SDK's SaveAsync sends the object to a Parse
        /// Server and completes only when the server replies.
        /// </summary>
        public Task SaveAsync()
        {
            try { lock (ParseStore.Sync) SaveNow(); return Task.CompletedTask; }
            catch (Exception e) { return Task.FromException(e); }
        }

        /// <summary>
        /// Reloads the fields from the local store row that has the same ObjectId. The SDK fetches
        /// the object from the server instead.
        /// </summary>
        public Task<ParseObject> FetchAsync()
        {
            try
            {
                lock (ParseStore.Sync)
                {
                    var row = ObjectId == null ? null : ParseStore.Load(ClassName).FirstOrDefault(r => (string)r["objectId"] == ObjectId);
                    if (row == null) throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
                    LoadRow(row);
                }
                return Task.FromResult(this);
            }
            catch (Exception e) { return Task.FromException<ParseObject>(e); }
        }

        internal void SaveNow()
        {
            var rows = ParseStore.Load(ClassName);
            var row = ObjectId == null ? null : rows.FirstOrDefault(r => (string)r["objectId"] == ObjectId);
            bool isNew = row == null;
            if (isNew) { row = new JObject(); rows.Add(row); }
            BeforeSave(rows, row);
            // Both timestamps come from this machine's UTC clock. With the SDK, createdAt and
            // updatedAt are set by the server and read back from its reply.
            DateTime now = DateTime.UtcNow;
            if (isNew)
            {
                if (ObjectId == null)
                    lock (random) ObjectId = new string(Enumerable.Range(0, 10).Select(i => IdChars[random.Next(IdChars.Length)]).ToArray());
                CreatedAt = now;
                row["objectId"] = ObjectId;
                row["createdAt"] = Iso(now);
            }
            KeyValuePair<string, object>[] fields;
            lock (data) fields = data.ToArray();
            foreach (var kv in fields) row[kv.Key] = Encode(kv.Value);
            UpdatedAt = now;
            row["updatedAt"] = Iso(now);
            ParseStore.Save(ClassName, rows);
        }

        /// <summary>Checks and hidden fields before a row is written (ParseUser: unique username, password hash).</summary>
        internal virtual void BeforeSave(List<JObject> rows, JObject row) { }

        // ---- conversion (as the SDK's Conversion.To<T>) ----

        internal static T ConvertTo<T>(object value) => value == null ? default(T) : (T)ConvertTo(value, typeof(T));

        static object ConvertTo(object value, Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || t.IsInstanceOfType(value)) return value;
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
            if (t.IsEnum) return Enum.ToObject(t, value);
            if (t.IsGenericType)
            {
                var args = t.GetGenericArguments();
                var def = t.GetGenericTypeDefinition();
                if (args.Length == 1 && value is IList list && (def == typeof(IList<>) || def == typeof(List<>)
                    || def == typeof(IEnumerable<>) || def == typeof(ICollection<>) || def == typeof(IReadOnlyList<>)))
                {
                    var result = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(args));
                    foreach (var item in list) result.Add(ConvertTo(item, args[0]));
                    return result;
                }
                if (args.Length == 2 && args[0] == typeof(string) && value is IDictionary dict
                    && (def == typeof(IDictionary<,>) || def == typeof(Dictionary<,>) || def == typeof(IReadOnlyDictionary<,>)))
                {
                    var result = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(args));
                    foreach (DictionaryEntry e in dict) result[Convert.ToString(e.Key, CultureInfo.InvariantCulture)] = ConvertTo(e.Value, args[1]);
                    return result;
                }
            }
            throw new InvalidCastException("Cannot convert " + value.GetType().Name + " to " + type.Name + ".");
        }

        // ---- JSON encoding of field values ----

        internal static string Iso(DateTime d)
        {
            if (d.Kind == DateTimeKind.Unspecified) d = DateTime.SpecifyKind(d, DateTimeKind.Utc);
            return d.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'Z'", CultureInfo.InvariantCulture);
        }

        static DateTime? DecodeDate(JToken t) => (t.Type == JTokenType.String ? ParseDate((string)t) : Decode(t)) as DateTime?;
        static DateTime ParseDate(string iso) => DateTime.Parse(iso, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

        internal static JToken Encode(object value)
        {
            switch (value)
            {
                case null: return JValue.CreateNull();
                case JToken token: return token;
                case string s: return new JValue(s);
                case DateTime d: return new JObject { ["__type"] = "Date", ["iso"] = Iso(d) };
                case ParseFile f:
                    if (f.Url == null) f.SaveNow();
                    return new JObject { ["__type"] = "File", ["name"] = f.Name, ["url"] = f.Url.AbsoluteUri };
                case IDictionary dict:
                    var obj = new JObject();
                    foreach (DictionaryEntry e in dict) obj[Convert.ToString(e.Key, CultureInfo.InvariantCulture)] = Encode(e.Value);
                    return obj;
                case IEnumerable list:
                    var arr = new JArray();
                    foreach (var item in list) arr.Add(Encode(item));
                    return arr;
                default: return JToken.FromObject(value);
            }
        }

        internal static object Decode(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var o = (JObject)token;
                    string type = (string)o["__type"];
                    if (type == "Date") return ParseDate((string)o["iso"]);
                    if (type == "File") return new ParseFile((string)o["name"], ParseFile.ResolveUrl((string)o["url"]));
                    return o.Properties().ToDictionary(p => p.Name, p => Decode(p.Value));
                case JTokenType.Array: return token.Select(Decode).ToList();
                case JTokenType.Integer: return (long)token;
                case JTokenType.Float: return (double)token;
                case JTokenType.Null:
                case JTokenType.Undefined: return null;
                default: return ((JValue)token).Value;
            }
        }
    }
}
