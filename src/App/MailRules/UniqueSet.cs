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

        public UniqueSet(IEnumerable<T0> c)
        {
            if (c == null)
                return;

            foreach (T0 item in c)
                Add(item);
        }

        internal void Add(T0 c)
        {
            if (c == null)
                throw new ArgumentNullException();

            items[c] = true;
        }

        public bool Contains(T0 c)
        {
            return items.ContainsKey(c);
        }

        public void Remove(T0 c)
        {
            items.Remove(c);
        }

        public int Count()
        {
            return items.Count;
        }

        public T0[] ToArray()
        {
            List<T0> c = new List<T0>(items.Keys);

            return c.ToArray();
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
