/*
 * What the generator's thread needs of a stream: the gestures that wake it, its wake-up event and
 * flag, and switching it on and off. The typed form adds giving back a pool entry an open frame held.
 */
using System.Threading;
using DalteTor.Net.Interop.Types;
using DalteTor.Net.Patterns;

namespace DalteTor.Net.BaseTypes
{
    public interface IStream
    {
        tagDALTETOR_MD_GESTURE_e[] Handleables { get; }

        /// <summary>
        /// Set when a new record holds one of the Handleables (push platforms); the thread waits
        /// on it and resets it after fetching.
        /// </summary>
        ManualResetEvent NextFrameEvent { get; }

        /// <summary>
        /// The same signal as a plain flag, read instead of the event on the polling platform.
        /// </summary>
        bool IsSignaled { get; set; }

        bool IsEnabled { get; }

        void Enable();

        void Disable();
    }

    public interface IStream<K, V> : IStream
    {
        void UnlockEntry(DataPool<K, V>.Entry entry);
    }
}
