using System;
using DalteTor.Net.BaseTypes;
using DalteTor.Net.Patterns;
namespace DalteTor.Net.ColorImage
{
    /// <summary>
    /// Provides data for the ColorImageFrameReady event which is raised whenever a color image frame becomes available. 
    /// </summary>
    public sealed class ColorImageFrameReadyEventArgs : FrameReadyEventArgsBase<ColorImageStream, FrameKey, ColorImage>
    {
        internal ColorImageFrameReadyEventArgs(ColorImageStream stream, FrameKey frameKey, long timestamp, Boolean isValid) : base(stream, frameKey, timestamp, isValid) { }

        internal static ColorImageFrameReadyEventArgs Create(ColorImageStream stream, FrameKey frameKey, long timestamp)
        {
            return new ColorImageFrameReadyEventArgs(stream, frameKey, timestamp, true);
        }

        internal static ColorImageFrameReadyEventArgs CreateInvalid()
        {
            return new ColorImageFrameReadyEventArgs(null, FrameKey.Invalid, 0, false);
        }

        /// <summary>
        /// Implement virtual function in EventArgs to open the corresponding frame from pool
        /// </summary>
        /// <returns>
        /// Frame object implementing IFrame
        /// </returns>
        public override IFrame<FrameKey, ColorImage> OpenFrame()
        {
            if (!IsValid)
            {
                return null;
            }

            ColorImageFrame frame = ColorImageFrame.Create(Stream, this.FrameKey, Timestamp);
            if (frame == null)
            {
                IsValid = false;
            }

            return frame;
        }
    }
}
