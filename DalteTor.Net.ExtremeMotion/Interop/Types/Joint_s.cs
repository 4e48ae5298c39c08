/*
 * Defines the joint enums and the sequentially laid-out joint struct that the native metadata
 * decoder fills. Field order must match the native layout, and JointType order sets each joint's
 * array slot.
 */
using System.Runtime.InteropServices;

namespace DalteTor.Net.ExtremeMotion.Interop.Types
{
	public enum JointTrackingState
	{
		NotTracked,
		Inferred,
		Tracked
	}

	public enum JointType
	{
		HipCenter,
		Spine,
		ShoulderCenter,
		Head,
		ShoulderLeft,
		ElbowLeft,
		WristLeft,
		HandLeft,
		ShoulderRight,
		ElbowRight,
		WristRight,
		HandRight,
		HipLeft,
		KneeLeft,
		AnkleLeft,
		FootLeft,
		HipRight,
		KneeRight,
		AnkleRight,
		FootRight,
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct DALTETOR_Joint_s
	{
		public DALTETOR_SkeletonPoint_s skeletonPoint;
		public JointType jointType;
		public JointTrackingState jointTrackingState;
	}
}
