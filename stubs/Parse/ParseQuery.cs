// Stand-in for the Parse Unity SDK (namespace Parse): ParseQuery<T> and its LINQ operators, run in memory
// over the store's rows of the class. Queries are immutable: each constraint returns a new query.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseQuery<T> where T : ParseObject
    {
        readonly string className;
        readonly List<Func<T, bool>> filters = new List<Func<T, bool>>();
        readonly List<KeyValuePair<Func<T, object>, bool>> orderings = new List<KeyValuePair<Func<T, object>, bool>>();
        Func<T, T> selector;
        /// <summary>
        /// -1 means no limit, so Run returns every matching row. Parse Server applies a default
        /// limit of 100 when a query sets none.
        /// </summary>
        int limit = -1;

        public ParseQuery() : this(ParseObject.ClassNameOf(typeof(T))) { }

        public ParseQuery(string className) { this.className = className; }
        public string ClassName => className;

        ParseQuery<T> Copy(Action<ParseQuery<T>> change)
        {
            var q = new ParseQuery<T>(className) { selector = selector, limit = limit };
            q.filters.AddRange(filters);
            q.orderings.AddRange(orderings);
            change(q);
            return q;
        }

        public ParseQuery<T> WhereEqualTo(string key, object value) => Copy(q => q.filters.Add(o => ValuesEqual(FieldOf(o, key), value)));
        public ParseQuery<T> Limit(int count) => Copy(q => q.limit = count);
        internal ParseQuery<T> AddFilter(Func<T, bool> filter) => Copy(q => q.filters.Add(Safe(filter)));

        internal ParseQuery<T> AddOrder(Func<T, object> key, bool descending, bool thenBy)
        {
            return Copy(q => { if (!thenBy) q.orderings.Clear(); q.orderings.Add(new KeyValuePair<Func<T, object>, bool>(key, descending)); });
        }

        internal ParseQuery<T> AddSelector(Func<T, T> map)
        {
            return Copy(q => { var prev = q.selector; q.selector = prev == null ? map : (o => map(prev(o))); });
        }

        public Task<IEnumerable<T>> FindAsync()
        {
            try { return Task.FromResult<IEnumerable<T>>(Run(true)); }
            catch (Exception e) { return Task.FromException<IEnumerable<T>>(e); }
        }

        public Task<int> CountAsync()
        {
            try { return Task.FromResult(Run(false).Count); }
            catch (Exception e) { return Task.FromException<int>(e); }
        }

        List<T> Run(bool window)
        {
            List<Newtonsoft.Json.Linq.JObject> rows;
            lock (ParseStore.Sync) rows = ParseStore.Load(className);
            IEnumerable<T> items = rows.Select(r => (T)ParseObject.FromRow(className, typeof(T), r));
            foreach (var f in filters) items = items.Where(f);
            IOrderedEnumerable<T> sorted = null;
            foreach (var o in orderings)
            {
                var key = Safe(o.Key);
                sorted = sorted == null
                    ? (o.Value ? items.OrderByDescending(key, ValueComparer.Instance) : items.OrderBy(key, ValueComparer.Instance))
                    : (o.Value ? sorted.ThenByDescending(key, ValueComparer.Instance) : sorted.ThenBy(key, ValueComparer.Instance));
            }
            if (sorted != null) items = sorted;
            if (window)
            {
                if (limit >= 0) items = items.Take(limit);
                if (selector != null) items = items.Select(selector);
            }
            return items.ToList();
        }

        static object FieldOf(T o, string key)
        {
            if (key == "objectId") return o.ObjectId;
            if (key == "createdAt") return o.CreatedAt;
            if (key == "updatedAt") return o.UpdatedAt;
            return o.ContainsKey(key) ? o[key] : null;
        }

        static bool ValuesEqual(object a, object b)
        {
            if (a is IList list && !(b is IList)) return list.Cast<object>().Any(x => ValuesEqual(x, b)); // array contains
            return ValueComparer.Instance.Compare(a, b) == 0;
        }

        /// <summary>
        /// Any exception thrown in a filter or sort key becomes false or null, so the object is
        /// dropped or sorts first. The SDK's LINQ operators instead take expression trees and
        /// translate them into server constraints; they do not run the lambda.
        /// </summary>
        static Func<T, TResult> Safe<TResult>(Func<T, TResult> f) => o => { try { return f(o); } catch (Exception) { return default(TResult); } };
    }

    /// <summary>Orders and compares field values: null first, numbers by value, then by IComparable or text.</summary>
    internal sealed class ValueComparer : IComparer<object>
    {
        internal static readonly ValueComparer Instance = new ValueComparer();

        public int Compare(object a, object b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
            if (a is string sa && b is string sb) return string.CompareOrdinal(sa, sb);
            if (a.GetType() == b.GetType() && a is IComparable c) return c.CompareTo(b);
            return Equals(a, b) ? 0 : string.CompareOrdinal(Convert.ToString(a), Convert.ToString(b));
        }

        static bool IsNumber(object v) => v is int || v is long || v is double || v is float || v is short || v is byte || v is decimal || v is uint || v is ulong;
    }

    /// <summary>The operators C# query syntax (from … where … orderby … select) needs on a ParseQuery.</summary>
    public static class ParseQueryExtensions
    {
        public static ParseQuery<T> Where<T>(this ParseQuery<T> q, Func<T, bool> predicate) where T : ParseObject => q.AddFilter(predicate);
        public static ParseQuery<T> OrderBy<T, TKey>(this ParseQuery<T> q, Func<T, TKey> key) where T : ParseObject => q.AddOrder(o => key(o), false, false);
        public static ParseQuery<T> OrderByDescending<T, TKey>(this ParseQuery<T> q, Func<T, TKey> key) where T : ParseObject => q.AddOrder(o => key(o), true, false);
        public static ParseQuery<T> ThenBy<T, TKey>(this ParseQuery<T> q, Func<T, TKey> key) where T : ParseObject => q.AddOrder(o => key(o), false, true);
        public static ParseQuery<T> ThenByDescending<T, TKey>(this ParseQuery<T> q, Func<T, TKey> key) where T : ParseObject => q.AddOrder(o => key(o), true, true);
        public static ParseQuery<T> Select<T>(this ParseQuery<T> q, Func<T, T> selector) where T : ParseObject => q.AddSelector(selector);
    }
}
