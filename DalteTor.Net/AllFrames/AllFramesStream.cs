/*
 * The stream behind the all-frames event. It subscribes no gesture of its own: its pool holds, per
 * dispatch pass, the set of events the other streams raised.
 */
using System;
using System.Collections.Generic;
using DalteTor.Net.BaseTypes;
using DalteTor.Net.Interop.Types;

namespace DalteTor.Net.AllFrames
{
    public class AllFramesStream : StreamBase<FrameKey, HashSet<EventArgs>>
    {
        internal const int ALL_FRAMES_POOL_DEPTH = 2;

        private readonly tagDALTETOR_MD_GESTURE_e[] _gestureArray = new tagDALTETOR_MD_GESTURE_e[0];

        internal AllFramesStream(IGenerator generator)
            : base(generator, ALL_FRAMES_POOL_DEPTH)
        {
        }

        public override void Enable()
        {
            IsEnabled = true;
        }

        public override void Disable()
        {
            IsEnabled = false;
        }

        public override tagDALTETOR_MD_GESTURE_e[] Handleables
        {
            get { return _gestureArray; }
        }
    }
}
