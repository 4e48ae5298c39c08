/*
 * Base frame types hold a locked data-pool entry from a stream, together with its key and
 * timestamp, and give the entry back to the stream when disposed. Dispose runs the release at most
 * once and under a lock, then clears the entry. The image subclass copies width and height from
 * the image info at construction and leaves bits per pixel and data length to derived types.
 */
using System;
using System.Threading;
using DalteTor.Net.Interop.Types;
using DalteTor.Net.Patterns;

namespace DalteTor.Net.BaseTypes
{
    /// <summary>
    /// This is the base Frame type representing a synchronized group of images (frames) from a single NIRA device
    /// All other frame types (in MultipleSourceFrame) are supersets of this type and will contain
    /// all the frames enumerated here as well.
    /// </summary>
    public abstract class FrameBase<K,V> : IFrame<K,V> 
    {
        protected IStream<K,V> _stream;
        /// <summary>
        /// Dispose sets this to 1 on its first call; Interlocked.Exchange turns a second or
        /// concurrent call into a no-op, so the entry is unlocked at most once.
        /// </summary>
        private int _isDisposed;

        protected DataPool<K,V>.Entry DataEntry { get; private set; }

        private readonly object _dataAccessLock = new object();

        protected FrameBase(StreamBase<K,V> stream, K frameKey, long timestamp, DataPool<K,V>.Entry data)
        {
            _stream = stream;
            FrameKey = frameKey;
            Timestamp = timestamp;
            DataEntry = data;
        }
        
        public IStream<K,V> Stream { get { return _stream; } }
        public K FrameKey { get; private set; }
        public long Timestamp { get; private set; }

        public void Dispose()
        {
            if (0 == Interlocked.Exchange(ref _isDisposed, 1))
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// The finalizer passes false, which releases nothing: the pool entry goes back to the
        /// stream only through an explicit Dispose.
        /// </summary>
        ~FrameBase()
        {
            Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unlock and clear happen together under _dataAccessLock. Afterwards DataEntry is
                // null, so subclass accessors that read DataEntry.Value throw.
                lock (_dataAccessLock)
                {
                    Stream.UnlockEntry(DataEntry);
                    DataEntry = null;
                }
            }
        }
    }


    public abstract class ImageFrameBase<K,V> : FrameBase<K,V>, IImageFrame
    {
        public int Width { get; private set; }
        public int Height { get; private set; }
        public ImageWarnings Warnings { get; protected set; }

        public abstract int BitsPerPixel { get; }

        public abstract int PixelDataLength { get; }

        public ImageFrameBase(ImageInfo imageInfo, StreamBase<K,V> stream, K frameKey, long timestamp, DataPool<K,V>.Entry data, ImageWarnings warnings)
            : base(stream, frameKey, timestamp, data)
        {
            Height = imageInfo.Height;
            Width = imageInfo.Width;
            Warnings = warnings;
        }
    }
}
