// Stands in for the Android API (Mono.Android): Android.OS.Bundle, a map of typed values (the
// extras of intents, the managed configuration, the partner's pass-on bundle).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        /// <summary>
        /// Copies the entries shallowly, as Android's Bundle(Bundle) does, but is internal in this
        /// stub, where Android's copy constructor is public.
        /// </summary>
        internal Bundle(Bundle other)
        {
            lock (other.values)
            {
                foreach (var pair in other.values)
                {
                    values[pair.Key] = pair.Value;
                }
            }
        }

        public void PutString(string key, string value)
        {
            Put(key, value);
        }

        public bool ContainsKey(string key)
        {
            lock (values)
            {
                return values.ContainsKey(key);
            }
        }

        public string GetString(string key)
        {
            return Get(key) as string;
        }

        public bool GetBoolean(string key)
        {
            return Get(key) is bool value && value;
        }

        internal void Put(string key, object value)
        {
            lock (values)
            {
                values[key] = value;
            }
        }

        internal object Get(string key)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var value) ? value : null;
            }
        }

        internal IReadOnlyList<string> Keys
        {
            get
            {
                lock (values)
                {
                    return values.Keys.ToList();
                }
            }
        }

        internal bool IsEmpty
        {
            get
            {
                lock (values)
                {
                    return values.Count == 0;
                }
            }
        }

        public override string ToString()
        {
            lock (values)
            {
                return "Bundle[{" + string.Join(", ", values.Select(pair => pair.Key + "=" + Format(pair.Value))) + "}]";
            }
        }

        static string Format(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is string text)
            {
                return text;
            }
            if (value is IEnumerable items)
            {
                return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
            }
            return value.ToString();
        }
    }
}
