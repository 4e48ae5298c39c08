/*
 * Holds one Joint per JointType value in an array indexed by the enum's numeric value. The joints
 * are filled from native joint structs or from another collection, and read through the indexer or
 * the named properties. DataStream reuses one instance per frame: it overwrites the instance from
 * native data, then writes smoothed hand joints back through the indexer.
 */
namespace DalteTor.Net.ExtremeMotion.Data
{
    #region Using Directives

    using System;
    using Interop;
    using Interop.Types;

    #endregion

    /// <summary>
    /// The set of joints in a <see cref="Skeleton"/> instance that contains the data from one skeleton.
    /// </summary>
    [Serializable]
    public class JointCollection
    {
        /// <summary>
        /// Native joints list that represent the current skeleton.
        /// </summary>
        private readonly Joint[] _skeletonData;

        /// <summary>
        /// Gets the number of joints.
        /// </summary>
        public int Count { get { return this._skeletonData.Length; } }

        internal Joint this[JointType jointType]
        {
            get
            {
                // The enum value is the array index, so JointType values must run from zero to
                // Count minus one; any other value throws IndexOutOfRangeException.
                return this._skeletonData[(int)jointType];
            }

            set
            {
                // Keeps each slot matched to its type; for example, storing a HandLeft joint under
                // HandRight throws.
                if (value.jointType != jointType)
                {
                    throw new ArgumentException("IncorrectJointType");
                }

                this._skeletonData[(int)jointType] = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JointCollection"/> class.
        /// </summary>
        public JointCollection()
        {
            _skeletonData = new Joint[Skeleton.JointTypeValues.Length];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JointCollection"/> class.
        /// </summary>
        public JointCollection(Joint[] joints)
        {
            // Wraps the caller's array without copying it, so Count is that array's length and
            // later changes to the array show through.
            this._skeletonData = joints;
        }

        internal JointCollection(DALTETOR_Joint_s[] joints)
        {
            _skeletonData = new Joint[Skeleton.JointTypeValues.Length];
            CopyFrom(joints);
        }

        /// <summary>
        /// Copies from already allocated native structure.
        /// </summary>
        /// <param name="joints">the structure to copy from</param>
        [Obsolete("DALTETOR_Joint_s should not be used outside the SDK. Use the Joint structure instead")]
        internal void CopyFrom(DALTETOR_Joint_s[] joints)
        {
            // The native array must hold at least one entry per JointType value, and each slot
            // takes its type from the native struct, not from i. Calling CopyFrom on the array
            // element updates the stored struct in place, because an array element is a variable,
            // not a copy.
            for (int i = 0; i < Skeleton.JointTypeValues.Length; i++)
            {
                _skeletonData[i] = new Joint();
                _skeletonData[i].CopyFrom(joints[i]);
            }
        }

        /// <summary>
        /// Copies to already allocated native structure.
        /// </summary>
        /// <param name="joints">the structure to copy to</param>
        internal void CopyTo(out DALTETOR_Joint_s[] joints)
        {
            // Always allocates a new native array and never reuses one from the caller.
            joints = new DALTETOR_Joint_s[Skeleton.JointTypeValues.Length];

            for (int i = 0; i < Skeleton.JointTypeValues.Length; i++)
            {
                _skeletonData[i].ToNative(out joints[i]);
            }
        }

        public void CopyFrom(JointCollection joints)
        {
            if (null != joints)
            {
                // Copies the Joint values, so the two collections share no storage afterwards. A
                // null source leaves this collection unchanged, and a source longer than this
                // collection makes CopyTo throw ArgumentException.
                joints._skeletonData.CopyTo(this._skeletonData, 0);
            }
        }

        public Joint Head { get { return this[JointType.Head]; } }

        public Joint ShoulderCenter { get { return this[JointType.ShoulderCenter]; } }

        public Joint Spine { get { return this[JointType.Spine]; } }

        public Joint ShoulderLeft { get { return this[JointType.ShoulderLeft]; } }

        public Joint ShoulderRight { get { return this[JointType.ShoulderRight]; } }

        public Joint ElbowLeft { get { return this[JointType.ElbowLeft]; } }

        public Joint ElbowRight { get { return this[JointType.ElbowRight]; } }

        public Joint HandRight { get { return this[JointType.HandRight]; } }

        public Joint HandLeft { get { return this[JointType.HandLeft]; } }

        public Joint HipCenter { get { return this[JointType.HipCenter]; } }
    }
}
