/*
 * Checks the skeleton types against joint arrays filled the way the decoder fills them.
 * JointCollection reads each joint from its slot and scales it, and Skeleton.InitFrom derives the
 * tracking state from the process state and the head joint. A copied Skeleton must keep its own
 * joints, and DataStream must not report a skeleton left in its pool from an earlier frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalteTor.Net;
using DalteTor.Net.ExtremeMotion;
using DalteTor.Net.ExtremeMotion.Data;
using DalteTor.Net.ExtremeMotion.Interop.Types;
using Xunit;

public class SdkSkeletonTests
{
	// Native joints as the decoder fills them: slot i holds JointType i.
	private static DALTETOR_Joint_s[] NativeJoints(JointTrackingState headState)
	{
		// Each joint's w is 1920 plus its index and h is 960, so slots differ in x; scaled, x
		// becomes (1920 + i) / 3840 and y becomes 0.25.
		return Enumerable.Range(0, 20).Select(i => new DALTETOR_Joint_s
		{
			jointType = (JointType)i,
			jointTrackingState = i == (int)JointType.Head ? headState : JointTrackingState.Tracked,
			skeletonPoint = new DALTETOR_SkeletonPoint_s { w = 1920 + i, h = 960 }
		}).ToArray();
	}

	[Fact]
	public void JointsAreReadFromTheirSlotAndScaled()
	{
		var joints = new JointCollection(NativeJoints(JointTrackingState.Tracked));

		Assert.Equal(JointType.HandLeft, joints.HandLeft.jointType);
		// HandLeft is slot 7, so its x is 1927 / 3840.
		Assert.Equal((1920f + 7) / 3840f, joints.HandLeft.skeletonPoint.ImgCoordNormHorizontal);
		Assert.Equal(0.25f, joints.Head.skeletonPoint.ImgCoordNormVertical);
	}

	[Fact]
	public void AJointCannotBeStoredUnderAnotherType()
	{
		var joints = new JointCollection(NativeJoints(JointTrackingState.Tracked));

		// The indexer's setter compares the joint's own jointType with the key and throws on a
		// mismatch.
		var ex = Assert.Throws<ArgumentException>(() => joints[JointType.HandRight] = joints[JointType.HandLeft]);
		Assert.Equal("IncorrectJointType", ex.Message);
	}

	// The process state (0 initial wait .. 3 steady) as the decoder reports it.
	[Theory]
	[InlineData(3, JointTrackingState.Tracked, TrackingState.Tracked)]
	[InlineData(3, JointTrackingState.Inferred, TrackingState.NotTracked)]
	[InlineData(2, JointTrackingState.Tracked, TrackingState.Calibrating)]
	[InlineData(1, JointTrackingState.Tracked, TrackingState.Initializing)]
	public void TrackingStateComesFromProcessStateAndHead(int state, JointTrackingState head, TrackingState expected)
	{
		// A state of 3 gives Tracked only with a tracked head, and an inferred head gives
		// NotTracked; states 2 and 1 give Calibrating and Initializing.
		var joints = new JointCollection(NativeJoints(head));
		var skeleton = new Skeleton();

		skeleton.InitFrom(joints.Head.skeletonPoint, joints, 7, 1920, FrameEdges.Left, (DALTETOR_ProcessStatus_e)state);

		Assert.Equal(expected, skeleton.TrackingState);
		Assert.Equal(7, skeleton.TrackingId);
		// With 1920 passed to InitFrom, the proximity comes out as 0.5.
		Assert.Equal(0.5f, skeleton.Proximity.SkeletonProximity);
		Assert.Equal(FrameEdges.Left, skeleton.ClippedEdges);
	}

	[Fact]
	public void AnUnknownProcessStateIsRejected()
	{
		var joints = new JointCollection(NativeJoints(JointTrackingState.Tracked));

		// 4, one past the highest state, throws ArgumentException.
		Assert.Throws<ArgumentException>(() => new Skeleton().InitFrom(joints.Head.skeletonPoint, joints, 1, 0, FrameEdges.None, (DALTETOR_ProcessStatus_e)4));
	}

	// DataStream refills one scratch skeleton per frame and copies it into the pool: the copy must
	// not change with the next frame.
	[Fact]
	public void ACopiedSkeletonKeepsItsJoints()
	{
		var source = new Skeleton();
		var first = new JointCollection(NativeJoints(JointTrackingState.Tracked));
		source.InitFrom(first.Head.skeletonPoint, first, 1, 0, FrameEdges.None, DALTETOR_ProcessStatus_e.SS_STEADY);
		var copy = new Skeleton(source);

		var next = new JointCollection(NativeJoints(JointTrackingState.NotTracked));
		source.InitFrom(next.Head.skeletonPoint, next, 1, 0, FrameEdges.None, DALTETOR_ProcessStatus_e.SS_STEADY);

		// Refilling source with an untracked head leaves the copy's head tracked, so the copy's
		// joints are not changed by the next frame.
		Assert.Equal(JointTrackingState.Tracked, copy.Joints.Head.jointTrackingState);
		Assert.Equal(TrackingState.Tracked, copy.TrackingState);
		Assert.Equal(JointTrackingState.NotTracked, source.Joints.Head.jointTrackingState);
	}

	// The pool holds two entries, so frame 3 reuses frame 1's; with nobody in view (an empty batch)
	// it must not report frame 1's skeleton.
	[Fact]
	public void AnEmptyBatchLeavesNoEarlierSkeleton()
	{
		var stream = new Generator().DataStream;
		// Each batch maps a skeleton id to a tuple of an int, the joints, the edges and the
		// process state; frames 1 and 2 store one skeleton and frame 3 stores none.
		var one = new[] { new KeyValuePair<int, Tuple<int, DALTETOR_Joint_s[], FrameEdges, DALTETOR_ProcessStatus_e>>(1, Tuple.Create(0, NativeJoints(JointTrackingState.Tracked), FrameEdges.None, DALTETOR_ProcessStatus_e.SS_STEADY)) };
		stream.StoreSkeletonData(new FrameKey { FrameNumberKey = 1 }, 1, one);
		stream.StoreSkeletonData(new FrameKey { FrameNumberKey = 2 }, 2, one);
		stream.StoreSkeletonData(new FrameKey { FrameNumberKey = 3 }, 3, one.Take(0).ToArray());

		// The frame is disposed by the using block, and frame 3 must report no skeleton in slot 0.
		using (var frame = DataFrame.Create(stream, new FrameKey { FrameNumberKey = 3 }, 3))
		{
			Assert.Null(frame.Skeletons[0]);
		}
	}
}
