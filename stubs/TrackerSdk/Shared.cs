// Stand-in for the tracker's plugin SDK: only the members that the plugins call.
using System;
using System.Collections.Generic;

namespace Finkit.ManicTime.Shared
{
    /// <summary>
    /// Least-recently-used cache whose entries expire after the lifespan. A missing, expired or null
    /// key reads as the default; a null limit sets no bound.
    /// </summary>
    public class LruCache<TKey, TValue>
    {
        private readonly int? maxCount;
        private readonly TimeSpan? lifespan;
        private readonly Dictionary<TKey, LinkedListNode<(TKey Key, TValue Value, DateTime? Expires)>> entries =
            new Dictionary<TKey, LinkedListNode<(TKey Key, TValue Value, DateTime? Expires)>>();
        // Most recently used first.
        private readonly LinkedList<(TKey Key, TValue Value, DateTime? Expires)> order =
            new LinkedList<(TKey Key, TValue Value, DateTime? Expires)>();

        public LruCache(int? maxCount, TimeSpan? lifespan)
        {
            this.maxCount = maxCount;
            this.lifespan = lifespan;
        }

        public TValue this[TKey key]
        {
            get => GetValueOrDefault(key);
            set
            {
                lock (entries)
                {
                    if (entries.TryGetValue(key, out var node))
                        order.Remove(node);
                    entries[key] = order.AddFirst((key, value, DateTime.UtcNow + lifespan));
                    if (entries.Count > maxCount)
                    {
                        entries.Remove(order.Last.Value.Key);
                        order.RemoveLast();
                    }
                }
            }
        }

        public TValue GetValueOrDefault(TKey key)
        {
            if (key == null)
                return default;
            lock (entries)
            {
                if (!entries.TryGetValue(key, out var node))
                    return default;
                order.Remove(node);
                if (node.Value.Expires < DateTime.UtcNow)
                {
                    entries.Remove(key);
                    return default;
                }
                order.AddFirst(node);
                return node.Value.Value;
            }
        }
    }

    public static class DictionaryExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.TryGetValue(key, out var value) ? value : default;
        }
    }
}
