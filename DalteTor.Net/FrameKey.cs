/*
 * Identifies one frame of one stream: the engine's frame number and the gesture (element) that
 * produced it. A struct, so a copy of Invalid can be changed without touching Invalid itself. Pools
 * look entries up by equality of both fields; the dispatcher orders frames by FrameNumberKey.
 */
using DalteTor.Net.Interop.Types;

namespace DalteTor.Net
{
    public struct FrameKey
    {
        /// <summary>
        /// Marks "no frame"; engine frame numbers are never negative.
        /// </summary>
        public static FrameKey Invalid
        {
            get { return new FrameKey { FrameNumberKey = -1 }; }
        }

        public long FrameNumberKey { get; set; }

        public tagDALTETOR_MD_GESTURE_e EventKey { get; set; }
    }
}
