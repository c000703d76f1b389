using System;
using System.Collections;
using System.Collections.Generic;


namespace Pop3Connector
{

    /// <summary>
    /// Represents a set of values
    /// </summary>
    /// <typeparam name="T">The type of hashset items</typeparam>
    [Serializable]
    public sealed class HashSet<T> : IEnumerable<T>
    {
        #region Internal fields

        /// <summary>
        /// A dictionary object used for faster implementation of the hash functionality
        /// </summary>
        private readonly Dictionary<T, bool> hash = new Dictionary<T, bool>();

        #endregion

        #region Constructors

        /// <summary>
        /// Represents a set initializer
        /// </summary>
        public HashSet()
        {
        }

        /// <summary>
        /// Represents a set initializer
        /// </summary>
        /// <param name="collection">Instance of a class that-implements the IEnumerable type</param>
        public HashSet(IEnumerable<T> collection)
        {
            // A null collection gives an empty set. A null member makes Add throw
            // ArgumentNullException partway through filling the set.
            if (collection != null)
            {
                foreach (T member in collection)
                {
                    Add(member);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds on the item to the collection, but only if the collection doesn't
        /// contain it
        /// </summary>
        /// <param name="item">The item to be added</param>
        internal void Add(T item)
        {
            // Dictionary keys cannot be null, so null is refused before touching the dictionary.
            if (item == null)
                throw new ArgumentNullException();
            // Assigning through the indexer makes a duplicate a silent no-op: Count stays the
            // same. Dictionary.Add would throw instead.
            hash[item] = true;
        }

        /// <summary>
        /// Checks if the internal dictionary has the value as one of its keys
        /// </summary>
        /// <param name="item">The object to be checked in the hashdictionary</param>
        /// <returns>True if item is found in the internal hashset</returns>
        public bool Contains(T item)
        {
            // Passing null throws ArgumentNullException from ContainsKey.
            return hash.ContainsKey(item);
        }

        /// <summary>
        /// Counts the number of items in the internal hashdictionary
        /// </summary>
        /// <returns>The number of items in the internal hashdictionary</returns>
        public int GetCount()
        {
            return hash.Count;
        }

        /// <summary>
        /// This method returns a copy of all the keys from the internal dictionary
        /// </summary>
        /// <returns>The keys of the internal dictionary</returns>
        public T[] ToArray()
        {
            // The array is a snapshot, so later adds do not change it. Item order is not defined.
            List<T> lst = new List<T>(hash.Keys);
            return lst.ToArray();
        }

        #endregion

        /// <summary>
        /// Used to support foreach iteration
        /// </summary>
        /// <returns>The dictionary enumerator</returns>
        public System.Collections.Generic.IEnumerator<T> GetEnumerator()
        {
            // Adding items while this enumerator is in use makes the next MoveNext throw
            // InvalidOperationException.
            return hash.Keys.GetEnumerator();
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
