/*
 * A stream of color preview images. Enable subscribes one engine gesture for the client and
 * Disable removes it. StoreColorImageData copies each incoming image and its warnings into an
 * entry from a pool of seventeen.
 */
using System;
using DalteTor.Net.BaseTypes;
using DalteTor.Net.Exceptions;
using DalteTor.Net.Interop.Manager;
using DalteTor.Net.Patterns;

namespace DalteTor.Net.ColorImage
{
    /// <summary>
    /// Represents a stream of color images
    /// and provides a mechanism to access these images
    /// </summary>
    public class ColorImageStream : ImageStreamBase<FrameKey, ColorImage>
    {
        internal ColorImageStream(IGenerator generator)
            : base(generator, COLOR_POOL_DEPTH)
        { }

        #region Fields

        /// <summary>
        /// Pool depth passed to the base stream through the constructor.
        /// </summary>
        internal const int COLOR_POOL_DEPTH = 17;

        private Interop.Types.tagDALTETOR_MD_GESTURE_e[] _gestureArray = 
        {
            Interop.Types.tagDALTETOR_MD_GESTURE_e.DALTETOR_MD_GESTURE_PREVIEW_IMAGE
        };

        #endregion // Fields

        public override void Enable()
        {
            // This check runs before the lock is taken, so repeated Enable calls return without
            // calling the engine.
            if (IsEnabled) return;
            using (EnterWriteLock())
            {
                // The whole Handleables array, with its length, is what gets added for ClientID.
                EngineErrorHandler.Handle(Client.AddGestures(ClientID, Handleables.Length, Handleables), "Could not enable ColorImageStream");
                IsEnabled = true;
            }
        }

        /// <summary>
        /// No lock is taken here. The ColorImageFrameReady remove accessor calls this while holding
        /// the write lock.
        /// </summary>
        public override void Disable()
        {
            if (!IsEnabled) return;
            EngineErrorHandler.Handle(Client.RemoveGestures(ClientID, Handleables.Length, Handleables), "Could not disable ColorImageStream");
            IsEnabled = false;
        }

        public override Interop.Types.tagDALTETOR_MD_GESTURE_e[] Handleables
        {
            get { return _gestureArray; }
        }

        internal void StoreColorImageData(FrameKey frameKey, long timeStamp, Tuple<byte[], ImageWarnings> colorImageData)
        {
            // Null data returns before any pool entry is checked out.
            if (colorImageData == null)
                return;

            DataPool<FrameKey, ColorImage>.Entry entry = DataPool.CheckOutFreeEntryForUpdate();
            entry.Key = frameKey;
            if (entry.Value == null)
            {
                // The buffer is sized from the first image stored in this entry and reused
                // afterwards. Array.CopyTo throws if a later image is longer than the buffer.
                entry.Value = new ColorImage(colorImageData.Item1.Length);
            }

            colorImageData.Item1.CopyTo(entry.Value.Image, 0);
            entry.Value.Warnings = colorImageData.Item2;
            // The entry is checked back in only after the bytes and warnings are in place.
            DataPool.CheckInEntryForUpdate(entry);
        }
    }
}
