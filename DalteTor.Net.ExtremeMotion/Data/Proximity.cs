/*
 * Holds a skeleton's proximity as a float, scaled from the native integer by dividing it by 3840;
 * for example, a native 1920 becomes 0.5.
 */
namespace DalteTor.Net.ExtremeMotion.Data
{
    using System.Diagnostics;

    [DebuggerDisplay("nativeSkeletonProximity = {this._skeletonProximity}")]
    public struct Proximity
    {
        private float _skeletonProximity;

        public float SkeletonProximity
        {
            get { return _skeletonProximity; }
            set { _skeletonProximity = value; }
        }

        internal Proximity(int nativeSkeletonProximity)
            : this()
        {
            this._skeletonProximity = (float)nativeSkeletonProximity / 3840f;
        }
    }
}
