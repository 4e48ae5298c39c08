using System;
using DalteTor.Net.BaseTypes;
using DalteTor.Net.Patterns;

namespace DalteTor.Net.ColorImage
{
    /// <summary>
    /// Provides a single color image frame of data.
    /// </summary>
    public class ColorImageFrame : ImageFrameBase<FrameKey, ColorImage>, IDisposable
    {
        private ColorImageFrame(ColorImageStream colorImageStream, FrameKey frameKey, long timestamp, DataPool<FrameKey,ColorImage>.Entry videoData)
            : base(colorImageStream.StreamImageInfo, colorImageStream, frameKey, timestamp, videoData, videoData.Value == null ? ImageWarnings.None : videoData.Value.Warnings)
        {
        }

        internal static ColorImageFrame Create(ColorImageStream colorStream, FrameKey frameKey, long timestamp)
        {
            ColorImageFrame Result = null;

            DataPool<FrameKey, ColorImage>.Entry entry = colorStream.LockEntry(frameKey);

            if (entry != null)
            {
                Result = new ColorImageFrame(colorStream, frameKey, timestamp, entry);
            }

            return Result;
        }

        #region public

        /// <summary>
        /// Gets the number of bits per pixel (bpp) available in this frame.
        /// </summary>
        public override int BitsPerPixel
        {
            get
            {
                return Stream.StreamImageInfo.BitsPerPixel;
            }
        }

        public override int PixelDataLength
        {
            get
            {
                return Height * Width * BitsPerPixel / 8;
            }
        }

        /// <summary>
        /// Gets the color image data of this ColorImageFrame instance.
        /// </summary>
        public ColorImage ColorImage
        {
            get
            {
                return this.DataEntry.Value;
            }
        }

        /// <summary>
        /// Gets the ColorImageStream that produced this ColorImageFrame instance.
        /// Could return null if the Stream was already disposed OR the frame was opened from an invalid frame Ready event that did not reference any stream.
        /// </summary>
        public new ImageStreamBase<FrameKey, ColorImage> Stream
        {
            get
            {
                return _stream as ImageStreamBase<FrameKey, ColorImage>;
            }
        }
        #endregion
    }
}
