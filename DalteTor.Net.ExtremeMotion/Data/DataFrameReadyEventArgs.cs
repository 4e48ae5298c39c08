/*
 * Carries one stored skeleton frame's stream, key and timestamp to frame-ready handlers, and opens
 * that frame on request. OpenFrame asks DataFrame.Create to lock the matching pool entry. Create
 * gives a valid instance. CreateInvalid gives one with no stream, FrameKey.Invalid and timestamp
 * zero, and its OpenFrame always returns null.
 */
namespace DalteTor.Net.ExtremeMotion.Data
{
    public sealed class DataFrameReadyEventArgs : BaseTypes.FrameReadyEventArgsBase<DataStream, FrameKey, Data.Skeleton[]>
    {
        internal DataFrameReadyEventArgs(DataStream stream, FrameKey frameKey, long timestamp, bool isValid)
            : base(stream, frameKey, timestamp, isValid)
        {
        }

        internal static DataFrameReadyEventArgs Create(DataStream stream, FrameKey frameKey, long timestamp)
        {
            return new DataFrameReadyEventArgs(stream, frameKey, timestamp, true);
        }

        /// <summary>
        /// For cases with no frame to report; because IsValid is false, OpenFrame never touches the
        /// null stream.
        /// </summary>
        internal static DataFrameReadyEventArgs CreateInvalid()
        {
            return new DataFrameReadyEventArgs(null, Net.FrameKey.Invalid, 0, false);
        }

        /// <summary>
        /// Open the DataFrame so that external code can access it. OpenFrame must be called after receiving a
        /// parameter of type <see cref="DataFrameReadyEventArgs"/>, and Dispose should be called in order
        /// to reduce the number of referencer to the frame, and return it to the pool of objects
        /// if there are no other references to it.
        /// </summary>
        /// <returns>
        /// An <see cref="IFrame{TFrameKey,TData}"/> who is a <see cref="DataFrame"/> in case there is one available,
        /// and null otherwise (frame is no longer available, beacuse it was overwritten), or if it was not found. 
        /// </returns>
        public override IFrame<FrameKey, Skeleton[]> OpenFrame()
        {
            if (!IsValid)
            {
                return null;
            }

            DataFrame dataFrame = DataFrame.Create(Stream, FrameKey, Timestamp);

            // A null result means the key is gone from the pool; clearing IsValid makes later
            // OpenFrame calls on these arguments return null at once instead of searching the pool
            // again.
            if (dataFrame == null)
            {
                IsValid = false;
            }

            return dataFrame;
        }
    }
}
