/*
 * A list that one thread may add to while another enumerates it: enumeration walks a copy taken
 * under the lock.
 */
using System.Collections.Generic;

namespace DalteTor.Net.Patterns
{
    public class ThreadSafeList<T>
    {
        private readonly List<T> _items = new List<T>();

        public int Count
        {
            get { lock (_items) { return _items.Count; } }
        }

        public void Add(T item)
        {
            lock (_items)
            {
                _items.Add(item);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (_items)
            {
                return ((IEnumerable<T>)_items.ToArray()).GetEnumerator();
            }
        }
    }
}
