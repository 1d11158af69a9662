/*
 * Implements IList<T> by forwarding every member to the public Items list. This gives typed
 * collection classes a common base that can start empty, with a capacity, or as a copy of a
 * sequence.
 */
using System.Collections;
using System.Collections.Generic;


namespace UniversalQuery.Data.Entities
{
    public abstract class ENTRY_LIST<T> : IList<T>
    {
        protected ENTRY_LIST()
        {
            Items = new List<T>();
        }

        protected ENTRY_LIST(int capacity)
        {
            Items = new List<T>(capacity);
        }

        protected ENTRY_LIST(IEnumerable<T> collection)
        {
            Items = new List<T>(collection);
        }

        /// <summary>
        /// Settable, so replacing it swaps the backing list for every member. Setting it to null
        /// makes each member throw NullReferenceException.
        /// </summary>
        public List<T> Items { get; set; }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        /// <summary>
        /// Non-generic enumeration reuses the generic enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(T item)
        {
            Items.Add(item);
        }

        public void Clear()
        {
            Items.Clear();
        }

        public bool Contains(T item)
        {
            return Items.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            Items.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item)
        {
            return Items.Remove(item);
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public bool IsReadOnly
        {
            // Goes through ICollection<T> because List<T> implements IsReadOnly explicitly; for
            // List<T> the value is always false.
            get { return ((ICollection<T>)Items).IsReadOnly; }
        }

        public int IndexOf(T item)
        {
            return Items.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            Items.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            Items.RemoveAt(index);
        }

        public T this[int index]
        {
            get { return Items[index]; }
            set { Items[index] = value; }
        }
    }
}
