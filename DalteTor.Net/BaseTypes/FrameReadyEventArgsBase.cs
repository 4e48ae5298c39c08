/*
 * Base class for frame-ready event arguments. It carries the source stream, frame key, timestamp
 * and validity flag, all set once at construction, and leaves opening the frame's data to each
 * subclass.
 */
using System;

namespace DalteTor.Net.BaseTypes
{
    public abstract class FrameReadyEventArgsBase<S, K, V> : EventArgs, IFrameReadyEventArgs<K, V> where S : IStream<K, V>
    {
        public S    Stream     { get; private set; }
        public K    FrameKey   { get; private set; }
        public long Timestamp  { get; private set; }
        /// <summary>
        /// IsValid is the only property that subclasses can still change after construction.
        /// </summary>
        public bool IsValid    { get; protected set; }

        protected FrameReadyEventArgsBase(S stream, K frameKey, long timestamp, bool isValid)
        {
            Stream     = stream;
            FrameKey   = frameKey;
            Timestamp  = timestamp;
            IsValid    = isValid;
        }

        public abstract IFrame<K, V> OpenFrame();
    }
}
