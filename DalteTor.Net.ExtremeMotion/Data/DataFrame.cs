/*
 * Wraps one locked pool entry of the skeleton stream as a frame that callers read while it stays
 * open. Create asks the stream to lock the entry stored under a frame key and builds a frame only
 * if that entry still exists, so an overwritten key yields null. Skeletons reads the pooled array
 * itself. Extract copies that array into a standalone struct for native use.
 */
namespace DalteTor.Net.ExtremeMotion.Data
{
    #region Using Directives

    using System;
    using BaseTypes;
    using Patterns;

    #endregion

    /// <summary>
    /// Represents a skeleton frame from the <see cref="DataStream"/>.
    /// </summary>
    public class DataFrame : FrameBase<FrameKey, Data.Skeleton[]>, IDisposable
    {
        private DataFrame(DataStream skeletonStream, FrameKey frameKey, long timestamp, DataPool<FrameKey, Skeleton[]>.Entry skeletonData)
            : base(skeletonStream, frameKey, timestamp, skeletonData)
        {
        }

        /// <summary>
        /// Opens the next available <see cref="DataFrame"/>. In case a frame is not available, it returns 
        /// null.
        /// </summary>
        /// <param name="skeletonStream">Which stream to open the frame from</param>
        /// <param name="frameKey">The frame key of this frame.</param>
        /// <param name="timestamp">The timestamp of this frame.</param>
        /// <returns>A valid <see cref="DataFrame"/> instance if a frame was open,
        /// and null otherwise</returns>
        /// <remarks>
        /// The caller can open a frame in response to the frame ready event <see cref="DataFrameReadyEventArgs.OpenFrame"/>.
        /// When the user is done with this frame, it should call Dispose to release the frame to the pool.
        /// The pool has two frames, so no more than two frames should be opened, and must be disposed when finished.
        /// </remarks>
        internal static DataFrame Create(DataStream skeletonStream, FrameKey frameKey, long timestamp)
        {
            DataFrame result = null;
            // LockEntry returns null when no pool entry holds this key, for example after newer
            // frames have reused it.
            Patterns.DataPool<FrameKey, Skeleton[]>.Entry skeletonData = skeletonStream.LockEntry(frameKey);

            if (skeletonData != null)
            {
                result = new DataFrame(skeletonStream, frameKey, timestamp, skeletonData);
            }

            return result;
        }

        /// <summary>
        /// Returns the pooled array itself, not a copy, so its contents belong to the pool entry
        /// this frame has locked.
        /// </summary>
        public Skeleton[] Skeletons
        {
            get { return DataEntry.Value; }
        }

        #region extract for native

        internal struct DataFrameExtract
        {
            public FrameKey FrameKey { get; internal set; }

            public long Timestamp { get; internal set; }

            public Skeleton[] Skeletons { get; internal set; }
        }

        /// <summary>
        /// The new array is separate, but it holds the same Skeleton references as the frame's
        /// array. When DataStream later reuses the entry, it overwrites those objects in place with
        /// CopyFrom, and the changes show through the extract.
        /// </summary>
        internal static DataFrameExtract Extract(DataFrame frame)
        {
            DataFrameExtract data = new DataFrameExtract()
            {
                FrameKey = frame.FrameKey,
                Timestamp = frame.Timestamp,
                Skeletons = new Skeleton[frame.Skeletons.Length]
            };

            // The lengths are equal by construction, so CopyTo copies every element reference
            // starting at index zero.
            frame.Skeletons.CopyTo(data.Skeletons, 0);

            return data;
        }

        #endregion
    }
}
