/*
 * Adds to the base stream a warnings value and an image format. The format starts as a default
 * ImageInfo; for the color stream, Initialize replaces it.
 */
using DalteTor.Net.Interop.Types;

namespace DalteTor.Net.BaseTypes
{
    public abstract class ImageStreamBase<K, V> : StreamBase<K, V>, IImageStream
    {
        #region Fields

        /// <summary>
        /// Internal, so code in the same assembly can write warnings directly, while outside
        /// callers can only read them through the property.
        /// </summary>
        internal ImageStreamWarnings _warnings;

        #endregion // Fields

        public ImageStreamBase(IGenerator main, int poolDepth)
            : base(main, poolDepth)
        {
            StreamImageInfo = new ImageInfo();
        }

        public ImageStreamWarnings Warnings
        {
            get { return _warnings; }
            protected set { _warnings = value; }
        }

        public ImageInfo StreamImageInfo { get; set; }
    }
}
