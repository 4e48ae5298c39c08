/*
 * Gathers the events the other streamers raise while the all-frames event has subscribers (their
 * helpers call Collect), and on FetchFrame stores the gathered set in its stream's pool under the
 * newest frame's key. A pass that gathered nothing gives an invalid event.
 */
using System;
using System.Collections.Generic;
using DalteTor.Net.BaseTypes;
using DalteTor.Net.Patterns;

namespace DalteTor.Net.AllFrames
{
    class AllFramesStreamer : StreamerBase<AllFramesStream, HashSet<EventArgs>, AllFramesReadyEventArgs>
    {
        private readonly FrameStateHelper<AllFramesStream, HashSet<EventArgs>, AllFramesReadyEventArgs> _helper;
        private HashSet<EventArgs> _frames = new HashSet<EventArgs>();
        private FrameKey _frameKey = FrameKey.Invalid;
        private long _timestamp;

        public AllFramesStreamer(GeneratorBase generator)
            : base(new AllFramesStream(generator), new ContextEventHandler<AllFramesReadyEventArgs>(ContextEventHandler<AllFramesReadyEventArgs>.ContextSynchronizationMethod.Post))
        {
            _helper = FrameHelper as FrameStateHelper<AllFramesStream, HashSet<EventArgs>, AllFramesReadyEventArgs>;
        }

        internal void Collect(EventArgs args, FrameKey frameKey, long timestamp)
        {
            _frames.Add(args);
            if (frameKey.FrameNumberKey >= _frameKey.FrameNumberKey)
            {
                _frameKey = frameKey;
                _timestamp = timestamp;
            }
        }

        public override void FetchFrame()
        {
            if (_frames.Count == 0)
            {
                _helper.SetArgs(AllFramesReadyEventArgs.CreateInvalid());
                return;
            }

            DataPool<FrameKey, HashSet<EventArgs>>.Entry entry = Stream.DataPool.CheckOutFreeEntryForUpdate();
            entry.Key = _frameKey;
            entry.Value = _frames;
            Stream.DataPool.CheckInEntryForUpdate(entry);
            _helper.SetArgs(AllFramesReadyEventArgs.Create(Stream, _frameKey, _timestamp));

            _frames = new HashSet<EventArgs>();
            _frameKey = FrameKey.Invalid;
        }
    }
}
