/*
 * Turns each frame's native skeleton tuples into pooled Skeleton arrays, and adds or removes the
 * stream's gesture kinds with the client. StoreSkeletonData checks out a free pool entry and
 * rebuilds each skeleton through the reusable _jointCollection and _skeleton holders, optionally
 * smoothing the two hand joints. It then copies the result into the entry and checks the entry
 * back in, where DataFrame.Create can lock it. Smoothing exists only after
 * Enable(TransformSmoothParameters) has created a Smoother. Because the scratch holders are
 * shared, StoreSkeletonData calls must not overlap.
 */
namespace DalteTor.Net.ExtremeMotion.Data
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using BaseTypes;
    using ExtremeMotion;
    using DalteTor.Net.Exceptions;
    using DalteTor.Net.ExtremeMotion.Interop.Types;
    using DalteTor.Net.Interop;
    using Interop;
    using Interop.Types;
    using Patterns;

    #endregion

    /// <summary>
    /// Get "By Pull" access to <see cref="DataFrame"/>.
    /// </summary>
    public class DataStream : StreamBase<FrameKey, Data.Skeleton[]>
    {
        private const int SKELETON_POOL_DEPTH = 2;
        /// <summary>
        /// Must equal the length of _listOfJointsToSmooth, because the Smoother loops over its own
        /// joint count rather than over the array it is given.
        /// </summary>
        private const int NUM_OF_JOINTS_TO_SMOOTH = 2;

        /// <summary>
        /// The three gesture kinds sent to the client by Enable and Disable through Handleables.
        /// </summary>
        private readonly DalteTor.Net.Interop.Types.tagDALTETOR_MD_GESTURE_e[] _gestureArray = new[] { DalteTor.Net.Interop.Types.tagDALTETOR_MD_GESTURE_e.DALTETOR_MD_GESTURE_SKELETON, DalteTor.Net.Interop.Types.tagDALTETOR_MD_GESTURE_e.DALTETOR_MD_GESTURE_META_DATA_RAW, DalteTor.Net.Interop.Types.tagDALTETOR_MD_GESTURE_e.DALTETOR_MD_GESTURE_HEAD_ROTATION };
       

        /// <summary>
        /// Intermediate joint collection holder, used by the native code.
        /// </summary>
        private JointCollection _jointCollection;

        /// <summary>
        /// Intermediate skeleton holder, used by the native code.
        /// </summary>
        private Skeleton _skeleton;

        private Smoother _smoother;

        private bool _isSmoothingEnabled;
        /// <summary>
        /// The order fixes the smoother slots: slot 0 always follows the left hand and slot 1 the
        /// right, so the order must stay the same between frames.
        /// </summary>
        private JointType[] _listOfJointsToSmooth;
      
        internal DataStream(GeneratorBase generator)
            : base(generator, SKELETON_POOL_DEPTH)
        {
            _jointCollection = new JointCollection();
            _skeleton = new Skeleton();
            _isSmoothingEnabled = false;
            _listOfJointsToSmooth = new JointType[NUM_OF_JOINTS_TO_SMOOTH] {JointType.HandLeft, JointType.HandRight };
        }

        #region Smoothing related

        /// <summary>
        /// Enables or disables smoothing. 
        /// </summary>
        /// <param name="enable">True to enable smoothing, false to disable.</param>
        private void SetSmoothingState(bool enable, TransformSmoothParameters smoothParameters)
        {
            // Acts only the first time smoothing is requested. Once a smoother exists, later
            // calls, including ones with different parameters, leave it and its parameters
            // unchanged. The write lock covers creating and configuring the smoother together with
            // setting the flag.
            if (enable && _smoother == null )
            {
                using (AutoLock writeLock = EnterWriteLock())
                {
                    _smoother = new Smoother(NUM_OF_JOINTS_TO_SMOOTH);
                    // Smoothing becomes the smoother's weight on new input and Correction its
                    // weight on the trend change.
                    _smoother.SetParameters(smoothParameters.Smoothing, smoothParameters.Correction, smoothParameters.OutlierRemovalSensitivity, smoothParameters.MaxNumberOfConsecutiveRemovals);
                    _isSmoothingEnabled = enable;
                }
            }
        }

        /// <summary>
        /// Updates the joints collection class used natively by the SDK with new smoothed joints.
        /// </summary>
        /// <param name="frameNumber">The current frame number.</param>
        /// <param name="typeArray">The array of JointTypes that need smoothing.</param>
        internal void UpdateJointsCollectionWithSmoothedJoints(long frameNumber, JointType[] typeArray)
        {
            int length = typeArray.Length;

            Point[] inputs = new Point[length];
            Point[] outputs = new Point[length];

            // Gathers the current points in typeArray order; index i here is smoother slot i on
            // every frame.
            for (int i = 0; i < length; ++i)
            {
                inputs[i] = this._jointCollection[typeArray[i]].skeletonPoint;
            }

            // When the smoother returns false, because the frame number is older than the last
            // smoothed one, the raw points stay in the collection.
            if (this._smoother.SmoothAndRemoveOutliers(inputs, out outputs, frameNumber))
            {
                for (int i = 0; i < length; ++i)
                {
                    // Keeps the type and tracking state and replaces only the point. The indexer
                    // setter throws if the stored jointType differs from the slot it is written
                    // to.
                    this._jointCollection[typeArray[i]] = new Joint()
                    {
                        skeletonPoint = outputs[i],
                        jointType = this._jointCollection[typeArray[i]].jointType,
                        jointTrackingState = this._jointCollection[typeArray[i]].jointTrackingState
                    };
                }
            }
        }

        #endregion

        internal void StoreSkeletonData(FrameKey frameKey, long timeStamp, KeyValuePair<int, Tuple<int, DALTETOR_Joint_s[], FrameEdges, DALTETOR_ProcessStatus_e>>[] skeletonData)
        {
            // A null batch stores nothing and checks out no entry.
            if (skeletonData == null)
            {
                return;
            }

            // The checked-out entry is given the new key, rewritten below and checked back in at
            // the end.
            DataPool<FrameKey, Skeleton[]>.Entry entry = DataPool.CheckOutFreeEntryForUpdate();

            entry.Key = frameKey;

            // Reallocates only when the array is missing or is not of length one, which equals
            // MAX_SKELETON_ARRAY_SIZE, or when the batch is empty, so that no skeleton of an
            // earlier frame stays in the entry. Otherwise the existing Skeleton objects are reused,
            // so no allocation happens per frame.
            if (entry.Value == null || entry.Value.Length != Interop.Types.Constants.MAX_SKELETON_ARRAY_SIZE || skeletonData.Length == 0)
            {
                entry.Value = new Skeleton[Interop.Types.Constants.MAX_SKELETON_ARRAY_SIZE];
            }

            // Each tuple gives Key as tracking id, Item1 as native proximity, Item2 as native
            // joints, Item3 as clipped edges and Item4 as process status. The entry array has one
            // slot, so a batch must hold at most one skeleton.
            for (int index = 0; index < skeletonData.Length; index++)
            {
                _jointCollection.CopyFrom(skeletonData[index].Value.Item2);

                if (_isSmoothingEnabled)
                {
                 
                    // Only steady frames are smoothed. Any other status calls LostTracking, so the
                    // next steady frame restarts the filter from raw input instead of blending
                    // with positions from before the gap.
                    if (skeletonData[index].Value.Item4 == DALTETOR_ProcessStatus_e.SS_STEADY )
                    {
                        UpdateJointsCollectionWithSmoothedJoints(frameKey.FrameNumberKey, _listOfJointsToSmooth);
                    }
                    else
                    {
                        _smoother.LostTracking();
                    }
                }

                // The head joint's point is passed as the position, and the tracking state is
                // derived from the head joint's state together with Item4.
                _skeleton.InitFrom(
                    _jointCollection[JointType.Head].skeletonPoint,
                    _jointCollection,
                    skeletonData[index].Key,
                    skeletonData[index].Value.Item1,
                    skeletonData[index].Value.Item3, 
                    skeletonData[index].Value.Item4);

                // The first time, a separate copy is made so the pool never holds the shared
                // _skeleton holder; later frames overwrite that copy in place.
                if (entry.Value[index] == null)
                {
                    entry.Value[index] = new Skeleton(_skeleton);
                }
                else
                {
                    entry.Value[index].CopyFrom(_skeleton);
                }
            }

            // Checked in only after every skeleton in the batch has been written.
            DataPool.CheckInEntryForUpdate(entry);
        }

        public override void Enable()
        {
            // Repeated calls return early, so the gestures are added once per enabled period.
            if (IsEnabled)
            {
                return;
            }

            using(AutoLock autoLock = EnterWriteLock())
            {
                // IsEnabled is set only after the AddGestures result has been passed through
                // EngineErrorHandler.Handle.
                EngineErrorHandler.Handle(DalteTor.Net.Interop.Manager.Client.AddGestures(ClientID, this.Handleables.Length, this.Handleables), "Could not enable DataStream");
                IsEnabled = true;
            }
        }

        public void Enable(TransformSmoothParameters smoothParameters)
        {
            // Only Smoothing and Correction are range-checked, each to the closed range 0 to 1.
            // For example, Smoothing 1.2 throws before the stream is enabled. The outlier settings
            // pass through unchecked.
            if (smoothParameters.Smoothing < 0f || smoothParameters.Smoothing > 1f || smoothParameters.Correction < 0f || smoothParameters.Correction > 1f)
                throw new ArgumentOutOfRangeException("smoothParameters");

            Enable();
            // The stream is registered before the smoother exists, so frames stored in between are
            // not smoothed.
            SetSmoothingState(true, smoothParameters);
        }

        public override void Disable()
        {
            if (!IsEnabled)
            {
                return;
            }

            // The smoother and _isSmoothingEnabled are left as they are, so enabling again later
            // keeps the earlier smoothing and its parameters.
            EngineErrorHandler.Handle(DalteTor.Net.Interop.Manager.Client.RemoveGestures(ClientID, this.Handleables.Length, this.Handleables), "Could not disable DataStream");
            IsEnabled = false;
        }

        public override DalteTor.Net.Interop.Types.tagDALTETOR_MD_GESTURE_e[] Handleables
        {
            get
            {
                // Returns the same array instance every time, so a caller that changes it also
                // changes what Enable and Disable send.
                return this._gestureArray;
            }
            
        }
    }
}
