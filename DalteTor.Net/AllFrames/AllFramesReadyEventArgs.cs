/*
 * Event data for one all-frames dispatch pass. A valid instance carries the stream, the key of the
 * newest collected frame and its timestamp, and OpenFrame builds a frame from them. CreateInvalid
 * gives an instance with no stream, whose OpenFrame returns null.
 */
using System;
using System.Collections.Generic;
using DalteTor.Net.BaseTypes;

namespace DalteTor.Net.AllFrames
{
    /// <summary>
    /// Provides data for the AllFramesReady event, raised after each dispatch pass with the events
    /// the other streams raised in it.
    /// </summary>
    public sealed class AllFramesReadyEventArgs : FrameReadyEventArgsBase<AllFramesStream, FrameKey, HashSet<EventArgs>>
    {
        internal AllFramesReadyEventArgs(AllFramesStream stream, FrameKey frameKey, long timestamp, bool isValid) : base(stream, frameKey, timestamp, isValid) { }

        internal static AllFramesReadyEventArgs Create(AllFramesStream stream, FrameKey frameKey, long timestamp)
        {
            return new AllFramesReadyEventArgs(stream, frameKey, timestamp, true);
        }

        internal static AllFramesReadyEventArgs CreateInvalid()
        {
            return new AllFramesReadyEventArgs(null, FrameKey.Invalid, 0, false);
        }

        public override IFrame<FrameKey, HashSet<EventArgs>> OpenFrame()
        {
            if (!IsValid)
            {
                return null;
            }

            AllFramesFrame frame = AllFramesFrame.Create(Stream, FrameKey, Timestamp);
            if (frame == null)
            {
                // A failed open marks these args invalid, so every later OpenFrame call returns
                // null at once without trying again.
                IsValid = false;
            }

            return frame;
        }
    }
}
