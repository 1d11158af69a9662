using System;
using System.Collections.Concurrent;

namespace UniversalQuery.Framework
{
    /// <summary>
    /// Общий для процесса кэш значений с временем жизни, один на каждую пару типов.
    /// </summary>
    public class Caching<TKey, TValue> where TValue : class
    {
        public static readonly Caching<TKey, TValue> Instance = new Caching<TKey, TValue>();

        private readonly ConcurrentDictionary<TKey, Tuple<DateTime, TValue>> _items = new ConcurrentDictionary<TKey, Tuple<DateTime, TValue>>();

        /// <summary>
        /// Null when the key is missing or its span has passed.
        /// </summary>
        public TValue Get(TKey key)
        {
            Tuple<DateTime, TValue> item;
            if (!_items.TryGetValue(key, out item))
                return null;
            if (item.Item1 > DateTime.UtcNow)
                return item.Item2;
            _items.TryRemove(key, out item);
            return null;
        }

        public void Set(TKey key, TValue value, TimeSpan span)
        {
            _items[key] = Tuple.Create(DateTime.UtcNow.Add(span), value);
        }
    }
}
