/*
 * Wraps a pooled set of event args as a frame. Create asks the stream to lock the pool entry for
 * the key and builds a frame only when that lock succeeds. The property reads and writes the
 * locked entry's value.
 */
using System;
using System.Collections.Generic;
using DalteTor.Net.BaseTypes;
using DalteTor.Net.Patterns;

namespace DalteTor.Net.AllFrames
{
    public class AllFramesFrame : FrameBase<FrameKey, HashSet<EventArgs>>, IDisposable
    {
        private AllFramesFrame(AllFramesStream stream, FrameKey key, long timestamp, DataPool<FrameKey, HashSet<EventArgs>>.Entry data)
            : base(stream, key, timestamp, data)
        {
        }

        internal static AllFramesFrame Create(AllFramesStream stream, FrameKey key, long timestamp)
        {
            AllFramesFrame frame = null;

            DataPool<FrameKey, HashSet<EventArgs>>.Entry entry = stream.LockEntry(key);

            // A null entry means the key could not be locked, so Create returns null and callers
            // must check for it.
            if (entry != null)
            {
                frame = new AllFramesFrame(stream, key, timestamp, entry);
            }

            return frame;
        }

        public HashSet<EventArgs> FramesReadyEventArgs
        {
            get { return DataEntry.Value; }
            internal set { DataEntry.Value = value; }
        }
    }
}
