using System;
using System.Collections;
using System.Collections.Generic;

namespace Connector.Core
{
    /// <summary>
    /// This class represents collection of MimeEntities.
    /// </summary>
    public class EntityCollection : IEnumerable
    {
        #region Members

        /// <summary>
        /// Set by every mutating call, even one that changes nothing, such as removing an absent
        /// entity or clearing an empty list. Only SetChanged lowers it again.
        /// </summary>
        private bool m_IsModified = false;
        private List<MimeEntity> m_pEntities = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        internal EntityCollection()
        {
            m_pEntities = new List<MimeEntity>();
        }

        #endregion


        #region Methods

        #region method Add

        /// <summary>
        /// Appends specified entity to end  of the collection.
        /// </summary>
        /// <param name="entity">Entity to add.</param>
        /// <exception cref="ArgumentNullException">Is raised when <b>entity</b> is null.</exception>
        public void Add(MimeEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            // Duplicates are allowed. The same entity can be added more than once.
            m_pEntities.Add(entity);

            m_IsModified = true;
        }

        #endregion

        #region method Insert

        /// <summary>
        /// Inserts specified entity to specified position.
        /// </summary>
        /// <param name="position">Index position where to insert entity.</param>
        /// <param name="entity">Entity to insert.</param>
        /// <exception cref="ArgumentNullException"><b>entity</b> is null.</exception>
        public void Insert(int position,MimeEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            // position may range from 0 to Count, where Count appends. Anything else throws
            // ArgumentOutOfRangeException from the list.
            m_pEntities.Insert(position, entity);

            m_IsModified = true;
        }

        #endregion

        #region method Remove

        /// <summary>
        /// Removes specified entity.
        /// </summary>
        /// <param name="entity">Entity to remove.</param>
        /// <exception cref="ArgumentNullException">Is raised when <b>entity</b> is null.</exception>
        public void Remove(MimeEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            // List.Remove reports whether anything was removed, and that result is ignored here.
            // Only the first match is removed, and MimeEntity does not override Equals, so
            // matching is by reference.
            m_pEntities.Remove(entity);

            m_IsModified = true;
        }

        #endregion

        #region method RemoveAt

        /// <summary>
        /// Removes entity at specified position.
        /// </summary>
        /// <param name="index">Index of item to remove.</param>
        /// <exception cref="ArgumentOutOfRangeException">Is raied when <b>index</b> is out of range.</exception>
        public void RemoveAt(int index)
        {
            m_pEntities.RemoveAt(index);

            m_IsModified = true;
        }

        #endregion

        #region method Clear

        /// <summary>
        /// Clears collection.
        /// </summary>
        public void Clear()
        {
            m_pEntities.Clear();

            m_IsModified = true;
        }

        #endregion

		#region method Contains

        /// <summary>
        /// Checks if specified entity exists.
        /// </summary>
        /// <param name="entity">Entity.</param>
        /// <returns>Returns true if collections contains specified entity.</returns>
        /// <exception cref="ArgumentNullException">Is raised when <b>entity</b> is null.</exception>
        public bool Contains(MimeEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            return m_pEntities.Contains(entity);
        }

        #endregion


        #region method IEnumerable Memebers

        /// <summary>
        /// Gets enumerator.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            // A non-generic enumerator over the list itself. Adding or removing entities while
            // enumerating makes the next MoveNext throw InvalidOperationException.
            return m_pEntities.GetEnumerator();
        }

        #endregion


        #region Internal methods

        /// <summary>
        /// Resets or sets only the collection's own flag. The entities' change states are left as
        /// they are.
        /// </summary>
        internal void SetChanged(bool modify)
        {
            m_IsModified = modify;
        }

        #endregion

        #endregion

        #region Properties implementation

        #region method HasChanges

        /// <summary>
        /// Gets if collection or any of its entities is modified.
        /// </summary>
        public bool HasChanges()
        {
            if (m_IsModified)
            {
                return true;
            }

            // Every entity's IsChanged is called, so a disposed entity here throws
            // ObjectDisposedException, and one without a body fails too.
            foreach (MimeEntity entity in m_pEntities)
            {
                if (entity.IsChanged())
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region method Count

        /// <summary>
        /// Gets number of items stored in collection.
        /// </summary>
        public int Count()
        {
            return m_pEntities.Count;
        }

        #endregion

        #region method this

        /// <summary>
        /// Gets specified entity in collection.
        /// </summary>
        /// <param name="index">Entity index.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException">Is raised when <b>index</b> out of range.</exception>
        public MimeEntity this[int index]
        {
            // Read-only. Items can be replaced only through RemoveAt and Insert, which also mark
            // the collection modified.
            get { return m_pEntities[index]; }
        }

        #endregion

        #endregion
    }
}
