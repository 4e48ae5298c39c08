/*
 * Holds a skeleton point as three spatial coordinates and two normalised image coordinates in
 * floats. It converts from the native integer struct by dividing each field by 3840, and back by
 * multiplying and truncating. Equality compares all five components with float.Equals, and the
 * operators and hash code build on it, so equal points hash alike.
 */
namespace DalteTor.Net.ExtremeMotion.Data
{
    #region Using Directives

    using System;
    using Interop.Types;

    #endregion

    /// <summary>
    /// Represents a skeleton point.
    /// </summary>
    [Serializable]
    public struct Point
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public float ImgCoordNormHorizontal { get; set; }
        public float ImgCoordNormVertical { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Point"/> struct.
        /// </summary>
        /// <param name="native"> the native structure to copy the values from</param>
        internal Point(DALTETOR_SkeletonPoint_s native) : this()
        {
            // x, y and z map to X, Y and Z, w to ImgCoordNormHorizontal and h to
            // ImgCoordNormVertical; for example, native 1920 becomes 0.5.
            this.X = (float)native.x / 3840f;
            this.Y = (float)native.y / 3840f;
            this.Z = (float)native.z / 3840f;
            this.ImgCoordNormHorizontal = (float)native.w / 3840f;
            this.ImgCoordNormVertical= (float)native.h / 3840f;
        }

        /// <summary>
        /// Converts to built in type.
        /// </summary>
        /// <returns>The converted type.</returns>
        internal DALTETOR_SkeletonPoint_s ToNative()
        {
            // The int cast truncates toward zero, so small values are lost: X 0.5 gives 1920, but
            // X -0.0001 gives -0.384, which is stored as 0.
            return new DALTETOR_SkeletonPoint_s
            {
                x = (int)(X * 3840f),
                y = (int)(Y * 3840f),
                z = (int)(Z * 3840f),
                w = (int)(ImgCoordNormHorizontal * 3840f),
                h = (int)(ImgCoordNormVertical * 3840f)
            };
        }

        /// <summary>
        /// Determines whether the specified System.Object equals this instance.
        /// </summary>
        /// <param name="obj">
        /// The System.Object to compare.
        /// </param>
        /// <returns>
        /// True if the Object is equal to specified System.Object.
        /// False otherwise.
        /// </returns>

        public override bool Equals(object obj)
        {
            // Null or any object that is not a boxed Point gives false.
            return obj is Point && this.Equals((Point)obj);
        }

        /// <summary>
        /// Tests if this <see cref="Point"/>
        /// matches <paramref name="skeletonPoint"/>.
        /// </summary>
        /// <returns>
        /// True if this <see cref="Point"/>
        /// matches <paramref name="skeletonPoint"/>.
        /// </returns>
        public bool Equals(Point skeletonPoint)
        {
            // float.Equals treats NaN as equal to NaN, unlike the float == operator, so points
            // with NaN in the same component compare equal.
            return
                this.X.Equals(skeletonPoint.X) &&
                this.Y.Equals(skeletonPoint.Y) &&
                this.Z.Equals(skeletonPoint.Z) &&
                this.ImgCoordNormHorizontal.Equals(skeletonPoint.ImgCoordNormHorizontal) &&
                this.ImgCoordNormVertical.Equals(skeletonPoint.ImgCoordNormVertical);
        }

        /// <summary>
        /// Provides the hash code for the point.
        /// </summary>
        /// <returns>Hash based on the point's coordinates.</returns>
        public override int GetHashCode()
        {
            // Summing the component hashes gives equal points equal hashes; points that differ
            // only by swapped components, such as X and Y exchanged, get the same hash too.
            return this.X.GetHashCode() + this.Y.GetHashCode() + this.Z.GetHashCode() + this.ImgCoordNormHorizontal.GetHashCode() + this.ImgCoordNormVertical.GetHashCode();
        }

        /// <summary>
        /// Computes the equality of two <see cref="Point"/> object.
        /// </summary>
        /// <returns>
        /// True if <paramref name="skeletonPoint1"/> and <paramref name="skeletonPoint2"/>
        /// are equal. False otherwise.
        /// </returns>
        public static bool operator ==(Point skeletonPoint1, Point skeletonPoint2)
        {
            // Goes through Equals, so == here follows float.Equals rules, including NaN equal to
            // NaN.
            return skeletonPoint1.Equals(skeletonPoint2);
        }

        /// <summary>
        /// Computes the inequality of two <see cref="Point"/> objects.
        /// </summary>
        /// <returns>
        /// True if <paramref name="skeletonPoint1"/> and <paramref name="skeletonPoint2"/>
        /// are not equal. False otherwise.
        /// </returns>
        public static bool operator !=(Point skeletonPoint1, Point skeletonPoint2)
        {
            return !skeletonPoint1.Equals(skeletonPoint2);
        }
    }
}
