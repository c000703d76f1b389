/*
 * Set of non-null values stored as Dictionary keys, so lookups are hashed and enumeration follows
 * the dictionary's key order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace App.MailRules
{
    [Serializable]
    public class UniqueSet<T0> : IEnumerable<T0>
    {
        private readonly Dictionary<T0, bool> items = new Dictionary<T0, bool>();

        public UniqueSet()
        {
        }

        /// <summary>
        /// A null collection yields an empty set, and duplicates in the collection collapse to one
        /// entry.
        /// </summary>
        public UniqueSet(IEnumerable<T0> collection)
        {
            if (collection == null)
                return;

            foreach (T0 item in collection)
                Add(item);
        }

        /// <summary>
        /// Assigning through the indexer makes repeat adds harmless; null is rejected because
        /// Dictionary keys cannot be null.
        /// </summary>
        internal void Add(T0 item)
        {
            if (item == null)
                throw new ArgumentNullException();

            items[item] = true;
        }

        /// <summary>
        /// Contains and Remove pass null straight to Dictionary, which throws
        /// ArgumentNullException.
        /// </summary>
        public bool Contains(T0 item)
        {
            return items.ContainsKey(item);
        }

        public void Remove(T0 item)
        {
            items.Remove(item);
        }

        public int Count()
        {
            return items.Count;
        }

        public T0[] ToArray()
        {
            return new List<T0>(items.Keys).ToArray();
        }

        public IEnumerator<T0> GetEnumerator()
        {
            return items.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
