/*
 * Holds one tracked person's data: tracking state, tracking id, proximity, joints and clipped
 * edges. DataStream fills a reusable instance with InitFrom from native values. It then copies
 * that instance into pooled ones with the copy constructor or CopyFrom, and both copy the joints
 * by value. The tracking state is derived from the head joint's state and the process status.
 */
namespace DalteTor.Net.ExtremeMotion.Data
{
    #region Using Directives

    using System;
    using ExtremeMotion;
    using Interop.Types;

    #endregion

    /// <summary>
    /// Holds data relevant to a single skeleton.
    /// </summary>
    [Serializable]
    public class Skeleton
    {
        public TrackingState TrackingState { get; set; }

        /// <summary>
        /// Gets the tracking ID number for the skeleton. This ID is constant for as long
        /// as a user is continuously tracked.
        /// </summary>
        public int TrackingId { get; internal set; }

        public Proximity Proximity { get; internal set; }
        public JointCollection Joints { get; internal set; }
        public FrameEdges ClippedEdges { get; internal set; }

        /// <summary>
        /// Computed once; its length sizes every JointCollection built without an explicit array.
        /// </summary>
        internal static readonly Array JointTypeValues = Enum.GetValues(typeof(JointType));

        /// <summary>
        /// Initializes a new instance of the <see cref="Skeleton"/> class.
        /// </summary>
        public Skeleton()
        {
            // Starts with one default Joint per JointType value.
            Joints = new JointCollection();

            DALTETOR_Joint_s joint = new DALTETOR_Joint_s();

            foreach (JointType v in JointTypeValues)
            {
                joint.jointType = v;
                Joints[v].CopyFrom(joint);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Skeleton"/> class.
        /// </summary>
        /// <param name="position">
        /// The position of the skeleton
        /// </param>
        /// <param name="joints">
        /// The set of joints.
        /// </param>
        /// <param name="trackingId">
        /// The tracking ID to assign to the skeleton instance.
        /// </param>
        /// <param name="clippedEdges">
        /// Edges from which skeleton is clipped.
        /// </param>
        /// <param name="trackingState">
        /// The skeleton's tracking state.
        /// </param>
        public Skeleton(Point position, JointCollection joints, int trackingId, FrameEdges clippedEdges, TrackingState trackingState)
            : this()
        {
            // Joints now refers to the passed collection itself, replacing the one built by
            // this(), so later changes to that collection show in this skeleton; Proximity keeps
            // its default.
            this.Joints = joints;
            this.TrackingId = trackingId;
            this.ClippedEdges = clippedEdges;
            this.TrackingState = trackingState;
        }

        public Skeleton(Skeleton sourceData)
        {
            // With a null source, every property keeps its default and Joints stays null until
            // CopyFrom or InitFrom allocates one.
            if (sourceData != null)
            {
                CopyFrom(sourceData);
            }
        }

        /// <summary>
        /// Copies from given sourceData, so to eliminate allocations.
        /// </summary>
        /// <param name="sourceData">the data to copy from</param>
        internal void CopyFrom(Skeleton sourceData)
        {
            // sourceData must not be null here; the copy constructor checks this before calling.
            this.TrackingState = sourceData.TrackingState;
            TrackingId = sourceData.TrackingId;           
            Proximity = sourceData.Proximity;
            ClippedEdges = sourceData.ClippedEdges;       

            // Allocates only for an instance built from a null source; otherwise the existing
            // collection is overwritten, so no new array is made per frame.
            if (Joints == null)
            {
                Joints = new JointCollection();
            }

            Joints.CopyFrom(sourceData.Joints);
        }

        /// <summary>
        /// Initializes the instance from given parameters.
        /// </summary>
        /// <param name="position"> the skeleton's position </param>
        /// <param name="joints">the skeleton's joints</param>
        /// <param name="trackingId"> the tracking id of the skeleton </param>
        /// <param name="skeletonProximity"> the native proximity of the skeleton</param>
        /// <param name="clippedEdges"> the clipped edges of the skeleton</param>
        /// <param name="state"> the processing state the tracking state is derived from</param>
        internal void InitFrom(Point position, JointCollection joints, int trackingId, int skeletonProximity, FrameEdges clippedEdges, DALTETOR_ProcessStatus_e state)
        {   
            // Reads the head joint of the incoming collection; for example, head state Tracked
            // with SS_STEADY gives TrackingState.Tracked.
            TrackingState = From(joints[JointType.Head].jointTrackingState, state);
            TrackingId = trackingId;           
            Proximity = new Proximity(skeletonProximity);
            ClippedEdges = clippedEdges;

            if (Joints == null)
            {
                Joints = new JointCollection();
            }

            Joints.CopyFrom(joints);
        }


        private TrackingState From(JointTrackingState jointTrackingState, DALTETOR_ProcessStatus_e state)
        {
            // Only SS_STEADY looks at the joint state, and there anything other than Tracked
            // becomes NotTracked. SS_CALIBRATION gives Calibrating, and SS_INITIAL_WAIT or
            // SS_BACKGROUND_COMPUTATION give Initializing. Any other status throws
            // ArgumentException, which passes out through InitFrom and StoreSkeletonData.
            switch (state)
            {
                case DALTETOR_ProcessStatus_e.SS_STEADY:
                    switch (jointTrackingState)
                    {
                        case JointTrackingState.Tracked:
                            return TrackingState.Tracked;
                        default:
                            return TrackingState.NotTracked;
                    }
                case DALTETOR_ProcessStatus_e.SS_CALIBRATION:
                    return TrackingState.Calibrating;
                case DALTETOR_ProcessStatus_e.SS_INITIAL_WAIT:
                case DALTETOR_ProcessStatus_e.SS_BACKGROUND_COMPUTATION:
                    return TrackingState.Initializing;
                default:
                    throw new ArgumentException("Got invalid DALTETOR_ProcessStatus_e state: " + state);
            }
        }
    }
}
