/*
 * Describes one joint as a point, a joint type and a tracking state, and converts to and from the
 * native joint struct. The point is scaled through Point's native constructor and ToNative.
 */
namespace DalteTor.Net.ExtremeMotion.Data
{
    using DalteTor.Net.ExtremeMotion.Interop.Types;
    using Interop;

    public struct Joint
    {
        public Point skeletonPoint { get; internal set; }
        public JointType jointType { get; internal set; }
        public JointTrackingState jointTrackingState { get; internal set; }

        /// <summary>
        /// constructor that allows to set the 3 fields
        /// </summary>
        /// <param name="jointType"># of the joint</param>
        /// <param name="point">position depicted as <see cref="Point"/> object </param>
        /// <param name="jointTrackingState">tracking state</param>
        public Joint(JointType jointType, Point point, JointTrackingState jointTrackingState)
            : this()
        {
            skeletonPoint = point;
            this.jointType = jointType;
            this.jointTrackingState = jointTrackingState;
        }

        /// <summary>
        /// Changes this struct, so it takes effect only when called on a variable such as an array
        /// element, not on a copy returned by a property or indexer.
        /// </summary>
        internal void CopyFrom(DALTETOR_Joint_s joint)
        {
            skeletonPoint = new Point(joint.skeletonPoint);
            jointType = joint.jointType;
            jointTrackingState = joint.jointTrackingState;
        }

        internal void ToNative(out DALTETOR_Joint_s native)
        {
        // Builds a fresh native struct; Point.ToNative truncates the point's values to integers.
        native = new DALTETOR_Joint_s
            {
                jointTrackingState = jointTrackingState,
                jointType = jointType,
                skeletonPoint = skeletonPoint.ToNative()
            };
        }
    }

}
