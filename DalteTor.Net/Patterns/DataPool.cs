/*
 * A fixed set of reusable entries between one writer (the generator's thread) and the frames that
 * readers open. The writer checks out an entry no open frame holds, fills it, and checks it in,
 * which publishes it under its key. A reader locks the published entry with a key and unlocks it
 * when its frame is disposed. Once newer frames have reused an entry, its old key finds nothing.
 */
using System.Collections.Generic;

namespace DalteTor.Net.Patterns
{
    public class DataPool<K, V>
    {
        public class Entry
        {
            public K Key { get; set; }
            public V Value { get; set; }

            /// <summary>
            /// Open frames holding this entry.
            /// </summary>
            internal int LockCount;

            /// <summary>
            /// Order of the last check-in; 0 while unpublished (new or checked out).
            /// </summary>
            internal long Published;
        }

        private readonly Entry[] _entries;
        private readonly object _sync = new object();
        private long _lastPublished;

        public DataPool(int depth)
        {
            _entries = new Entry[depth];
            for (int i = 0; i < depth; i++)
            {
                _entries[i] = new Entry();
            }
        }

        /// <summary>
        /// Hands out the oldest entry no open frame holds, and withdraws it from lookups until it
        /// is checked in. When open frames hold every entry, the oldest is taken all the same.
        /// </summary>
        public Entry CheckOutFreeEntryForUpdate()
        {
            lock (_sync)
            {
                Entry result = null;
                foreach (Entry entry in _entries)
                {
                    if (result == null)
                    {
                        result = entry;
                    }
                    else if ((entry.LockCount == 0) != (result.LockCount == 0))
                    {
                        result = entry.LockCount == 0 ? entry : result;
                    }
                    else if (entry.Published < result.Published)
                    {
                        result = entry;
                    }
                }
                result.Published = 0;
                return result;
            }
        }

        public void CheckInEntryForUpdate(Entry entry)
        {
            lock (_sync)
            {
                entry.Published = ++_lastPublished;
            }
        }

        /// <summary>
        /// Returns the published entry with this key, held until UnlockEntry, or null if none.
        /// </summary>
        public Entry LockEntry(K key)
        {
            lock (_sync)
            {
                foreach (Entry entry in _entries)
                {
                    if (entry.Published != 0 && EqualityComparer<K>.Default.Equals(entry.Key, key))
                    {
                        entry.LockCount++;
                        return entry;
                    }
                }
                return null;
            }
        }

        public void UnlockEntry(Entry entry)
        {
            if (entry == null)
            {
                return;
            }
            lock (_sync)
            {
                if (entry.LockCount > 0)
                {
                    entry.LockCount--;
                }
            }
        }
    }
}
