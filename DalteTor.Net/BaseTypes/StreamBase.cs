/*
 * A stream of frames of one kind. Its streamer stores each fetched frame in the DataPool under the
 * frame's key; a frame opened from the event locks that entry until disposed. The generator's
 * thread waits on NextFrameEvent (or reads IsSignaled when polling) to learn of a new frame. A
 * stream shares its generator's lock, and adds and removes its gestures for the generator's client.
 */
using System.Threading;
using DalteTor.Net.Interop.Types;
using DalteTor.Net.Patterns;

namespace DalteTor.Net.BaseTypes
{
    public abstract class StreamBase<K, V> : InteropSyncBase, IStream<K, V>
    {
        private readonly IGenerator _generator;

        protected StreamBase(IGenerator main, int poolDepth)
            : base(main as InteropSyncBase)
        {
            _generator = main;
            DataPool = new DataPool<K, V>(poolDepth);
            NextFrameEvent = new ManualResetEvent(false);
        }

        public abstract void Enable();

        public abstract void Disable();

        public abstract tagDALTETOR_MD_GESTURE_e[] Handleables { get; }

        public bool IsEnabled { get; protected set; }

        public bool IsSignaled { get; set; }

        public ManualResetEvent NextFrameEvent { get; private set; }

        protected int ClientID
        {
            get { return _generator.ClientID; }
        }

        internal DataPool<K, V> DataPool { get; private set; }

        internal DataPool<K, V>.Entry LockEntry(K key)
        {
            return DataPool.LockEntry(key);
        }

        public void UnlockEntry(DataPool<K, V>.Entry entry)
        {
            DataPool.UnlockEntry(entry);
        }
    }
}
